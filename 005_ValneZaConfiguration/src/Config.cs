/*
 * Loads the player's XML configuration into one in-memory document and turns its values into typed
 * properties, track, file and on-demand lists, and backup or restore actions on the file. Open
 * takes a named mutex and loads the primary or .bak file. Accessors then read, and sometimes
 * append, nodes while bOpen is true. Save writes the document to the primary path, and Close drops
 * it and releases the mutex on the same thread. Static getters derive every folder and file path
 * from a per-user registry value with a fallback. Most failures are logged and returned as empty
 * strings, zeros, MinValue or null.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Xml;
using ValneZa.Lib;
using ValneZa.MediaLib;

namespace ValneZa.Configuration
{
    //*****************************************************************************
    public class Config
    {
        /// <summary>
        /// Optional sink for log messages. When it is null, Log drops every message, while the
        /// static members write through LogStatic instead.
        /// </summary>
        private readonly LogDelegate logDelegate;
        /// <summary>
        /// Named system mutex guarding the config file. Open takes it and Close releases it, and
        /// Replace and RestoreConfig take it around their file writes. Because it is named, every
        /// process in the same session that creates a mutex with this name shares it. A Mutex is
        /// also re-entrant, so a thread that already owns it gets it again at once and must release
        /// it once per successful wait.
        /// </summary>
        private readonly Mutex mutex = new Mutex(false, "valneza.config");
        /// <summary>
        /// Milliseconds each WaitOne waits for the mutex; 10000 is ten seconds. After that, Open,
        /// Replace and RestoreConfig give up and report failure.
        /// </summary>
        private readonly int nMutexTimeout = 10000;
        /// <summary>
        /// True between a successful Open or LoadXml and the next Close. Most accessors test it and
        /// return a neutral value such as an empty string, zero, MinValue or null when it is false.
        /// </summary>
        private bool bOpen;
        /// <summary>
        /// The loaded configuration; null before the first load and after Close. GetNode and the
        /// parse methods use it without a null check, so calling them while it is null throws, and
        /// their catch blocks turn that into a default result.
        /// </summary>
        private XmlDocument doc;

        //*****************************************************************************
        public Config(LogDelegate logDelegate)
        {
            // Only the log sink is stored. No file is read until Open, LoadXml or one of the
            // backup methods is called.
            this.logDelegate = logDelegate;
        } //Config

        //*****************************************************************************
        public bool Open(bool bBackup = false)
        {
            // Loads the primary file, or the .bak copy when bBackup is true, and on success keeps
            // the mutex held until Close. A missing file returns false before the mutex is
            // touched, and a wait that times out also returns false with the mutex not owned, so
            // Close belongs only after a true result. Save always targets the primary path, so a
            // document opened from the backup is written to the primary file if it is saved.
            try
            {
                string sFullPathToConfigFile = FullPathToConfigFile;
                if (bBackup == true)
                {
                    sFullPathToConfigFile = FullPathToConfigFileBackup;
                }
                if (!System.IO.File.Exists(sFullPathToConfigFile))
                {
                    Log("!File.Exists(" + sFullPathToConfigFile + ")", System.Diagnostics.EventLogEntryType.Error);
                    return false;
                }
                // WaitOne with exitContext false returns false after nMutexTimeout milliseconds.
                // Ownership, when gained, belongs to the calling thread, so Close must run on that
                // same thread for ReleaseMutex to succeed.
                if (mutex.WaitOne(nMutexTimeout, false))
                {
                    try
                    {
                        // doc is reassigned before Load runs, so whatever this instance held
                        // before is dropped even when the load then fails.
                        doc = new XmlDocument();
                        doc.Load(sFullPathToConfigFile);
                        // bOpen is set only after Load returns, so the accessors never treat a
                        // document whose parse threw as open.
                        bOpen = true;
                        return true;
                    }
                    catch (Exception ex)
                    {
                        Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
                        // A file that fails to load is not open, so no Close follows: the mutex
                        // is released here.
                        mutex.ReleaseMutex();
                    }
                }
            }
            catch (Exception ex)
            {
                // This outer catch also receives exceptions thrown by WaitOne itself, such as one
                // for an abandoned mutex, and reports them as a failed open.
                Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
            return false;
        } //Open

        //*****************************************************************************
        public void Close()
        {
            // Clears the open flag and the document before releasing. Even when ReleaseMutex
            // throws, for example because this thread does not own the mutex, the instance is
            // already closed and the exception is only logged.
            try
            {
                bOpen = false;
                doc = null;
                mutex.ReleaseMutex();
            }
            catch (Exception ex)
            {
                Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
        } //Close

        //*****************************************************************************
        public bool Save()
        {
            // Writes the whole in-memory document to the primary config path, including any nodes
            // the getters appended while reading. It does not check bOpen; with doc null the call
            // throws, and false is returned after logging. The mutex is not taken here, so callers
            // keep the file locked by calling Save between Open and Close, as InstallUtcSet and
            // the Heartbeat setter do.
            try
            {
                doc.Save(Config.FullPathToConfigFile);
                return true;
            }
            catch (Exception ex)
            {
                Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
            return false;
        } //Save

        //*****************************************************************************
        private static readonly string subkey = @"SOFTWARE\Contoso Signage Group\ValneZa Media Player";
        /// <summary>
        /// Install folder: the PathExe value under the per-user registry subkey, read through the
        /// 64-bit registry view. When the subkey or value is absent, it is the Program Files folder
        /// with the fixed vendor and player subfolder appended. GetValue with a default returns
        /// that default when the value name is missing. Any exception goes to LogStatic, because a
        /// static getter has no logDelegate, and an empty string is returned.
        /// </summary>
        public static string FullPathToExe2
        {
            get
            {
                try
                {
                    string sProgramFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                    sProgramFiles = sProgramFiles + @"\Contoso Signage Group\ValneZa Media Player";

                    using Microsoft.Win32.RegistryKey baseKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.CurrentUser, Microsoft.Win32.RegistryView.Registry64);
                    if (baseKey != null)
                    {
                        using Microsoft.Win32.RegistryKey subKeyPla = baseKey.OpenSubKey(subkey);
                        // OpenSubKey returns null when the subkey does not exist, and then the
                        // fallback folder built above is returned.
                        if (subKeyPla != null)
                        {
                            // ToString is applied to the stored value whatever its registry type,
                            // so a string value comes back unchanged.
                            string sPathExe = subKeyPla.GetValue("PathExe", sProgramFiles).ToString();
                            return sPathExe;
                        }
                    }
                    return sProgramFiles;
                }
                catch (Exception ex)
                {
                    LogStatic(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
                }
                return "";
            }
        }

        //*****************************************************************************
        public static string FullPathToData2
        {
            // Data folder, resolved like FullPathToExe2 but from the PathData value. The fallback
            // is the common application data folder plus the vendor and player subfolder. Every
            // data path in the class is built on this result: the config file, the backup,
            // uploads, tmp and the web view cache. Each call reads the registry again rather than
            // caching it.
            get
            {
                try
                {
                    string sCommonApplicationData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                    sCommonApplicationData = sCommonApplicationData + @"\Contoso Signage Group\ValneZa Media Player";

                    using Microsoft.Win32.RegistryKey baseKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.CurrentUser, Microsoft.Win32.RegistryView.Registry64);
                    if (baseKey != null)
                    {
                        using Microsoft.Win32.RegistryKey subKeyPla = baseKey.OpenSubKey(subkey);
                        if (subKeyPla != null)
                        {
                            string sPathData = subKeyPla.GetValue("PathData", sCommonApplicationData).ToString();
                            return sPathData;
                        }
                    }
                    return sCommonApplicationData;
                }
                catch (Exception ex)
                {
                    LogStatic(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
                }
                // An empty result makes the derived paths relative. For example, Path.Combine("",
                // "valneza.config") is just the file name, resolved against the process's current
                // directory.
                return "";
            }
        }

        //*****************************************************************************
        public static string FullPathMedia
        {
            // Uploads folder under the data path, created on first use, so reading this property
            // can create a directory. CreateDirectory also creates missing parent folders. A
            // failure there propagates to the caller because this getter has no catch.
            get
            {
                string sDir = FullPathToData2;
                sDir = System.IO.Path.Combine(sDir, @"uploads");
                if (!System.IO.Directory.Exists(sDir))
                {
                    System.IO.Directory.CreateDirectory(sDir);
                }
                return sDir;
            }
        }

        //*****************************************************************************
        public static string FullPathTmp
        {
            get
            {
                // Same pattern as FullPathMedia for the tmp folder: the directory is created when
                // absent and the full path is returned.
                string sDir = FullPathToData2;
                sDir = System.IO.Path.Combine(sDir, @"tmp");
                if (!System.IO.Directory.Exists(sDir))
                {
                    System.IO.Directory.CreateDirectory(sDir);
                }
                return sDir;
            }
        }

        //*****************************************************************************
        public static string FullPathWebView2Cache
        {
            get
            {
                // Folder for the web view cache under the data path, created when absent. Like the
                // other two folder getters, it has no catch, so an I/O or permission error reaches
                // the caller.
                string sDir = FullPathToData2;
                sDir = System.IO.Path.Combine(sDir, @"webview2cache");
                if (!System.IO.Directory.Exists(sDir))
                {
                    System.IO.Directory.CreateDirectory(sDir);
                }
                return sDir;
            }
        }

        //*****************************************************************************
        public static string FullPathToConfigFileStatic()
        {
            // Returns the same path as the FullPathToConfigFile property, offered as a method.
            return System.IO.Path.Combine(Config.FullPathToData2, "valneza.config");
        }

        //*****************************************************************************
        public static string FullPathToConfigFile
        {
            get
            {
                // Primary config file path. Open, Save, Replace, BackupConfig, RestoreConfig and
                // AreConfigFilesTheSame all rebuild it on each use through FullPathToData2.
                return System.IO.Path.Combine(Config.FullPathToData2, "valneza.config");
            }
        }

        //*****************************************************************************
        public static string FullPathToConfigFileBackup
        {
            get
            {
                // Backup path: the primary file name with .bak appended, in the same folder.
                // Open(true), BackupConfig, RestoreConfig and AreConfigFilesTheSame use it.
                return System.IO.Path.Combine(Config.FullPathToData2, "valneza.config.bak");
            }
        }

        //*****************************************************************************
        public string CompanySerial
        {
            get
            {
                // Serial from the first Serial child of the first Company element found anywhere
                // in the document. Together with CompanyKey, it is what IsTheConfigLegal requires
                // to be non-empty.
                if (!bOpen)
                {
                    return "";
                }
                return GetString("Company", "Serial");
            }
        }

        //*****************************************************************************
        public string CompanyKey
        {
            get
            {
                // Returns "" when closed, when the Company/Key node is missing, or when the lookup
                // throws, so callers cannot tell an empty value from an absent one.
                if (!bOpen)
                {
                    return "";
                }
                return GetString("Company", "Key");
            }
        }

        //*****************************************************************************
        public string CompanyName
        {
            get
            {
                // Reads Company/Name as text; the same empty-string rules as CompanyKey apply.
                if (!bOpen)
                {
                    return "";
                }
                return GetString("Company", "Name");
            }
        }


        //*****************************************************************************
        public DateTime InstallUtcGet(bool bAddIt = false)
        {
            // Reads Company/InstallUtc as a DateTime. With bAddIt true, a missing or unreadable
            // value is written into the in-memory document as DateTime.MinValue but not saved. The
            // default false leaves the document untouched. A closed instance and any error both
            // give DateTime.MinValue.
            try
            {
                if (!bOpen)
                {
                    return DateTime.MinValue;
                }
                DateTime utc = this.GetDateTime("Company", "InstallUtc", bAddIt);
                return utc;
            }
            catch (Exception ex)
            {
                Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
            return DateTime.MinValue;
        }


        //*****************************************************************************
        public void InstallUtcSet(DateTime utc)
        {
            // Writes the install time into Company/InstallUtc, creating the section and entry when
            // absent, then saves the whole document to the primary file. Nothing happens when the
            // instance is not open. Save's result is not checked, so a failed write is only
            // visible in the log.
            try
            {
                if (!bOpen)
                {
                    return;
                }
                SetDateTime("Company", "InstallUtc", utc);
                Save();
            }
            catch (Exception ex)
            {
                Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
        }



        //*****************************************************************************
        public DateTime Heartbeat
        {
            get
            {
                // GetDateTime is called with its default bAddIt true here. Reading the heartbeat
                // when UpdateSet/LastHeartbeat is missing or unparsable therefore appends or
                // overwrites that entry with MinValue in memory. The change reaches the file only
                // if something saves later.
                if (!bOpen)
                {
                    return DateTime.MinValue;
                }
                return GetDateTime("UpdateSet", "LastHeartbeat");
            }
            set
            {
                // Each assignment saves the full document at once, so it must happen between Open
                // and Close to keep the file write under the mutex.
                if (!bOpen)
                {
                    return;
                }
                SetDateTime("UpdateSet", "LastHeartbeat", value);
                Save();
            }
        }


        //*****************************************************************************
        public string PlayerSerial
        {
            get
            {
                // Player serial from Pla1/Serial. IsTheConfigLegal requires it and PlayerName to
                // be non-empty when the Pla flag is passed.
                if (!bOpen)
                {
                    return "";
                }
                return GetString("Pla1", "Serial");
            }
        }

        //*****************************************************************************
        public string PlayerName
        {
            get
            {
                if (!bOpen)
                {
                    return "";
                }
                return GetString("Pla1", "Name");
            }
        }


        //*****************************************************************************
        public PlayerOnOffTimes PlayerOnOffTimes()
        {
            // Returns null when closed. When open, the result is null only if parsing throws: a
            // missing OnOffTimes node still yields an empty PlayerOnOffTimes with no values set.
            if (!bOpen)
            {
                return null;
            }
            return ParseOnOffTimes("//Pla1//OnOffTimes");
        }


        //*****************************************************************************
        public enum OnOffType
        {
            /// <summary>
            /// The numbers matter: PlayerOnOffType casts the stored number straight to this enum,
            /// so the values in the file must stay aligned with these members.
            /// </summary>
            None = 0,
            ScreenSaver = 1,
            HDMICEC = 2,
            SerialLG = 3,
            SerialNEC = 4,
            SerialSamsung = 5,
            Windows = 6
        }

        //*****************************************************************************
        public OnOffType PlayerOnOffType
        {
            get
            {
                try
                {
                    if (!bOpen)
                    {
                        return OnOffType.None;
                    }
                    // The type is the 'type' attribute of Pla1/OnOffTimes, not its text. A value
                    // that parses as an integer is cast without a range check, so "9" yields an
                    // OnOffType of 9 with no named member. An empty or non-numeric attribute gives
                    // None.
                    string value = GetString("Pla1", "OnOffTimes", "type");
                    if (!string.IsNullOrEmpty(value))
                    {
                        int nValue = 0;
                        if (int.TryParse(value, out nValue))
                        {
                            return (OnOffType)nValue;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
                }
                return OnOffType.None;
            }
        }

        //*****************************************************************************
        public PlayerOnOffTimes PlayerDownloadTimes()
        {
            // Same format as PlayerOnOffTimes, read from the DownloadTimes node instead; null when
            // the instance is closed.
            if (!bOpen)
            {
                return null;
            }
            return ParseOnOffTimes("//Pla1//DownloadTimes");
        }

        //*****************************************************************************
        private PlayerOnOffTimes ParseOnOffTimes(string sNode)
        {
            // Splits the node's inner XML on commas and hands each item to Set by its position.
            // Items that fail to parse are stored as 0, so "480,x,1020" gives Set(0, 480), Set(1,
            // 0) and Set(2, 1020), and an empty node gives a single Set(0, 0). The leading // in
            // sNode makes the query search the whole document, so the first matching node in
            // document order is used.
            try
            {
                PlayerOnOffTimes object_ = new PlayerOnOffTimes();

                XmlNode nodeT = doc.SelectSingleNode(sNode);
                if (nodeT != null)
                {
                    string[] items = nodeT.InnerXml.Split(',');
                    if (items != null)
                    {
                        for (int ii = 0; ii < items.Length; ii++)
                        {
                            int nValue = 0;
                            int nValue2 = 0;
                            if (Int32.TryParse(items[ii], out nValue))
                            {
                                object_.Set(ii, nValue);
                            }
                            else
                            {
                                object_.Set(ii, nValue2);
                            }
                        }
                    }
                }
                return object_;
            }
            catch (Exception ex)
            {
                Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
            return null;
        }


        //*****************************************************************************
        public int PlayerVolume
        {
            get
            {
                if (!bOpen)
                {
                    return 0;
                }
                // Pla1/Volume as an integer. GetInt32 appends a Volume entry holding "0" when it
                // is missing, so this getter can change the in-memory document.
                return GetInt32("Pla1", "Volume");
            }
        }

        //*****************************************************************************
        public string GetString(string sSection, string sEntry, string sAttribute = "")
        {
            try
            {
                // Any exception, including the one GetNode throws while doc is null, is swallowed
                // and ends at the empty-string return below.
                XmlNode node = GetNode(sSection, sEntry);
                if (node == null) return "";
                // Without an attribute name, the element's InnerText is returned, which joins the
                // text of all its descendants. With a name, only that attribute's value is
                // returned, or "" when the attribute is absent.
                if (string.IsNullOrEmpty(sAttribute))
                {
                    return node.InnerText;
                }
                else if (node.Attributes[sAttribute] != null)
                {
                    return node.Attributes[sAttribute].Value;
                }
            }
            catch
            {
            }
            return "";
        }


        //*****************************************************************************
        public int GetInt32(string sSection, string sEntry)
        {
            // Reads an integer entry. Text that is present but empty or unparsable gives 0 and
            // leaves the node as it is. A missing entry is created through AppendNode with text
            // "0", and 0 is returned, so the document changes. That change stays in memory until
            // Save.
            try
            {
                XmlNode node = GetNode(sSection, sEntry);
                if (node != null)
                {
                    if (!string.IsNullOrEmpty(node.InnerText))
                    {
                        int nValue;
                        if (int.TryParse(node.InnerText, out nValue))
                        {
                            return nValue;
                        }
                        return 0;
                    }
                    return 0;
                }
                else
                {
                    // AppendNode returns null when it cannot create the entry, for example when
                    // the name is not a valid XML element name; 0 is still returned.
                    node = AppendNode(sSection, sEntry);
                    if (node != null)
                    {
                        node.InnerText = "0";
                        return 0;
                    }
                }
            }
            catch
            {
            }
            return 0;
        }


        //*****************************************************************************
        public DateTime GetDateTime(string sSection, string sEntry, bool bAddIt = true)
        {
            // Returns the parsed date when the entry exists and DateTime.TryParse accepts its text
            // under the current culture. Otherwise the rest of the method decides between
            // returning MinValue and writing it back.
            try
            {
                XmlNode node = GetNode(sSection, sEntry);
                if (node != null)
                {
                    DateTime dt = DateTime.MinValue;
                    if (DateTime.TryParse(node.InnerText, out dt))
                    {
                        return dt;
                    }
                }

                // With bAddIt true, a missing or unparsable value is written back as
                // DateTime.MinValue in the fixed "yyyy-MM-dd HH:mm:ss.fff" format, into the
                // node that is there or into one appended when there is none.
                if (!bAddIt) return DateTime.MinValue;

                DateTime dtAdded = DateTime.MinValue;
                if (node == null) node = AppendNode(sSection, sEntry);
                if (node != null)
                {
                    node.InnerText = dtAdded.ToString("yyyy-MM-dd HH:mm:ss.fff");
                    return dtAdded;
                }
                return dtAdded;
            }
            catch
            {
            }
            return DateTime.MinValue;
        }

        //*****************************************************************************
        public void SetDateTime(string sSection, string sEntry, DateTime dtValue)
        {
            // Writes the value in the yyyy-MM-dd HH:mm:ss.fff pattern, the same one GetDateTime
            // writes back, updating an existing entry or appending a new one. Only the in-memory
            // document changes; callers save afterwards.
            try
            {
                XmlNode node = GetNode(sSection, sEntry);
                if (node != null)
                {
                    node.InnerText = dtValue.ToString("yyyy-MM-dd HH:mm:ss.fff");
                }
                else
                {
                    node = AppendNode(sSection, sEntry);
                    if (node != null)
                    {
                        node.InnerText = dtValue.ToString("yyyy-MM-dd HH:mm:ss.fff");
                    }
                }
            }
            catch (Exception ex)
            {
                Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
        }

        //*****************************************************************************
        // sSection may include a slash, such as Company/Media
        public XmlNode AppendNode(string sSection, string sEntry)
        {
            // Creates an entry element under a section, building the section path first when the
            // whole section is missing. Example: for ("UpdateSet", "LastHeartbeat") with no
            // UpdateSet, AppendSections adds <UpdateSet/> under the document element,
            // AppendSection then finds it, and <LastHeartbeat/> is appended and returned. The new
            // entry is always added, even if one with that name exists, so callers check GetNode
            // first.
            try
            {
                // GetNode with an empty entry looks for the section itself, path and all, as a
                // descendant anywhere in the document.
                if (GetNode(sSection, "") == null)
                {
                    AppendSections(sSection);
                }

                // With a slash in sSection, this single-argument overload only finds the path
                // built above; it cannot create that path itself, since an element name containing
                // a slash is rejected.
                XmlNode nodeSection = AppendSection(sSection);
                if (nodeSection != null)
                {
                    XmlElement element = doc.CreateElement(sEntry);

                    XmlNode nodeAdded = nodeSection.AppendChild(element);
                    return nodeAdded;
                }
            }
            catch (Exception ex)
            {
                Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
            return null;
        }

        //*****************************************************************************
        // does not support slash in sSection
        public XmlNode AppendSection(string sSection)
        {
            // Returns the first element named sSection found at any depth in the document. Only
            // when none exists is a new element of that name appended directly under the document
            // element, and the second query then returns it.
            try
            {
                // already in our document?
                {
                    XmlNode nodeSection = doc.SelectSingleNode("descendant::" + sSection);
                    if (nodeSection != null)
                    {
                        return nodeSection;
                    }
                }
                // not found, add it
                XmlNode node = doc.CreateNode(XmlNodeType.Element, sSection, "");
                XmlNode root = doc.DocumentElement;
                root.AppendChild(node);
                {
                    XmlNode nodeSection = doc.SelectSingleNode("descendant::" + sSection);
                    return nodeSection;
                }
            }
            catch (Exception ex)
            {
                Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
            return null;
        }

        //*****************************************************************************
        // supports slash in sSection
        public XmlNode AppendSection(string sSection, XmlNode nodeParent)
        {
            // Finds or creates sSection below nodeParent, or below the document element when
            // nodeParent is null. The search covers all descendants of that node, but a new
            // element goes directly under it. The returned node is the one AppendSections passes
            // into its next call.
            try
            {
                XmlNode nodeRoot = nodeParent;
                if (nodeRoot == null)
                {
                    nodeRoot = doc.DocumentElement;
                }
                // already in our document?
                {
                    XmlNode nodeSection = nodeRoot.SelectSingleNode("descendant::" + sSection);
                    if (nodeSection != null)
                    {
                        return nodeSection;
                    }
                }
                // not found, add it
                XmlNode node = doc.CreateNode(XmlNodeType.Element, sSection, "");
                nodeRoot.AppendChild(node);
                return node;
            }
            catch (Exception ex)
            {
                Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
            return null;
        }


        //*****************************************************************************
        // sSection contains at least one slash
        private void AppendSections(string sSection)
        {
            // Walks the slash-separated parts, each found or created below the previous one.
            // Example: "Company/Media" finds or adds Company under the document element, then
            // Media under Company. A part left empty by a double slash makes AppendSection throw
            // on its query and return null, so the part after it is placed from the document
            // element again.
            try
            {
                XmlNode nodeRoot = null;
                string[] sections = sSection.Split('/');
                for (int ii = 0; ii < sections.Length; ii++)
                {
                    nodeRoot = AppendSection(sections[ii], nodeRoot);
                }
            }
            catch (Exception ex)
            {
                Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
        }

        //*****************************************************************************
        public XmlNode GetNode(string sSection, string sEntry)
        {
            // Builds a descendant:: XPath query from the document node, so the section can sit at
            // any depth and the first match in document order wins. Sections may contain / or //
            // steps, as in "Pla1//Album1//Window1", which become part of the query. There is no
            // try here; an invalid query or a null doc throws to the caller.
            XmlNode node = null;
            if (sEntry == "")
            {
                node = doc.SelectSingleNode("descendant::" + sSection);
            }
            else
            {
                node = doc.SelectSingleNode("descendant::" + sSection + "/" + sEntry);
            }
            return node;
        }

        //*****************************************************************************
        public bool ReplacePla1(string sContent)
        {
            // Replaces the whole Pla1 element, which must be a direct child of a document element
            // named configuration, with a new one built from sContent as inner XML. Setting
            // InnerXml parses the text, so malformed content throws and false is returned with the
            // old element left in place. The change is only in memory until Save.
            try
            {
                XmlNode node = doc.SelectSingleNode("configuration/Pla1");
                if (node != null)
                {
                    XmlElement child = this.doc.CreateElement("Pla1");
                    child.InnerXml = sContent;
                    XmlNode root = this.doc.DocumentElement;
                    root.ReplaceChild(child, node);
                    return true;
                }
            }
            catch (Exception ex)
            {
                Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
            return false;
        }

        public string GetPla1()
        {
            // Returns the inner XML of configuration/Pla1 as text, or "" when that element is
            // missing. BackupConfig compares these strings from the primary and backup files
            // character for character.
            try
            {
                string json = "";
                XmlNode node = doc.SelectSingleNode("configuration/Pla1");
                if (node != null)
                {
                    json = node.InnerXml;
                }
                return json;
            }
            catch (Exception ex)
            {
                Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
            return "";
        }

        //*****************************************************************************
        public PlayerTrack[] PlayerTracks()
        {
            // Null when closed; otherwise the ordered list of tracks under Pla1, possibly empty.
            if (!bOpen)
            {
                return null;
            }
            return ParseTracksAlbumWindow("//Pla1");
        }

        //*****************************************************************************
        public PlayerTrack[] ParseTracksAlbumWindow(string sRoot)
        {
            // Collects tracks by walking counts, not element lists. AlbumCount gives
            // Album1..AlbumN, each WindowCount gives Window1..WindowM, and each TrackCount gives
            // Track1..TrackK. Example: AlbumCount 1, and WindowCount 2 with TrackCounts 3 and 1,
            // read Album1/Window1/Track1..3 and then Album1/Window2/Track1, in that order. Missing
            // or unparsable counts read as 0 and skip that level. Only the AlbumCount query uses
            // sRoot; the album paths are always built from //Pla1.
            try
            {
                PlayerTrack[] tracks = new PlayerTrack[0];

                int nAlbumCount = 0;
                XmlNode nodeT = doc.SelectSingleNode(sRoot + "//AlbumCount");
                if (nodeT != null)
                {
                    // TryParse sets nAlbumCount to 0 on failure, so a bad count yields no albums
                    // rather than an error.
                    Int32.TryParse(nodeT.InnerXml, out nAlbumCount);

                    for (int ii = 1; ii <= nAlbumCount; ii++)
                    {
                        string sAlbum = "//Pla1" + "//Album" + ii.ToString();

                        int nWindowCount = 0;
                        nodeT = doc.SelectSingleNode(sAlbum + "//WindowCount");
                        if (nodeT != null)
                        {
                            Int32.TryParse(nodeT.InnerXml, out nWindowCount);

                            for (int jj = 1; jj <= nWindowCount; jj++)
                            {
                                string sWindow = sAlbum + "//Window" + jj.ToString();

                                int nTrackCount = 0;
                                nodeT = doc.SelectSingleNode(sWindow + "//TrackCount");
                                if (nodeT != null)
                                {
                                    Int32.TryParse(nodeT.InnerXml, out nTrackCount);

                                    for (int kk = 1; kk <= nTrackCount; kk++)
                                    {
                                        string sTrackNode = sWindow + "//Track" + kk.ToString();
                                        PlayerTrack track = ParseOneTrack(sTrackNode);
                                        // A track whose parsing threw comes back null and is left
                                        // out, so the array holds only parsed tracks. Each
                                        // addition resizes the array by one, copying it every
                                        // time.
                                        if (track != null)
                                        {
                                            int nLength = tracks.Length;
                                            Array.Resize<PlayerTrack>(ref tracks, nLength + 1);
                                            tracks[nLength] = track;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                return tracks;
            }
            catch (Exception ex)
            {
                Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
            return null;
        }



        //*****************************************************************************
        public PlayerFile[] PlayerFiles()
        {
            // Lists the used files and fills each file's sPlay from the tracks that reference it.
            // A null from ParseFiles, which means an exception, is returned as is. The two
            // matching passes below have their own catch blocks, so a failure in one still returns
            // the file list with whatever names were already set.
            if (!bOpen)
            {
                return null;
            }
            try
            {
                PlayerFile[] files = ParseFiles("//Pla1");
                if (files == null)
                {
                    return files;
                }

                try
                {
                    PlayerTrack[] tracks = PlayerTracks();
                    if (tracks != null)
                    {
                        for (int ii = 0; ii < files.Length; ii++)
                        {
                            // Only files with an empty sPlay are named from the main tracks, and
                            // the first track whose sMedia equals the file name exactly wins.
                            // Example: file "clip.mp4" with a matching track whose extension is
                            // ".png" gets sPlay "clip.png".
                            if (files[ii].sPlay == "")
                            {
                                for (int jj = 0; jj < tracks.Length; jj++)
                                {
                                    if (files[ii].sFile == tracks[jj].sMedia)
                                    {
                                        string sPlay = System.IO.Path.GetFileNameWithoutExtension(files[ii].sFile);
                                        files[ii].sPlay = sPlay + tracks[jj].sExtension;
                                        // Setting jj to the length ends the inner loop after the
                                        // first match.
                                        jj = tracks.Length;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
                }

                try
                {
                    PlayerOnDemand[] onDemands = PlayerOnDemands();
                    if (onDemands != null)
                    {
                        // On-demand tracks are checked for every file, without the empty-sPlay
                        // test, so a match here replaces a name set by the pass above. Setting kk
                        // and jj to their lengths stops both loops at the first match for this
                        // file.
                        for (int ii = 0; ii < files.Length; ii++)
                        {
                            for (int jj = 0; jj < onDemands.Length; jj++)
                            {
                                PlayerOnDemand onDemand = onDemands[jj];
                                if (onDemand != null)
                                {
                                    for (int kk = 0; kk < onDemand.tracks.Length; kk++)
                                    {
                                        if (files[ii].sFile == onDemand.tracks[kk].sMedia)
                                        {
                                            string sPlay = System.IO.Path.GetFileNameWithoutExtension(files[ii].sFile);
                                            files[ii].sPlay = sPlay + onDemands[jj].tracks[kk].sExtension;
                                            kk = onDemand.tracks.Length;
                                            jj = onDemands.Length;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
                }

                return files;
            }
            catch (Exception ex)
            {
                Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
            return null;
        }

        //*****************************************************************************
        public PlayerFile[] ParseFiles(string sRoot)
        {
            // Builds PlayerFile entries from the children of every FilesUsed element in the
            // document; sRoot does not narrow the search. Children named MediaFtpServer or
            // FileCount are skipped. Any other child whose name starts with File is read as a
            // comma list of name, date and optional size.
            try
            {
                PlayerFile[] files = new PlayerFile[0];

                int nFileCount = GetInt32("Pla1", "FilesUsed//FileCount");

                XmlNodeList nodes = doc.SelectNodes("//FilesUsed");
                foreach (XmlNode n in nodes)
                {
                    foreach (XmlNode c in n.ChildNodes)
                    {
                        if (c.Name == "MediaFtpServer")
                        {
                        }
                        else
                        if (c.Name == "FileCount")
                        {
                        }
                        else if (c.Name.StartsWith("File"))
                        {
                            string s = c.InnerXml;
                            string[] items = s.Split(',');
                            // each entry: name, date, size
                            if (
                                (items != null) &&
                                (items.Length >= 2)
                            )
                            {
                                // Entries with fewer than two items are ignored. Example:
                                // "clip.mp4,<date text>,2048" becomes PlayerFile("clip.mp4",
                                // parsed date, 2048). A date that does not parse leaves MinValue,
                                // and a missing or bad size leaves 0.
                                string sFile = items[0];
                                string sName = System.IO.Path.GetFileNameWithoutExtension(sFile);
                                // Names whose base name ends in "-th" or "_th" are left out as
                                // thumbnails, for example "clip_th.jpg".
                                if (!sName.EndsWith("-th") && !sName.EndsWith("_th"))      //thumbnail
                                {
                                    DateTime dt = DateTime.MinValue;
                                    DateTime.TryParse(items[1], out dt);
                                    int nFileSize = 0;
                                    if (items.Length > 2)
                                    {
                                        Int32.TryParse(items[2], out nFileSize);
                                    }
                                    int nLength = files.Length;
                                    Array.Resize<PlayerFile>(ref files, nLength + 1);
                                    files[nLength] = new PlayerFile(items[0], dt, nFileSize);
                                }
                            }
                        }
                    }
                }
                return files;
            }
            catch (Exception ex)
            {
                Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
            return null;
        }


        //*****************************************************************************
        private void Log(string sEvent, System.Diagnostics.EventLogEntryType type)
        {
            // Forwards to the delegate when one was given; otherwise messages are dropped, so a
            // Config built with a null delegate fails without any record.
            if (this.logDelegate != null)
            {
                this.logDelegate(sEvent, type);
            }
        }

        //*****************************************************************************
        private static void LogStatic(string sEvent, System.Diagnostics.EventLogEntryType type)
        {
            try
            {
                // Static getters have no delegate, so they write straight to the Windows event log
                // under the source name LogStatic. Any failure while writing is swallowed, so the
                // path lookups never throw from logging.
                System.Diagnostics.EventLog log = new System.Diagnostics.EventLog();
                log.Source = "LogStatic";
                log.WriteEntry(sEvent, type);
            }
            catch (Exception)
            {
            }
        }


        //*****************************************************************************
        public bool Replace(string sConfig)
        {
            try
            {
                // Fills three placeholders in the incoming text before writing it. CFGPATH becomes
                // the data folder and EXEPATH the install folder. TIMEZONE becomes the local
                // zone's daylight or standard name, chosen by whether the current local time is in
                // daylight saving. Failures in this step are ignored, and the text is written with
                // as many replacements as were done.
                sConfig = sConfig.Replace("CFGPATH", Config.FullPathToData2);
                sConfig = sConfig.Replace("EXEPATH", Config.FullPathToExe2);
                if (TimeZone.CurrentTimeZone.IsDaylightSavingTime(DateTime.Now))
                {
                    sConfig = sConfig.Replace("TIMEZONE", TimeZone.CurrentTimeZone.DaylightName);

                }
                else
                {
                    sConfig = sConfig.Replace("TIMEZONE", TimeZone.CurrentTimeZone.StandardName);
                }
            }
            catch
            { }
            bool bOk = false;
            try
            {
                // The file is overwritten under the mutex with the text as given. It is not
                // parsed, and doc is not reloaded, so an open instance keeps its old content until
                // the next Open. If this thread already holds the mutex from Open, WaitOne
                // succeeds at once, and the single ReleaseMutex below leaves the outer hold in
                // place.
                if (mutex.WaitOne(nMutexTimeout, false))
                {
                    try
                    {
                        System.IO.File.WriteAllText(Config.FullPathToConfigFile, sConfig);
                        bOk = true;
                    }
                    catch (Exception ex)
                    {
                        Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
                    }
                    mutex.ReleaseMutex();
                }
            }
            catch (Exception ex)
            {
                Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
            // The outcome is logged as an Information entry whether the write succeeded or not.
            Log("Replace bOk[" + bOk.ToString() + "]", System.Diagnostics.EventLogEntryType.Information);
            return bOk;
        }

        //*****************************************************************************
        public bool LoadXml(string sConfig)
        {
            try
            {
                // Parses the text as the document and marks the instance open without touching the
                // file or the mutex. A later Save writes this parsed document to the primary path.
                doc = new XmlDocument();
                doc.LoadXml(sConfig);
                bOpen = true;
                return true;
            }
            catch (Exception ex)
            {
                Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
            return false;
        }


        //*****************************************************************************

        public string Password
        {
            get
            {
                if (!bOpen)
                {
                    return "";
                }
                // Reads Pla1/Password and returns it exactly as stored in the element text.
                return GetString("Pla1", "Password");
            }
        }

        public string MediaFtpServer
        {
            get
            {
                if (!bOpen)
                {
                    return "";
                }
                // The entry is a two-step path, so the query becomes
                // descendant::Pla1/FilesUsed/MediaFtpServer.
                return GetString("Pla1", "FilesUsed/MediaFtpServer");
            }
        }

        //*****************************************************************************
        public PlayerOnDemand[] PlayerOnDemands()
        {
            if (!bOpen)
            {
                return null;
            }
            // Null when closed; otherwise the on-demand entries under Pla1, or null if parsing any
            // of them throws.
            return ParseOnDemands("//Pla1");
        }

        //*****************************************************************************
        private PlayerOnDemand[] ParseOnDemands(string sRoot)
        {
            // Every child node of every OnDemand element becomes one entry, in document order.
            // Each child is copied into its own XmlDocument, so // queries such as
            // //OnDemandMedia//Type see only that entry's content. Type, Trigger and the trigger's
            // type attribute use int.Parse, so one bad number, or a Trigger without a type
            // attribute, makes the whole call return null after logging.
            try
            {
                PlayerOnDemand[] onDemands = new PlayerOnDemand[0];

                XmlNodeList nodes = doc.SelectNodes(sRoot + "//OnDemand");
                foreach (XmlNode n in nodes)
                {
                    foreach (XmlNode c in n.ChildNodes)
                    {
                        int nLength = onDemands.Length;
                        Array.Resize<PlayerOnDemand>(ref onDemands, nLength + 1);
                        onDemands[nLength] = new PlayerOnDemand();

                        XmlDocument docT = new XmlDocument();
                        docT.LoadXml(c.OuterXml);

                        XmlNode nodeT = docT.SelectSingleNode("//OnDemandMedia//Type");
                        if (nodeT != null)
                        {
                            onDemands[nLength].nType = int.Parse(nodeT.InnerXml);
                        }
                        nodeT = docT.SelectSingleNode("//OnDemandMedia//Name");
                        if (nodeT != null)
                        {
                            onDemands[nLength].sName = nodeT.InnerXml;
                        }
                        // Entries without a name get one from their zero-based position across all
                        // OnDemand elements: the third entry read becomes "Demand 2".
                        if (string.IsNullOrEmpty(onDemands[nLength].sName))
                        {
                            onDemands[nLength].sName = "Demand " + nLength.ToString();
                        }
                        nodeT = docT.SelectSingleNode("//OnDemandMedia//Trigger");
                        if (nodeT != null)
                        {
                            onDemands[nLength].nTrigger = int.Parse(nodeT.InnerXml);
                            onDemands[nLength].nTriggerType = int.Parse(nodeT.Attributes["type"].InnerXml);
                        }

                        int nTrackCount = 0;
                        nodeT = docT.SelectSingleNode("//OnDemandMedia//TrackCount");
                        if (nodeT != null)
                        {
                            // Tracks are read by count, Track1 to TrackN, and only parsed ones are
                            // added, so a track that fails to parse shortens the entry's list.
                            Int32.TryParse(nodeT.InnerText, out nTrackCount);
                        }

                        for (int kk = 1; kk <= nTrackCount; kk++)
                        {
                            // The track is read from docT, so "//OnDemandMedia//TrackN" is the
                            // one inside this entry.
                            string sTrackNode = "//OnDemandMedia//Track" + kk.ToString();
                            PlayerTrack track = ParseOneTrack(sTrackNode, docT);
                            if (track != null)
                            {
                                int nLengthT = onDemands[nLength].tracks.Length;
                                Array.Resize<PlayerTrack>(ref onDemands[nLength].tracks, nLengthT + 1);
                                onDemands[nLength].tracks[nLengthT] = track;
                            }
                        }
                    }
                }
                return onDemands;
            }
            catch (Exception ex)
            {
                Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
            return null;
        }

        //*****************************************************************************
        private PlayerTrack ParseOneTrack(string sTrackNode, XmlNode docFrom = null)
        {
            // Builds one PlayerTrack from the children of sTrackNode. Every value is optional:
            // missing or unparsable numbers give 0, missing text gives "", missing dates give
            // MinValue, and the daily window defaults to 00:00:00 to 23:59:59. The // steps make
            // each query match the first element of that name at any depth below the track node.
            // The local doc hides the field, so every query below goes to the chosen source.
            try
            {
                // The track is read from docFrom when given, else from the main document.
                XmlNode doc = docFrom ?? this.doc;
                int nValue = 0;

                XmlNode nodeT;
                nodeT = doc.SelectSingleNode(sTrackNode + "//Id");
                int nTrackId = 0;
                if (nodeT != null)
                {
                    if (Int32.TryParse(nodeT.InnerXml, out nValue))
                    {
                        nTrackId = nValue;
                    }
                }

                string sTrackName = "";
                nodeT = doc.SelectSingleNode(sTrackNode + "//Name");
                if (nodeT != null)
                {
                    sTrackName = nodeT.InnerXml;
                }

                // Type is cast from its number without a range check; a missing or bad value
                // leaves the enum's default.
                ValneZa.MediaLib.Track.Type nType = default(ValneZa.MediaLib.Track.Type);
                nodeT = doc.SelectSingleNode(sTrackNode + "//Type");
                if (nodeT != null)
                {
                    if (int.TryParse(nodeT.InnerXml, out nValue))
                    {
                        nType = (Track.Type)nValue;
                    }
                }

                string sThumbnail = "";
                nodeT = doc.SelectSingleNode(sTrackNode + "//Thumbnail");
                if (nodeT != null)
                {
                    sThumbnail = nodeT.InnerXml;
                }

                string sExtension = "";
                nodeT = doc.SelectSingleNode(sTrackNode + "//Extension");
                if (nodeT != null)
                {
                    sExtension = nodeT.InnerXml;
                }
                string sMedia = "";
                nodeT = doc.SelectSingleNode(sTrackNode + "//Media");
                if (nodeT != null)
                {
                    sMedia = nodeT.InnerXml;
                }
                int nMediaDuration = 0;
                nodeT = doc.SelectSingleNode(sTrackNode + "//Duration");
                if (nodeT != null)
                {
                    if (Int32.TryParse(nodeT.InnerXml, out nValue))
                    {
                        nMediaDuration = nValue;
                    }
                }

                string sOriginalTrackName = "";
                nodeT = doc.SelectSingleNode(sTrackNode + "//Original");
                if (nodeT != null)
                {
                    sOriginalTrackName = nodeT.InnerXml;
                }
                string sForeColor = "";
                nodeT = doc.SelectSingleNode(sTrackNode + "//ForeColor");
                if (nodeT != null)
                {
                    sForeColor = nodeT.InnerXml;
                }
                string sBackColor = "";
                nodeT = doc.SelectSingleNode(sTrackNode + "//BackColor");
                if (nodeT != null)
                {
                    sBackColor = nodeT.InnerXml;
                }


                int nTweetDuration = 0;
                nodeT = doc.SelectSingleNode(sTrackNode + "//TweetDuration");
                if (nodeT != null)
                {
                    if (Int32.TryParse(nodeT.InnerXml, out nValue))
                    {
                        nTweetDuration = nValue;
                    }
                }

                int nInterval = 0;
                nodeT = doc.SelectSingleNode(sTrackNode + "//Interval");
                if (nodeT != null)
                {
                    if (Int32.TryParse(nodeT.InnerXml, out nValue))
                    {
                        nInterval = nValue;
                        // A numeric Interval also overrides TweetDuration, so a track carrying
                        // both keeps the Interval value in both fields.
                        nTweetDuration = nValue;
                    }
                }

                int nTweetCount = 0;
                nodeT = doc.SelectSingleNode(sTrackNode + "//TweetCount");
                if (nodeT != null)
                {
                    if (Int32.TryParse(nodeT.InnerXml, out nValue))
                    {
                        nTweetCount = nValue;
                    }
                }
                nodeT = doc.SelectSingleNode(sTrackNode + "//Items");
                if (nodeT != null)
                {
                    // Items likewise overrides TweetCount when it parses.
                    if (Int32.TryParse(nodeT.InnerXml, out nValue))
                    {
                        nTweetCount = nValue;
                    }
                }

                string sTitle = "";
                nodeT = doc.SelectSingleNode(sTrackNode + "//Title");
                if (nodeT != null)
                {
                    sTitle = nodeT.InnerXml;
                }
                string sSubTitle = "";
                nodeT = doc.SelectSingleNode(sTrackNode + "//SubTitle");
                if (nodeT != null)
                {
                    sSubTitle = nodeT.InnerXml;
                }
                int nSubType = 0;
                nodeT = doc.SelectSingleNode(sTrackNode + "//SubType");
                if (nodeT != null)
                {
                    if (Int32.TryParse(nodeT.InnerXml, out nValue))
                    {
                        nSubType = nValue;
                    }
                }
                DateTime dtStart = DateTime.MinValue;
                nodeT = doc.SelectSingleNode(sTrackNode + "//DateStart");
                if (nodeT != null)
                {
                    DateTime dt = DateTime.MinValue;
                    if (DateTime.TryParse(nodeT.InnerXml, out dt))
                    {
                        dtStart = dt;
                    }
                }
                DateTime dtEnd = DateTime.MinValue;
                nodeT = doc.SelectSingleNode(sTrackNode + "//DateEnd");
                if (nodeT != null)
                {
                    DateTime dt = DateTime.MinValue;
                    if (DateTime.TryParse(nodeT.InnerXml, out dt))
                    {
                        dtEnd = dt;
                    }
                }
                // Only the time of day of these two values is passed on. Text such as "08:30"
                // parses to today's date at 08:30, whose TimeOfDay is 08:30:00. The defaults cover
                // the whole day when the nodes are absent.
                DateTime dtTimeStart = new DateTime(1970, 1, 1, 0, 0, 0);
                nodeT = doc.SelectSingleNode(sTrackNode + "//TimeStart");
                if (nodeT != null)
                {
                    DateTime dt = DateTime.MinValue;
                    if (DateTime.TryParse(nodeT.InnerXml, out dt))
                    {
                        dtTimeStart = dt;
                    }
                }
                DateTime dtTimeEnd = new DateTime(1970, 1, 1, 23, 59, 59);
                nodeT = doc.SelectSingleNode(sTrackNode + "//TimeEnd");
                if (nodeT != null)
                {
                    DateTime dt = DateTime.MinValue;
                    if (DateTime.TryParse(nodeT.InnerXml, out dt))
                    {
                        dtTimeEnd = dt;
                    }
                }
                string sDayType = "";
                nodeT = doc.SelectSingleNode(sTrackNode + "//DayType");
                if (nodeT != null)
                {
                    sDayType = nodeT.InnerXml;
                }

                PlayerTrack object_ = new PlayerTrack(
                    nTrackId,
                    sTrackName,
                    nType,
                    sThumbnail,
                    sExtension,
                    sMedia,
                    nMediaDuration,
                    sOriginalTrackName,
                    sForeColor,
                    sBackColor,
                    nTweetDuration,
                    nTweetCount,
                    dtStart,
                    dtEnd,
                    dtTimeStart.TimeOfDay,
                    dtTimeEnd.TimeOfDay,
                    sDayType,
                    sTitle,
                    sSubTitle,
                    nSubType,
                    nInterval,
                    PlayerTrack.BackgroundMode.Auto
                    );
                // Tracks whose type number is 10036 also carry up to five Guid and Name pairs and
                // a Weather flag, which are handed to SetSmartWorldClock. Missing ones are passed
                // as empty strings, and Weather is false unless bool.TryParse accepts its text.
                if (
                    (object_ != null) &&
                    ((int)nType == 10036)
                )
                {
                    string sServerPath1 = "";
                    string sServerPath2 = "";
                    string sServerPath3 = "";
                    string sServerPath4 = "";
                    string sServerPath5 = "";
                    nodeT = doc.SelectSingleNode(sTrackNode + "//Guid1");
                    if (nodeT != null)
                    {
                        sServerPath1 = nodeT.InnerXml;
                    }
                    nodeT = doc.SelectSingleNode(sTrackNode + "//Guid2");
                    if (nodeT != null)
                    {
                        sServerPath2 = nodeT.InnerXml;
                    }
                    nodeT = doc.SelectSingleNode(sTrackNode + "//Guid3");
                    if (nodeT != null)
                    {
                        sServerPath3 = nodeT.InnerXml;
                    }
                    nodeT = doc.SelectSingleNode(sTrackNode + "//Guid4");
                    if (nodeT != null)
                    {
                        sServerPath4 = nodeT.InnerXml;
                    }
                    nodeT = doc.SelectSingleNode(sTrackNode + "//Guid5");
                    if (nodeT != null)
                    {
                        sServerPath5 = nodeT.InnerXml;
                    }

                    string sName1 = "";
                    string sName2 = "";
                    string sName3 = "";
                    string sName4 = "";
                    string sName5 = "";
                    nodeT = doc.SelectSingleNode(sTrackNode + "//Name1");
                    if (nodeT != null)
                    {
                        sName1 = nodeT.InnerXml;
                    }
                    nodeT = doc.SelectSingleNode(sTrackNode + "//Name2");
                    if (nodeT != null)
                    {
                        sName2 = nodeT.InnerXml;
                    }
                    nodeT = doc.SelectSingleNode(sTrackNode + "//Name3");
                    if (nodeT != null)
                    {
                        sName3 = nodeT.InnerXml;
                    }
                    nodeT = doc.SelectSingleNode(sTrackNode + "//Name4");
                    if (nodeT != null)
                    {
                        sName4 = nodeT.InnerXml;
                    }
                    nodeT = doc.SelectSingleNode(sTrackNode + "//Name5");
                    if (nodeT != null)
                    {
                        sName5 = nodeT.InnerXml;
                    }

                    bool bWeather = false;
                    nodeT = doc.SelectSingleNode(sTrackNode + "//Weather");
                    if (nodeT != null)
                    {
                        bool b = false;
                        if (bool.TryParse(nodeT.InnerXml, out b))
                        {
                            bWeather = b;
                        }
                    }
                    object_.SetSmartWorldClock(sName1, sName2, sName3, sName4, sName5, sServerPath1, sServerPath2, sServerPath3, sServerPath4, sServerPath5, bWeather);
                }
                // Reminder tracks carry Reminder1, Reminder2, ... each with an optional
                // ReminderType1, ReminderType2, ... (PlayerReminder.Type as a number).
                if ((object_ != null) && (nType == Track.Type.ControlReminder))
                {
                    object_.reminders = new PlayerReminder[0];
                    // The loop runs while ReminderN exists, starting at 1, so a gap ends it:
                    // Reminder1, Reminder2 and Reminder4 yield two reminders. Resizing to ii keeps
                    // the array exactly as long as the reminders read, and index ii - 1 is the
                    // newest slot. The loop condition reassigns nodeT each time, after the body
                    // has reused it for the type lookup.
                    for (int ii = 1; (nodeT = doc.SelectSingleNode(sTrackNode + "//Reminder" + ii.ToString())) != null; ii++)
                    {
                        PlayerReminder reminder = new PlayerReminder();
                        reminder.sReminder = nodeT.InnerText;
                        nodeT = doc.SelectSingleNode(sTrackNode + "//ReminderType" + ii.ToString());
                        if ((nodeT != null) && Int32.TryParse(nodeT.InnerXml, out nValue))
                        {
                            reminder.type = (PlayerReminder.Type)nValue;
                        }
                        Array.Resize<PlayerReminder>(ref object_.reminders, ii);
                        object_.reminders[ii - 1] = reminder;
                    }
                }
                string sLanguage = "";
                nodeT = doc.SelectSingleNode(sTrackNode + "//Language");
                if (nodeT != null)
                {
                    sLanguage = nodeT.InnerXml;
                    // An empty Language leaves whatever value the PlayerTrack constructor set.
                    if (sLanguage != "")
                    {
                        object_.sLanguage = sLanguage;
                    }
                }
                return object_;
            }
            catch (Exception ex)
            {
                Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
            return null;
        }


        [Obsolete("Relying on Windows settings")]
        public bool Portrait
        {
            get
            {
                try
                {
                    // The match ignores case: "true" or "1" give true. "false", "0", any other
                    // text, an empty value, a missing entry or a closed instance all give false.
                    // There is no bOpen check; when doc is null, GetString returns "" and the
                    // result is false.
                    bool bValue = false;
                    string value = GetString("Pla1", "Portrait");
                    if (!string.IsNullOrEmpty(value))
                    {
                        switch (value.ToLower())
                        {
                            default:
                            case "false":
                            case "0":
                                bValue = false;
                                break;

                            case "true":
                            case "1":
                                bValue = true;
                                break;
                        }
                    }
                    return bValue;
                }
                catch (Exception ex)
                {
                    Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
                }
                return false;
            }
        }

        [Obsolete("Relying on Windows settings")]
        public bool Rotate180Degrees
        {
            get
            {
                try
                {
                    // Read from Pla1/Rotate180Degrees with the same true-or-1 rules as Portrait.
                    bool bValue = false;
                    string value = GetString("Pla1", "Rotate180Degrees");
                    if (!string.IsNullOrEmpty(value))
                    {
                        switch (value.ToLower())
                        {
                            default:
                            case "false":
                            case "0":
                                bValue = false;
                                break;

                            case "true":
                            case "1":
                                bValue = true;
                                break;
                        }
                    }
                    return bValue;
                }
                catch (Exception ex)
                {
                    Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
                }
                return false;
            }
        }

        //*****************************************************************************
        public enum ConfigState
        {
            /// <summary>
            /// Result codes of BackupConfig and RestoreConfig. Unknown is also what they return
            /// when an exception or a mutex timeout stops them before a state is set.
            /// </summary>
            Ok = 0,
            Unknown,
            PrimaryMissing,
            PrimaryFailToOpen,
            PrimaryBad,
            BackupNotRequired,
            BackupDone,
            BackupFailToCopy,
            RestoreDone,
            RestoreFailToCopy
        }
        /// <summary>
        /// A bit set passed to the legality check; when Pla is set, the player's serial and name
        /// must be present too.
        /// </summary>
        [Flags]
        public enum ConfigType
        {
            None = 0,
            Pla = 1
        }

        //*****************************************************************************
        public ConfigState BackupConfig(ConfigType type)
        {
            // Keeps the .bak copy in line with a valid primary file, or restores the primary from
            // a valid backup. A missing primary gives PrimaryMissing. An invalid primary is
            // restored when the backup is valid and exists, else the result is PrimaryBad.
            // Otherwise the primary is copied over the backup when the backup is missing, invalid
            // or has different Pla1 content, giving BackupDone or BackupFailToCopy, and
            // BackupNotRequired when the two already agree. The instance must not be open when
            // this is called, since each Open here replaces doc and each Close clears it.
            ConfigState state = ConfigState.Unknown;
            try
            {
                // primary file exist?
                bool bPrimary = System.IO.File.Exists(Config.FullPathToConfigFile);
                if (bPrimary == false)
                {
                    return ConfigState.PrimaryMissing;
                }

                // primary OK?
                bool bPrimaryOk = IsTheConfigLegal(type);

                // backup OK?
                bool bBackupOk = IsTheConfigLegal(type, true);

                // backup file exist?
                bool bBackupExist = System.IO.File.Exists(Config.FullPathToConfigFileBackup);

                // IsTheConfigLegal already returns false for a backup that does not exist, because
                // Open fails and the values stay empty, so bBackupExist mainly guards the restore.
                if (bPrimaryOk == false)
                {
                    if ((bBackupOk == true) && (bBackupExist == true))
                    {
                        return RestoreConfig(type);
                    }
                    return ConfigState.PrimaryBad;
                }


                // info out of both primary and backup need to match

                string pla1Backup = "";
                // When the backup cannot be opened, pla1Backup stays "", but bBackupOk is already
                // false in that case, so the copy below still happens.
                if (this.Open(true))
                {
                    try
                    {
                        pla1Backup = this.GetPla1();
                    }
                    catch (Exception ex)
                    {
                        Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
                    }
                    this.Close();
                }

                if (this.Open(false))
                {
                    try
                    {
                        string pla1Primary = this.GetPla1();

                        // do info in both primary and backup match? 
                        bool bCommsMatch = false;
                        if (pla1Primary == pla1Backup)
                        {
                            bCommsMatch = true;
                        }


                        if (
                            (bBackupExist == false) ||
                            (bBackupOk == false) ||
                            (bCommsMatch == false)
                        )
                        {
                            try
                            {
                                // The copy runs while Open(false) holds the mutex, so Replace and
                                // RestoreConfig, which also wait on it, cannot write the primary
                                // from another thread or process during the copy. Overwrite is
                                // true, so an existing backup is replaced.
                                System.IO.File.Copy(Config.FullPathToConfigFile, Config.FullPathToConfigFileBackup, true);
                                if (System.IO.File.Exists(Config.FullPathToConfigFileBackup))
                                {
                                    // compare file sizes?
                                    if (AreConfigFilesTheSame())
                                    {
                                        state = ConfigState.BackupDone;
                                    }
                                    else
                                    {
                                        state = ConfigState.BackupFailToCopy;
                                    }
                                }
                                else
                                {
                                    state = ConfigState.BackupFailToCopy;
                                }
                            }
                            catch (Exception ex)
                            {
                                state = ConfigState.BackupFailToCopy;
                                Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
                            }
                        }
                        else
                        {
                            state = ConfigState.BackupNotRequired;
                        }
                    }
                    catch (Exception ex)
                    {
                        Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
                    }
                    this.Close();
                }
                else
                {
                    state = ConfigState.PrimaryFailToOpen;
                }
            }
            catch (Exception ex)
            {
                Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
            return state;
        }

        //*****************************************************************************
        public ConfigState RestoreConfig(ConfigType type)
        {
            try
            {
                ConfigState state = ConfigState.Unknown;
                // Copies the backup over the primary under the mutex and checks the result with
                // AreConfigFilesTheSame. A mutex timeout, or an exception during the copy, leaves
                // the state Unknown. BackupConfig calls this after its legality checks have closed
                // the file, so only another thread or process can hold the mutex at this point.
                if (mutex.WaitOne(nMutexTimeout, false))
                {
                    try
                    {
                        System.IO.File.Copy(Config.FullPathToConfigFileBackup, Config.FullPathToConfigFile, true);
                        if (System.IO.File.Exists(Config.FullPathToConfigFile))
                        {
                            // compare file sizes?
                            if (AreConfigFilesTheSame())
                            {
                                state = ConfigState.RestoreDone;
                            }
                            else
                            {
                                state = ConfigState.RestoreFailToCopy;
                            }
                        }
                        else
                        {
                            state = ConfigState.RestoreFailToCopy;
                        }
                    }
                    catch (Exception ex)
                    {
                        Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
                    }
                    mutex.ReleaseMutex();
                }
                return state;
            }
            catch (Exception ex)
            {
                Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
            return ConfigState.Unknown;
        }


        //*****************************************************************************
        private bool AreConfigFilesTheSame()
        {
            try
            {
                // Compares the primary and backup files, first by length, which avoids reading
                // both when they differ, then by their full text. Any I/O error, such as a missing
                // file, counts as not the same.
                System.IO.FileInfo finfo = new System.IO.FileInfo(Config.FullPathToConfigFile);
                System.IO.FileInfo finfoBackup = new System.IO.FileInfo(Config.FullPathToConfigFileBackup);
                if (finfo.Length != finfoBackup.Length)
                {
                    return false;
                }
                
                string stringPrimary = System.IO.File.ReadAllText(Config.FullPathToConfigFile);
                string stringBackup = System.IO.File.ReadAllText(Config.FullPathToConfigFileBackup);
                return stringPrimary == stringBackup;

            }
            catch (Exception ex)
            {
                Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
            return false;
        }


        //*****************************************************************************
        public bool IsTheConfigLegal(ConfigType type, bool bBackup = false)
        {
            try
            {
                string sKey = "";
                string sSerialInstaller = "";
                string sSerialPlayer = "";
                string sNamePlayer = "";
                // Opens the primary or backup file, reads four values and closes it again before
                // any checks, so the mutex is not held while the result is decided. A file that
                // fails to open leaves all four values empty, which makes the result false.
                if (this.Open(bBackup))
                {
                    try
                    {
                        sKey = CompanyKey;
                        sSerialInstaller = CompanySerial;
                        sSerialPlayer = PlayerSerial;
                        sNamePlayer = PlayerName;
                    }
                    catch (Exception ex)
                    {
                        Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
                    }
                    this.Close();
                }

                // Company Serial and Key is a minimum
                if (
                    (sKey == "") ||
                    (sSerialInstaller == "")
                )
                {
                    return false;
                }
                // With ConfigType.None only the company values are required; with Pla, a player
                // serial and name are also needed. Example: Key and Serial set but an empty
                // Pla1/Name gives true for None and false for Pla.
                if ((type & ConfigType.Pla) == ConfigType.Pla)
                {
                    // if Player is active, make sure it is populated
                    if (
                        (sSerialPlayer == "") ||
                        (sNamePlayer == "")
                    )
                    {
                        return false;
                    }
                }	
            }
            catch (Exception ex)
            {
                Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
            return true;
        }

        //*****************************************************************************
        public bool Ticker
        {
            get
            {
                try
                {
                    if (!bOpen)
                    {
                        return false;
                    }
                    // True when a Ticker element sits directly under Window1 of Album1 of Pla1;
                    // the query is descendant::Pla1//Album1//Window1/Ticker. The other Ticker
                    // properties test this first, so without the element they all return their
                    // defaults.
                    XmlNode nodeT = this.GetNode("Pla1//Album1//Window1", "Ticker");
                    if (nodeT != null)
                    {
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
                }
                return false;
            }
        }

        //*****************************************************************************
        public int TickerType
        {
            get
            {
                try
                {
                    if (!bOpen)
                    {
                        return 0;
                    }
                    if (this.Ticker)
                    {
                        // GetInt32 appends <Type>0</Type> under the Ticker element when Type is
                        // missing, so reading this property can change the in-memory document.
                        return this.GetInt32("Pla1//Album1//Window1//Ticker", "Type");
                    }
                }
                catch (Exception ex)
                {
                    Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
                }
                return 0;
            }
        }

        //*****************************************************************************
        public Color TickerBackColor
        {
            get
            {
                try
                {
                    if (!bOpen)
                    {
                        return Color.Black;
                    }
                    if (this.Ticker)
                    {
                        string back = GetString("Pla1//Album1//Window1//Ticker","BackColor");
                        if (!string.IsNullOrEmpty(back))
                        {
                            // ColorTranslator.FromHtml accepts forms such as "#FF0000" or a known
                            // colour name. Text it cannot read throws, and the catch below leads
                            // to the default black.
                            Color newColor = ColorTranslator.FromHtml(back);
                            return newColor;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
                }
                return Color.Black;
            }
        }

        //*****************************************************************************
        public double TickerOpacity
        {
            get
            {
                try
                {
                    if (!bOpen)
                    {
                        return .5;
                    }
                    if (this.Ticker)
                    {
                        // Opacity comes from the 'opacity' attribute of the Ticker's BackColor
                        // element. Percent signs are trimmed from both ends, and the rest is
                        // parsed as a double under the current culture. So "30%" returns 30, while
                        // a missing, empty or unreadable attribute returns 0.5.
                        string opacity = GetString("Pla1//Album1//Window1//Ticker", "BackColor", "opacity");
                        if (!string.IsNullOrEmpty(opacity))
                        {
                            // maybe "30%"
                            opacity = opacity.Trim('%');
                            double dValue = 0;
                            if (double.TryParse(opacity, out dValue))
                            {
                                return dValue;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
                }

                return .5;
            }
        }

        //*****************************************************************************
        public Color TickerForeColor
        {
            get
            {
                try
                {
                    if (!bOpen)
                    {
                        return Color.White;
                    }
                    if (this.Ticker)
                    {
                        string fore = GetString("Pla1//Album1//Window1//Ticker", "ForeColor");
                        if (!string.IsNullOrEmpty(fore))
                        {
                            Color newColor = ColorTranslator.FromHtml(fore);
                            return newColor;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
                }
                return Color.White;
            }
        }

        //*****************************************************************************
        public bool TickerTextOn
        {
            get
            {
                try
                {
                    if (!bOpen)
                    {
                        return false;
                    }
                    if (this.Ticker)
                    {
                        string value = GetString("Pla1//Album1//Window1//Ticker", "TextOn");
                        bool bValue = false;
                        // bool.TryParse accepts only true or false, in any case and with
                        // surrounding whitespace, so "1" gives false here, unlike Portrait and
                        // Diagnostic.
                        bool.TryParse(value, out bValue);
                        return bValue;
                    }
                }
                catch (Exception ex)
                {
                    Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
                }
                return false;
            }
        }

        //*****************************************************************************
        public string TickerText
        {
            get
            {
                try
                {
                    if (!bOpen)
                    {
                        return "";
                    }
                    if (this.Ticker)
                    {
                        // Ticker text as stored, or "" when the entry is missing.
                        string value = GetString("Pla1//Album1//Window1//Ticker", "Text");
                        return value;
                    }
                }
                catch (Exception ex)
                {
                    Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
                }
                return "";
            }
        }


        //*****************************************************************************
        public bool TickerRss1On
        {
            get
            {
                try
                {
                    if (!bOpen)
                    {
                        return false;
                    }
                    if (this.Ticker)
                    {
                        // RSS1On follows the same true/false parsing as TextOn; a missing entry
                        // gives false.
                        string value = GetString("Pla1//Album1//Window1//Ticker", "RSS1On");
                        bool bValue;
                        bool.TryParse(value, out bValue);
                        return bValue;
                    }
                }
                catch (Exception ex)
                {
                    Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
                }
                return false;
            }
        }


        //*****************************************************************************
        public string TickerRss1Url
        {
            get
            {
                try
                {
                    if (!bOpen)
                    {
                        return "";
                    }
                    if (this.Ticker)
                    {
                        // URL of the first feed, returned as stored; it is not checked here.
                        string value = GetString("Pla1//Album1//Window1//Ticker", "RSS1Url");
                        return value;
                    }
                }
                catch (Exception ex)
                {
                    Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
                }
                return "";
            }
        }


        //*****************************************************************************
        public int TickerRss1Count
        {
            get
            {
                try
                {
                    if (!bOpen)
                    {
                        return 0;
                    }
                    if (this.Ticker)
                    {
                        // Item count for the first feed. Non-numeric text or a missing entry gives
                        // 0, and the number is not range-checked.
                        string value = GetString("Pla1//Album1//Window1//Ticker", "RSS1Count");
                        int nValue = 0;
                        if (int.TryParse(value, out nValue))
                        {
                            return nValue;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
                }
                return 0;
            }
        }


        //*****************************************************************************
        public bool TickerRss2On
        {
            get
            {
                try
                {
                    if (!bOpen)
                    {
                        return false;
                    }
                    if (this.Ticker)
                    {
                        // Same rules as TickerRss1On, for the second feed.
                        string value = GetString("Pla1//Album1//Window1//Ticker", "RSS2On");
                        bool bValue;
                        bool.TryParse(value, out bValue);
                        return bValue;
                    }
                }
                catch (Exception ex)
                {
                    Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
                }
                return false;
            }
        }


        //*****************************************************************************
        public string TickerRss2Url
        {
            get
            {
                try
                {
                    if (!bOpen)
                    {
                        return "";
                    }
                    if (this.Ticker)
                    {
                        // Same as TickerRss1Url, for the second feed.
                        string value = GetString("Pla1//Album1//Window1//Ticker", "RSS2Url");
                        return value;
                    }
                }
                catch (Exception ex)
                {
                    Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
                }
                return "";
            }
        }


        //*****************************************************************************
        public int TickerRss2Count
        {
            get
            {
                try
                {
                    if (!bOpen)
                    {
                        return 0;
                    }
                    if (this.Ticker)
                    {
                        // Same rules as TickerRss1Count, read from RSS2Count.
                        string value = GetString("Pla1//Album1//Window1//Ticker", "RSS2Count");
                        int nValue = 0;
                        if (int.TryParse(value, out nValue))
                        {
                            return nValue;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
                }
                return 0;
            }
        }

        //*****************************************************************************
        public enum TemperatureUnits
        {
            /// <summary>
            /// Members are stored as their numbers in Pla1/Temperature, starting at 0 for Celsius.
            /// </summary>
            Celsius = 0,
            Fahrenheit,
            Kelvin,
            Rankine
        }
        public TemperatureUnits Temperature
        {
            get
            {
                try
                {
                    // Any integer in Pla1/Temperature is cast to the enum without a range check;
                    // non-numeric or missing text keeps Celsius. There is no bOpen check, but with
                    // no document GetString returns "" and the result is Celsius.
                    TemperatureUnits units = TemperatureUnits.Celsius;
                    string craValue = GetString("Pla1", "Temperature");
                    int nValue = 0;
                    if (int.TryParse(craValue, out nValue))
                    {
                        units = (TemperatureUnits)nValue;
                    }
                    return units;
                }
                catch (Exception ex)
                {
                    Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
                }
                return TemperatureUnits.Celsius;
            }
        }

        //*****************************************************************************
        public enum RainfallUnits
        {
            Millimeters = 0,
            Inches,
        }
        public RainfallUnits Rainfall
        {
            get
            {
                try
                {
                    // Same pattern for Pla1/Rainfall: 0 is Millimeters, 1 is Inches, and
                    // non-numeric text keeps Millimeters.
                    RainfallUnits units = RainfallUnits.Millimeters;
                    string craValue = GetString("Pla1", "Rainfall");
                    int nValue = 0;
                    if (int.TryParse(craValue, out nValue))
                    {
                        units = (RainfallUnits)nValue;
                    }
                    return units;
                }
                catch (Exception ex)
                {
                    Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
                }
                return RainfallUnits.Millimeters;
            }
        }

        //*****************************************************************************
        public enum ClockMode
        {
            None = 0,
            Date,
            Time,
            DateTime
        }
        public ClockMode Clock
        {
            get
            {
                try
                {
                    // Pla1/Clock as a number: 0 is None, 1 Date, 2 Time and 3 DateTime. Anything
                    // non-numeric leaves None, and other integers are cast unchecked.
                    ClockMode mode = ClockMode.None;
                    string s = "";
                    s = GetString("Pla1", "Clock");
                    int nValue = 0;
                    if (int.TryParse(s, out nValue))
                    {
                        mode = (ClockMode)nValue;
                    }
                    return mode;
                }
                catch (Exception ex)
                {
                    Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
                }
                return ClockMode.None;
            }
        }

        //*****************************************************************************
        public bool Diagnostic
        {
            get
            {
                try
                {
                    // Matches "0" or "false" and "1" or "true" in any case. All other text,
                    // including an empty or missing entry, falls through to false. GetString
                    // returns a string even on failure, so ToLower always has a value to work on.
                    string s = GetString("Pla1", "Diagnostic");
                    switch (s.ToLower())
                    {
                        case "0":
                        case "false":
                            return false;

                        case "1":
                        case "true":
                            return true;
                    }
                }
                catch (Exception ex)
                {
                    Log(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
                }
                return false;
            }
        }

    } //class Config

} //namespace ValneZa.Configuration
