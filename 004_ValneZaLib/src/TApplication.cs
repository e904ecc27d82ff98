/*
 * Holds the names of the product's Windows services and program files, plus helpers that act on
 * them. Services are controlled either by name or through the Module enum, which
 * GetServiceNameForModule maps to a name. Stop, start and restart wrap ServiceController with
 * five-minute waits and report failures to an EventLog. Checking installation, reading the start
 * type and setting failure actions go straight to the Service Control Manager through advapi32
 * P/Invoke, which opens the SCM handle before the service handle and closes them in reverse. Other
 * helpers add firewall exceptions, list files and derive an instance suffix from an executable
 * name.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using NetFwTypeLib;

namespace ValneZa.Lib
{
    public class TApplication
    {
        /// <summary>
        /// Leading word shared by every service name below.
        /// </summary>
        public const string ServiceValneZaPrefix = "ValneZa";
        /// <summary>
        /// Service names passed to ServiceController and OpenService. Six of them, AppServer,
        /// DbManager, Energy, SmdrPost, WebSocketServer and WebCrawler, have no Module value, so
        /// they can be used only through the string overloads.
        /// </summary>
        public const string ServiceAlert = "ValneZa Alert";
        public const string ServiceAppServer = "ValneZa Application Server";
        public const string ServiceAutoresponder = "ValneZa Autoresponder";
        public const string ServiceCupdate = "ValneZa Customer Update";
        public const string ServiceCwatchdog = "ValneZa Customer Watchdog";
        public const string ServiceDbBak = "ValneZa Database Backup";
        public const string ServiceDbManager = "ValneZa Database Manager";
        public const string ServiceEmailer = "ValneZa Emailer";
        public const string ServiceEmulator = "ValneZa Emulator";
        public const string ServiceEnergy = "ValneZa Energy";
        public const string ServiceHosts = "ValneZa Hosts";
        public const string ServiceInternetTime = "ValneZa Internet Time";
        public const string ServiceInvoice = "ValneZa Invoice";
        public const string ServiceMedia = "ValneZa Media Server";
        public const string ServiceMediaCustomer = "ValneZa Media Customer";
        public const string ServiceMessage = "ValneZa Message";
        public const string ServiceMobileProcess = "ValneZa Mobile Process";
        public const string ServiceMoh = "ValneZa Music On Hold";
        public const string ServicePcInfo = "ValneZa PC Information";
        public const string ServiceReplicatorTx = "ValneZa Replicator Tx";
        public const string ServiceReports = "ValneZa Reports";
        public const string ServiceRSS = "ValneZa RSS";
        public const string ServiceSCM = "ValneZa SCM";
        public const string ServiceSensor = "ValneZa Sensor";
        public const string ServiceSmdrHost = "ValneZa SMDR Host";
        public const string ServiceSmdrPost = "ValneZa SMDR Post";
        public const string ServiceSmdrProcess = "ValneZa SMDR Process";
        public const string ServiceSmdrReceive = "ValneZa SMDR Receive";
        public const string ServiceTasks = "ValneZa Tasks";
        public const string ServiceUpdateDownload = "ValneZa Update Download";
        public const string ServiceUpdateInstall = "ValneZa Update Install";
        public const string ServiceWatchdog = "ValneZa Watchdog";
        public const string ServiceWeather = "ValneZa Weather";
        public const string ServiceWebManager = "ValneZa Web Manager";
        public const string ServiceWebSocketServer = "ValneZa WebSocket server";
        public const string ServiceWebCrawler = "ValneZa Web Crawler";

        /// <summary>
        /// Equals the 16 executable names that follow, and together with CountDll it sizes arrays
        /// and Count.
        /// </summary>
        public const int CountExe = 16;
        public const string AlertExe = "Alert.exe";
        public const string CupdateExe = "Cupdate.exe";
        public const string CuserExe = "Cuser.exe";
        public const string CwatchdogExe = "Cwatchdog.exe";
        public const string InternetTimeExe = "InternetTime.exe";
        public const string MediaPlayerExe = "MediaPlayer.exe";
        public const string MediaTaskbarExe = "MediaTaskbar.exe";
        public const string MessageExe = "Message.exe";
        public const string MohExe = "moh.exe";
        public const string PcInfoExe = "Pcinfo.exe";
        public const string SensorExe = "Sensor.exe";
        public const string SmdrProcessExe = "SmdrProcess.exe";
        public const string SmdrReceiveExe = "SmdrReceive.exe";
        public const string UpdateDownloadExe = "UpdateDownload.exe";
        public const string UpdateInstallExe = "UpdateInstall.exe";
        public const string WatchdogExe = "Watchdog.exe";

        /// <summary>
        /// Equals the eight DLL names that follow.
        /// </summary>
        public const int CountDll = 8;
        public const string AboutDll = "About.dll";
        public const string CupdateXmlDll = "Cupdate.XmlSerializers.dll";
        public const string EconfigDll = "ValneZa.Econfig.dll";
        public const string LibDll = "lib.dll";
        public const string MohLibDll = "newco.MohLib.dll";
        public const string PopupDll = "newco.Popup.dll";
        public const string ServerLibDll = "ServerLib.dll";
        public const string TalkDll = "Talk.dll";

        public const string PathDownload = "download";
        public const string PathBackup = "backup";

        /// <summary>
        /// 16 + 8 = 24. SetServiceFailureActions also uses it as a byte size, where 24 equals the
        /// six 4-byte ints copied there.
        /// </summary>
        public const int Count = CountExe + CountDll;

        /// <summary>
        /// Locks the SCM database. SetServiceFailureActions releases the lock with
        /// UnlockServiceDatabase after changing the configuration.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "LockServiceDatabase")]
        public static extern IntPtr LockServiceDatabase(IntPtr hSCManager);
        [DllImport("advapi32.dll", EntryPoint = "UnlockServiceDatabase")]
        private static extern bool UnlockServiceDatabase(IntPtr hSCManager);
        /// <summary>
        /// Info level for ChangeServiceConfig2 that selects a SERVICE_FAILURE_ACTIONS structure.
        /// </summary>
        const int SERVICE_CONFIG_FAILURE_ACTIONS = 0x2;

        /// <summary>
        /// Values of the Win32 service start types. ServiceStartType casts the raw dwStartType to
        /// this enum and uses 255 to signal failure.
        /// </summary>
        public enum SERVICE_START_TYPE
        {
            BOOT_START = 0x00000000,
            SYSTEM_START = 0x00000001,
            AUTO_START = 0x00000002,
            DEMAND_START = 0x00000003,
            DISABLED = 0x00000004
        }

        [DllImport("advapi32.dll", EntryPoint = "ChangeServiceConfig2")]
        private static extern bool ChangeServiceConfig2(
            IntPtr hService,
            int dwInfoLevel,
            ref SERVICE_FAILURE_ACTIONS lpInfo);
        const int GENERIC_ALL = 983103;
        [DllImport("advapi32.dll", EntryPoint = "OpenService")]
        private static extern IntPtr OpenService(
            IntPtr hSCManager,
            string lpServiceName,
            int dwDesiredAccess);
        [DllImport("advapi32.dll", EntryPoint = "CloseServiceHandle")]
        private static extern bool CloseServiceHandle(IntPtr hSCObject);
        [DllImport("advapi32.dll", EntryPoint = "OpenSCManager")]
        private static extern IntPtr OpenSCManager(string lpMachineName, string lpDatabaseName, int dwDesiredAccess);
        [DllImport("advapi32.dll", EntryPoint = "QueryServiceConfig")]
        private static extern bool QueryServiceConfig(IntPtr hService, IntPtr lpServiceConfig, int cbBufSize, IntPtr pcbBytesNeeded);
        /// <summary>
        /// Action codes written into the failure-action array, where each action is paired with a
        /// delay in milliseconds.
        /// </summary>
        public enum SC_ACTION_TYPE
        {
            SC_ACTION_NONE = 0,
            SC_ACTION_RESTART = 1,
            SC_ACTION_REBOOT = 2,
            SC_ACTION_RUN_COMMAND = 3
        }

        /// <summary>
        /// Every value except None maps to a service name in GetServiceNameForModule. None yields
        /// an empty name, so the Module overloads do nothing for it.
        /// </summary>
        public enum Module
        {
            None,
            Alert,
            Autoresponder,
            Cupdate,
            Cwatchdog,
            DbBak,
            Hosts,
            InternetTime,
            Invoice,
            Media,
            MediaCustomer,
            Message,
            MobileProcess,
            Moh,
            PcInfo,
            ReplicatorTx,
            Reports,
            RSS,
            SCM,
            Sensor,
            SmdrProcess,
            SmdrReceive,
            Tasks,
            UpdateDownload,
            UpdateInstall,
            Watchdog,
            Weather,
            WebManager,
            Emailer,
            SmdrHost,
            Emulator
        }

        [Obsolete]

        public int GetApplicationArray(out string[] asApplications)
        {
            // Fifteen names are written into this 24-slot array, so the last nine entries stay
            // null while the return value reports 24.
            asApplications = new string[CountExe + CountDll];
            int n = 0;

            asApplications[n++] = AboutDll;
            asApplications[n++] = CupdateExe;
            asApplications[n++] = CupdateXmlDll;
            asApplications[n++] = CuserExe;
            asApplications[n++] = EconfigDll;
            asApplications[n++] = LibDll;
            asApplications[n++] = MohExe;
            asApplications[n++] = MohLibDll;
            asApplications[n++] = PopupDll;
            asApplications[n++] = SensorExe;
            asApplications[n++] = ServerLibDll;
            asApplications[n++] = SmdrReceiveExe;
            asApplications[n++] = TalkDll;
            asApplications[n++] = UpdateDownloadExe;
            asApplications[n++] = UpdateInstallExe;

            return CountExe + CountDll;
        }

        /// <summary>
        /// Returns the files, not subfolders, directly in sPath, with sPath prefixed to each name.
        /// On any error asApplications stays null and 0 is returned.
        /// </summary>
        public int GetApplicationArray(
            string sPath,
            out string[] asApplications)
        {
            asApplications = null;
            try
            {
                asApplications = System.IO.Directory.GetFiles(sPath);
                return asApplications.Length;
            }
            catch
            {
            }

            return 0;
        }

        /// <summary>
        /// Returns true without waiting when the service is already stopped or stopping. Otherwise
        /// the name is appended to arServices, when given, before the stop, so the list records
        /// every service this call asked to stop even if the stop then fails. An unknown service
        /// makes Status throw, which is logged and returns false.
        /// </summary>
        public static bool StopService(
            string sService,
            System.Diagnostics.EventLog eventLog,
            ArrayList arServices)
        {
            try
            {
                ServiceController scService = new ServiceController();
                scService.ServiceName = sService;
                if (scService.Status == ServiceControllerStatus.StopPending ||
                    scService.Status == ServiceControllerStatus.Stopped)
                {
                    return true;
                }

                if (arServices != null)
                {
                    arServices.Add(sService);
                }

                // WaitForStatus throws on timeout, so a stop that takes longer than five minutes
                // is logged by the catch below and returns false.
                TimeSpan ts = new TimeSpan(0, 5, 0); // 5 minutes
                scService.Stop();
                scService.WaitForStatus(ServiceControllerStatus.Stopped, ts);
                if (scService.Status != ServiceControllerStatus.Stopped)
                {
                    ExceptionReport.ReportType(sService + " didn't stop in time", eventLog, EventLogEntryType.Error);
                    return false;
                }
            }
            catch (System.Exception ex)
            {
                // Fail
                ExceptionReport.ReportType(ex.ToString(), eventLog, EventLogEntryType.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Unlike the overload above, this checks installation first and returns false for a
        /// missing service without logging. It waits on a service that is already stopping instead
        /// of returning at once.
        /// </summary>
        public static bool StopService(
            string sService,
            EventLog eventLog)
        {
            try
            {
                if (!ServiceIsInstalled(sService))
                {
                    return false;
                }

                ServiceController scService = new ServiceController();
                scService.ServiceName = sService;
                if (scService.Status == ServiceControllerStatus.Stopped)
                {
                    return true;
                }

                TimeSpan ts = new TimeSpan(0, 5, 0); // 5 minutes
                // A service already stopping is only waited for.
                if (scService.Status != ServiceControllerStatus.StopPending)
                {
                    scService.Stop();
                }
                scService.WaitForStatus(ServiceControllerStatus.Stopped, ts);
                if (scService.Status != ServiceControllerStatus.Stopped)
                {
                    ExceptionReport.ReportType(sService + " didn't stop in time", eventLog, EventLogEntryType.Error);
                    return false;
                }
            }
            catch (System.Exception ex)
            {
                // Fail
                ExceptionReport.ReportType(ex.ToString(), eventLog, EventLogEntryType.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// A Module without a service name is ignored, and the bool result of the stop is
        /// discarded.
        /// </summary>
        public static void StopService(Module module, EventLog eventLog)
        {
            string sService = GetServiceNameForModule(module);
            if (sService == "")
            {
                return;
            }

            StopService(sService, eventLog);
        }

        /// <summary>
        /// StartPending counts as running. A missing service or any other error is logged and reads
        /// as not running.
        /// </summary>
        public static bool IsServiceRunning(string sService, EventLog eventLog)
        {
            try
            {
                ServiceController scService = new ServiceController();
                scService.ServiceName = sService;
                if (scService.Status == ServiceControllerStatus.StartPending ||
                    scService.Status == ServiceControllerStatus.Running)
                {
                    return true;
                }
            }
            catch (System.Exception ex)
            {
                // Fail
                ExceptionReport.ReportType(ex.ToString(), eventLog, EventLogEntryType.Error);
            }

            return false;
        }

        /// <summary>
        /// Mirrors StopService: it returns false for a missing service and true at once if the
        /// service is starting or running. Otherwise it starts the service and waits up to five
        /// minutes, and a timeout ends in the catch.
        /// </summary>
        public static bool StartService(
            string sService,
            EventLog eventLog)
        {
            try
            {
                if (!ServiceIsInstalled(sService))
                {
                    return false;
                }

                ServiceController scService = new ServiceController();
                scService.ServiceName = sService;
                if (scService.Status == ServiceControllerStatus.StartPending ||
                    scService.Status == ServiceControllerStatus.Running)
                {
                    return true;
                }

                TimeSpan ts = new TimeSpan(0, 5, 0); // 5 minutes
                scService.Start();
                scService.WaitForStatus(ServiceControllerStatus.Running, ts);
                if (scService.Status != ServiceControllerStatus.Running)
                {
                    ExceptionReport.ReportType(sService + " didn't start in time", eventLog, EventLogEntryType.Error);
                    return false;
                }
            }
            catch (System.Exception ex)
            {
                // Fail
                ExceptionReport.ReportType(ex.ToString(), eventLog, EventLogEntryType.Error);
                return false;
            }

            return true;
        }

        public static void StartService(Module module, EventLog eventLog)
        {
            string sService = GetServiceNameForModule(module);
            if (sService == "")
            {
                return;
            }

            StartService(sService, eventLog);
        }

        /// <summary>
        /// Both results are ignored, so a start is attempted even when the stop failed, with a
        /// one-second pause between the two steps.
        /// </summary>
        public static void RestartService(
            string sService,
            EventLog eventLog)
        {
            StopService(sService, eventLog);
            Thread.Sleep(1000); // wait 1 second
            StartService(sService, eventLog);
        }

        public static void RestartService(Module module, EventLog eventLog)
        {
            string sService = GetServiceNameForModule(module);
            if (sService == "")
            {
                return;
            }

            RestartService(sService, eventLog);
        }

        /// <summary>
        /// Opens the SCM, then the service, then locks the database, and closes whatever was
        /// already opened when a later step fails. The actions applied come from the fixed array
        /// below.
        /// </summary>
        public static bool SetServiceFailureActions(
            string sService,
            SC_ACTION_TYPE nFirstFailureAction,
            SC_ACTION_TYPE nSecondFailureAction,
            SC_ACTION_TYPE nSubsequentFailureAction)
        {
            SERVICE_FAILURE_ACTIONS sfa = new SERVICE_FAILURE_ACTIONS();

            try
            {
                IntPtr hSCManager = OpenSCManager(null, null, GENERIC_ALL);
                if (hSCManager == IntPtr.Zero)
                {
                    // The static EventLog.WriteEntry uses the service name as the event source.
                    EventLog.WriteEntry(sService, "Unable to open SCM");
                    return false;
                }

                IntPtr hService = OpenService(hSCManager, sService, GENERIC_ALL);
                if (hService == IntPtr.Zero)
                {
                    CloseServiceHandle(hSCManager);
                    EventLog.WriteEntry(sService, "Unable to open '" + sService + "' service");
                    return false;
                }

                IntPtr db = LockServiceDatabase(hSCManager);
                if (db == IntPtr.Zero)
                {
                    CloseServiceHandle(hService);
                    CloseServiceHandle(hSCManager);
                    EventLog.WriteEntry(sService, "Failed to lock the service database");
                    return false;
                }

                // Laid out as three SC_ACTION pairs of action type and delay in milliseconds:
                // restart after 60000 ms on the first, second and later failures.
                int[] array = new int[6] {
                (int)SC_ACTION_TYPE.SC_ACTION_RESTART,
                60000,    // wait 1 minute
                (int)SC_ACTION_TYPE.SC_ACTION_RESTART,
                60000,    // wait 1 minute
                (int)SC_ACTION_TYPE.SC_ACTION_RESTART,
                60000};   // wait 1 minute

                // Count is 24 bytes, the size of the six ints copied next. The memory is freed
                // after ChangeServiceConfig2 returns.
                IntPtr iTmp = Marshal.AllocHGlobal(Count);
                Marshal.Copy(array, 0, iTmp, 6);
                // -1 sets every bit of the reset period, the Win32 INFINITE value, so the failure
                // count is not reset. The zero pointers mean no reboot message and no command.
                sfa.dwResetPeriod = -1;
                sfa.lpRebootMsg = IntPtr.Zero;
                sfa.lpCommand = IntPtr.Zero;
                // Must match the number of pairs in the array, which is three.
                sfa.cActions = 3;
                sfa.lpsaActions = iTmp;

                // The handles are not released if an exception is thrown before this point.
                bool bChanged = ChangeServiceConfig2(hService, SERVICE_CONFIG_FAILURE_ACTIONS, ref sfa);
                // Releases the buffer, the database lock, the service handle and then the SCM
                // handle. The result is checked only afterwards, so these releases run even when
                // the change failed.
                Marshal.FreeHGlobal(iTmp);
                UnlockServiceDatabase(db);
                CloseServiceHandle(hService);
                CloseServiceHandle(hSCManager);
                if (!bChanged)
                {
                    return false;
                }
            }
            catch (System.Exception ex)
            {
                // Fail
                EventLog.WriteEntry(sService, "Error configuring the '" + sService + "' service - "
                    + ex.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// Adds sExePath to the authorized applications of the current Windows Firewall profile,
        /// for every scope and IP version. An unregistered ProgID gives a null type, so
        /// CreateInstance throws. That and any COM failure return false without logging.
        /// </summary>
        public static bool AddFirewallException(
            string sDesc,
            string sExePath)
        {
            try
            {
                Type NetFwMgrType = Type.GetTypeFromProgID("HNetCfg.FwMgr", false);
                INetFwMgr fwMgr = (INetFwMgr)Activator.CreateInstance(NetFwMgrType);
                Type TAppType = Type.GetTypeFromProgID("HNetCfg.FwAuthorizedApplication", false);
                INetFwAuthorizedApplication TApp = (INetFwAuthorizedApplication)Activator.CreateInstance(TAppType);
                TApp.Name = sDesc;
                TApp.Scope = NET_FW_SCOPE_.NET_FW_SCOPE_ALL;
                TApp.IpVersion = NET_FW_IP_VERSION_.NET_FW_IP_VERSION_ANY;
                TApp.Enabled = true;
                TApp.ProcessImageFileName = sExePath;

                fwMgr.LocalPolicy.CurrentProfile.AuthorizedApplications.Add(TApp);
            }
            catch
            {
                // Fail
                return false;
            }

            return true;
        }

        /// <summary>
        /// Passes a null EventLog, so errors during the check are not logged.
        /// </summary>
        public static bool ServiceIsInstalled(string sServiceName)
        {
            return ServiceIsInstalled(sServiceName, null);
        }

        /// <summary>
        /// A service counts as installed when OpenService returns a handle. Failing to open the
        /// SCM, or to open the service with the requested access, gives false, so missing rights
        /// look the same as a missing service.
        /// </summary>
        public static bool ServiceIsInstalled(
            string sServiceName,
            EventLog eventLog)
        {
            try
            {
                IntPtr hSCManager = OpenSCManager(null, null, GENERIC_ALL);
                if (hSCManager == IntPtr.Zero)
                {
                    return false;
                }

                IntPtr hService = OpenService(hSCManager, sServiceName, GENERIC_ALL);
                if (hService == IntPtr.Zero)
                {
                    CloseServiceHandle(hSCManager);
                    return false;
                }

                CloseServiceHandle(hService);
                CloseServiceHandle(hSCManager);

                return true;
            }
            catch (System.Exception ex)
            {
                // Fail
                if (eventLog != null)
                {
                    ExceptionReport.ReportType(ex.ToString(), eventLog, EventLogEntryType.Error);
                }
            }

            return false;
        }

        /// <summary>
        /// Returns 255, outside the enum's defined values, when either handle cannot be opened or
        /// the configuration query fails, so callers must compare against that value.
        /// </summary>
        public static SERVICE_START_TYPE ServiceStartType(string sServiceName)
        {
            IntPtr hSCManager = OpenSCManager(null, null, GENERIC_ALL);
            if (hSCManager == IntPtr.Zero)
            {
                return (SERVICE_START_TYPE)255;
            }

            IntPtr hService = OpenService(hSCManager, sServiceName, GENERIC_ALL);
            if (hService == IntPtr.Zero)
            {
                CloseServiceHandle(hSCManager);
                return (SERVICE_START_TYPE)255;
            }

            IntPtr bufferbytes = Marshal.AllocHGlobal(4); // 4 bytes

            // This first call passes no buffer only to learn the size needed, which it writes into
            // bufferbytes. Its failure result is expected and ignored.
            QueryServiceConfig(hService, IntPtr.Zero, 0, bufferbytes);

            // Allocates that reported size because the strings that the structure's pointer fields
            // refer to follow it in the same buffer.
            IntPtr n = Marshal.AllocHGlobal(Marshal.ReadInt32(bufferbytes));

            // Returning here leaks both buffers and both handles.
            if (!QueryServiceConfig(hService, n, Marshal.ReadInt32(bufferbytes), bufferbytes))
            {
                return (SERVICE_START_TYPE)255;
            }

            // Only dwStartType is used, and it is copied out before the buffer is freed.
            QUERY_SERVICE_CONFIG qsc = (QUERY_SERVICE_CONFIG)Marshal.PtrToStructure(n, typeof(QUERY_SERVICE_CONFIG));

            Marshal.FreeHGlobal(n);
            Marshal.FreeHGlobal(bufferbytes);

            CloseServiceHandle(hService);
            CloseServiceHandle(hSCManager);

            return (SERVICE_START_TYPE)qsc.dwStartType;
        }

        /// <summary>
        /// Derives an instance suffix from the running executable's name. With base "Sensor.exe"
        /// and process "SensorEast.exe", the names become "sensor" and "sensoreast", the suffix
        /// "east" is taken and its first letter raised, giving "East". The base name itself or an
        /// unrelated name gives an empty string. Only the first letter is raised, so
        /// "SensorEastWing" yields "Eastwing".
        /// </summary>
        public static string GetAppInstance(string sBaseAppExe)
        {
            string sInstance = "";
            string sAppExe = Process.GetCurrentProcess().MainModule.ModuleName.ToLower();
            sAppExe = sAppExe.Split('.')[0].ToLower();
            string sTest = sBaseAppExe.Split('.')[0].ToLower();
            if (sAppExe != sTest &&
                sAppExe.StartsWith(sTest))
            {
                sInstance = sAppExe.Substring(sTest.Length);
                sInstance = char.ToUpper(sInstance[0]) + sInstance.Substring(1);
            }

            return sInstance;
        }

        /// <summary>
        /// Applies the same suffix rule to the argument after the first /i, /u, -i or -u flag,
        /// ignoring case.
        /// </summary>
        public static string GetInstallUtilAppInstance(string sBaseAppExe)
        {
            string sInstance = "";
            string[] sArgs = System.Environment.GetCommandLineArgs();
            int n = 0;
            for (n = 0; n < sArgs.Length; n++)
            {
                sArgs[n] = sArgs[n].ToLower();
                if (sArgs[n] == "/i" ||
                    sArgs[n] == "/u" ||
                    sArgs[n] == "-i" ||
                    sArgs[n] == "-u")
                {
                    // Steps past the flag so that n indexes the executable name that follows it.
                    n++;
                    break;
                }
            }
            // No flag found, or a flag that is the last argument, leaves n equal to the length.
            if (n == sArgs.Length)
            {
                return "";
            }

            string sAppExe = sArgs[n].Split('.')[0].ToLower();
            string sTest = sBaseAppExe.Split('.')[0].ToLower();
            if (sAppExe != sTest &&
                sAppExe.StartsWith(sTest))
            {
                sInstance = sAppExe.Substring(sTest.Length);
                sInstance = char.ToUpper(sInstance[0]) + sInstance.Substring(1);
            }

            return sInstance;
        }

        /// <summary>
        /// Any exception while building or checking the path, such as a null argument to
        /// Path.Combine, is treated as the file not existing.
        /// </summary>
        public static bool GUIExists(
            string sPath,
            string sFileName)
        {
            bool bExists = false;
            try
            {
                bExists = System.IO.File.Exists(Path.Combine(sPath, sFileName));
            }
            catch
            {
            }

            return bExists;
        }

        /// <summary>
        /// Covers every Module value except None. None, or any undefined value, falls to the
        /// default and returns the empty string that the Module overloads test for.
        /// </summary>
        public static string GetServiceNameForModule(Module module)
        {
            switch (module)
            {
                case Module.Alert:
                    return ServiceAlert;

                case Module.Autoresponder:
                    return ServiceAutoresponder;

                case Module.Cupdate:
                    return ServiceCupdate;

                case Module.Cwatchdog:
                    return ServiceCwatchdog;

                case Module.DbBak:
                    return ServiceDbBak;

                case Module.Emailer:
                    return ServiceEmailer;

                case Module.Emulator:
                    return ServiceEmulator;

                case Module.Hosts:
                    return ServiceHosts;

                case Module.InternetTime:
                    return ServiceInternetTime;

                case Module.Invoice:
                    return ServiceInvoice;

                case Module.Media:
                    return ServiceMedia;

                case Module.MediaCustomer:
                    return ServiceMediaCustomer;

                case Module.Message:
                    return ServiceMessage;

                case Module.MobileProcess:
                    return ServiceMobileProcess;

                case Module.Moh:
                    return ServiceMoh;

                case Module.PcInfo:
                    return ServicePcInfo;

                case Module.ReplicatorTx:
                    return ServiceReplicatorTx;

                case Module.Reports:
                    return ServiceReports;

                case Module.RSS:
                    return ServiceRSS;

                case Module.SCM:
                    return ServiceSCM;

                case Module.Sensor:
                    return ServiceSensor;

                case Module.SmdrHost:
                    return ServiceSmdrHost;

                case Module.SmdrProcess:
                    return ServiceSmdrProcess;

                case Module.SmdrReceive:
                    return ServiceSmdrReceive;

                case Module.Tasks:
                    return ServiceTasks;

                case Module.UpdateDownload:
                    return ServiceUpdateDownload;

                case Module.UpdateInstall:
                    return ServiceUpdateInstall;

                case Module.Watchdog:
                    return ServiceWatchdog;

                case Module.Weather:
                    return ServiceWeather;

                case Module.WebManager:
                    return ServiceWebManager;

                default:
                    return "";
            }
        }

        /// <summary>
        /// Mirrors the Win32 QUERY_SERVICE_CONFIG layout field for field, so the order and types
        /// must not change if PtrToStructure is to read the buffer correctly.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct QUERY_SERVICE_CONFIG
        {
            public int dwServiceType;
            public int dwStartType;
            public int dwErrorControl;
            public IntPtr lpBinaryPathName;
            public IntPtr lpLoadOrderGroup;
            public int dwTagId;
            public IntPtr lpDependencies;
            public IntPtr lpServiceStartName;
            public IntPtr lpDisplayName;
        }

        /// <summary>
        /// Mirrors the Win32 SERVICE_FAILURE_ACTIONS layout passed by reference to
        /// ChangeServiceConfig2. lpsaActions points to the unmanaged array of action pairs.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct SERVICE_FAILURE_ACTIONS
        {
            public int dwResetPeriod;
            public IntPtr lpRebootMsg;
            public IntPtr lpCommand;
            public int cActions;
            public IntPtr lpsaActions;
        }
    }
}
