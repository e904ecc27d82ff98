/*
 * Numbers the kinds of connection the program handles; the enum is backed by short, so each value
 * fits in 16 bits when stored or cast.
 */
namespace ValneZa.Lib
{
    public enum ConnectionType : short
    {
        None        = 0,
        Async       = 1,
        Telnet      = 2,
        Tcp         = 3,
        NortelBcm   = 4,
        Unused      = 5,
        SS8002      = 6,
        TcpListen   = 7,
        Syslog      = 8,
        Zultys      = 9,
        TjUsb       = 10,
        Asterisk    = 11,
        /// <summary>
        /// Odbc has the same value 11 as Asterisk, so a stored 11 matches both names and cannot
        /// tell them apart.
        /// </summary>
        Odbc        = 11,
        FtpClient   = 12,
        Snmp        = 13,
        SMTAS04     = 14,
        FtpServer   = 15,
        SftpClient  = 16,
        ADLDAP      = 17,
        AlcatelOXO  = 18,
        Lync        = 19,
        RDingTEMPer = 20,
        Mitel5000   = 21,
        SftpClientToRemoteServer = 22,
        Http        = 23,
        FroniusDatamanagerV1 = 24,
        MitelFailover= 25,
        FtpsClient   = 26,
		UnifyOpenScapeHTTPS = 27,
		NEAXPolling  = 28,
        TcpUsbEthernet = 29,
        TcpListenUsbEthernet = 30,
	}
}
