/*
 * Queries WMI's Win32_NetworkAdapterConfiguration class for network adapter settings.
 * PrimaryAdapterInfo.Get picks the first IP-enabled adapter that has a MAC, an IP address and a
 * default gateway. It packs that adapter's values into a read-only PrimaryAdapterInfoData, and any
 * value it cannot fill stays an empty string. MacAddressBytes then turns the stored MAC text into
 * six bytes. GetIPAddresses separately collects every address of every adapter, optionally
 * filtered to IPv4 or IPv6 by a single-character test.
 */
using System;
using System.Management;

namespace ValneZa.Lib
{
    public class PrimaryAdapterInfoData
    {
        /// <summary>
        /// These fields are written only by the constructor. Get passes an empty string for each
        /// value it could not find.
        /// </summary>
        private string sDescription = "";
        private string sMacAddress = "";
        private string sIPAddress = "";
        private string sDHCPServer = "";
        private string sGateway = "";
        private string sIPSubnet = "";

        public PrimaryAdapterInfoData(string sDescription,
            string sMacAddress,
            string sIPAddress,
            string sDHCPServer,
            string sGateway,
            string sIPSubnet)
        {
            this.sDescription = sDescription;
            this.sMacAddress = sMacAddress;
            this.sIPAddress = sIPAddress;
            this.sDHCPServer = sDHCPServer;
            this.sGateway = sGateway;
            this.sIPSubnet = sIPSubnet;
        }
        public string Description
        {
            get
            {
                return sDescription;
            }
        }

        public string MacAddress
        {
            get
            {
                return sMacAddress;
            }
        }

        public string IPAddress
        {
            get
            {
                return sIPAddress;
            }
        }

        public string DHCPServer
        {
            get
            {
                return sDHCPServer;
            }
        }

        public string Gateway
        {
            get
            {
                return sGateway;
            }
        }

        public string IPSubnet
        {
            get
            {
                return sIPSubnet;
            }
        }

        /// <summary>
        /// Returns six zero bytes unless the MAC text is exactly 17 characters long. A parse
        /// failure is reported and returns the bytes filled so far.
        /// </summary>
        public byte[] MacAddressBytes()
        {
            // Assume a length of 6 bytes
            byte[] abMac = new byte[6];
            try
            {
                // Parse Mac address XX-XX-XX-XX-XX-XX
                string sTemp = sMacAddress;
                if (sTemp.Length != 17)
                {
                    return abMac;
                }

                int nCounter = 0;
                // Steps over each two-character group and its separator: n takes 0, 3, 6, 9, 12
                // and 15, giving six bytes, and the loop ends when n reaches 18.
                for (int n = 0; n <= 17; n += 3)
                {
                    string sHex = sTemp.Substring(n, 2);
                    abMac[nCounter++] = Etc.TwoCharToByte(sHex);
                }
            }
            catch (Exception ex)
            {
                ExceptionReport.Report(ex.ToString());
            }

            return abMac;
        }
    }

    public class PrimaryAdapterInfo
    {
        /// <summary>
        /// All fields come from one adapter, and the loop stops at the first adapter that passes
        /// the filter and yields a non-empty MAC. A WMI failure is written to the console, and the
        /// values gathered so far are still returned.
        /// </summary>
        public PrimaryAdapterInfoData Get()
        {
            string sDescription = "";
            string sMacAddress = "";
            string sIPAddress = "";
            string sDHCPServer = "";
            string sGateway = "";
            string sSubnet = "";

            try
            {
                using ManagementClass objMC = new ManagementClass("Win32_NetworkAdapterConfiguration");
                using ManagementObjectCollection objMOC = objMC.GetInstances();
                foreach (ManagementObject objMO in objMOC)
                {
                    // Only adapters with a MAC, IP enabled, an IP address list and a default
                    // gateway list are considered. Every other adapter is skipped without touching
                    // the gathered values.
                    if ((objMO["MacAddress"] != null) &&
                        ((bool)objMO["IPEnabled"]) &&
                        (objMO["IPAddress"] != null) &&
                        (objMO["DefaultIPGateway"] != null))
                    {
                        if (objMO["Description"] != null)
                        {
                            sDescription = (string)objMO["Description"];
                        }

                        // The filter above already guarantees a non-null MAC, so the break below
                        // fires on the first matching adapter unless WMI reports an empty string.
                        if (objMO["MacAddress"] != null)
                        {
                            sMacAddress = (string)objMO["MacAddress"];
                        }

                        if (objMO["DHCPServer"] != null)
                        {
                            // An adapter without a DHCPServer value leaves this as an empty
                            // string.
                            sDHCPServer = (string)objMO["DHCPServer"];
                        }

                        if (objMO["DefaultIPGateway"] != null)
                        {
                            // Each of these loops runs from the end, so the first array element is
                            // kept. The IPv4 gateway, address and subnet are listed before IPv6.
                            for (int n = ((string[])objMO["DefaultIPGateway"]).GetUpperBound(0); n >= 0; n--)
                            {
                                sGateway = ((string[])objMO["DefaultIPGateway"])[n];
                            }
                        }

                        if (objMO["IPAddress"] != null)
                        {
                            for (int n = ((string[])objMO["IPAddress"]).GetUpperBound(0); n >= 0; n--)
                            {
                                sIPAddress = ((string[])objMO["IPAddress"])[n];
                            }
                        }

                        if (objMO["IPSubnet"] != null)
                        {
                            for (int n = ((string[])objMO["IPSubnet"]).GetUpperBound(0); n >= 0; n--)
                            {
                                sSubnet = ((string[])objMO["IPSubnet"])[n];
                            }
                        }

                        if (sMacAddress != "")
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }

            return new PrimaryAdapterInfoData(sDescription, sMacAddress, sIPAddress, sDHCPServer, sGateway, sSubnet);
        }

        public enum IPVersion
        {
            All,
            Four,
            Six
        }

        /// <summary>
        /// Unlike Get, this visits every adapter and skips only those whose IPAddress is null. It
        /// lets WMI exceptions reach the caller.
        /// </summary>
        public static string[] GetIPAddresses(IPVersion ipv)
        {
            System.Collections.ArrayList arIPAddresses = new System.Collections.ArrayList();
            using ManagementClass objMC = new ManagementClass("Win32_NetworkAdapterConfiguration");
            using ManagementObjectCollection objMOC = objMC.GetInstances();
            foreach (ManagementObject objMO in objMOC)
            {
                if (objMO["IPAddress"] != null)
                {
                    foreach (string sIPAddress in (string[])objMO["IPAddress"])
                    {
                        switch (ipv)
                        {
                            case IPVersion.Four:
                                // IPv4 is recognised by a dot and IPv6 by a colon, so a string
                                // containing both passes either filter. All, or any other value,
                                // adds each address unfiltered.
                                if (sIPAddress.Contains("."))
                                {
                                    arIPAddresses.Add(sIPAddress);
                                }
                                break;

                            case IPVersion.Six:
                                if (sIPAddress.Contains(":"))
                                {
                                    arIPAddresses.Add(sIPAddress);
                                }
                                break;

                            default:
                                arIPAddresses.Add(sIPAddress);
                                break;
                        }
                    }
                }
            }

            // ToArray with the string type builds a typed array, so the as-cast succeeds. No
            // matching addresses give a zero-length array.
            return arIPAddresses.ToArray(typeof(string)) as string[];
        }
    }
}
