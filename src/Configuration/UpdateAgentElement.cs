using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;

namespace At.Soldera.Sms2.Shared.Utils.Configuration
{
    /// <summary>
    /// Configuration for an update agent: its wcf endpoint, update server, expected version, daily
    /// check time, and how long logs, dumps and backups are kept. It also gives cleanup file
    /// extensions as lists and resolves the support, info, data and common database folders.
    /// Comma-separated extension strings are split into lists, and joined back, by public wrapper
    /// properties. The folder getters fall back to Constants values when a path is empty or its
    /// root does not exist. InfoPath and DataPath also write SupportPath into
    /// Constants.SupportFolder.
    /// </summary>
    public class UpdateAgentElement : ConfigurationElement
    {
        [ConfigurationProperty("wcf", IsRequired = true)]
        public WcfElement Wcf
        {
            get { return (WcfElement)this["wcf"]; }
            set { this["wcf"] = value; }
        }

        [ConfigurationProperty("updateServer", IsRequired = false, DefaultValue = "127.0.0.1")]

        public string UpdateServer
        {
            get { return (string) this["updateServer"]; }
            set { this["updateServer"] = value; }
        }

        [ConfigurationProperty("shouldHaveVersion", IsRequired = false)]
        public string ShouldHaveVersion
        {
            get { return (string) this["shouldHaveVersion"]; }
            set { this["shouldHaveVersion"] = value; }
        }

        [ConfigurationProperty("smsObjectId", IsRequired = false)]
        public SmsObjectIdElement SmsObjectId
        {
            get { return (SmsObjectIdElement) this["smsObjectId"]; }
            set { this["smsObjectId"] = value; }
        }

        /// <summary>
        /// The TimeSpan converter reads "03:00:00" as three hours; the two defaults below are 7
        /// days and 31 days.
        /// </summary>
        [ConfigurationProperty("checkTime", IsRequired = false, DefaultValue = "03:00:00")]
        public TimeSpan CheckTime
        {
            get { return (TimeSpan) this["checkTime"]; }
            set { this["checkTime"] = value; }
        }

        [ConfigurationProperty("preserveLog", IsRequired = false, DefaultValue = "7.00:00:00")]
        public TimeSpan PreserveLog
        {
            get { return (TimeSpan)this["preserveLog"]; }
            set { this["preserveLog"] = value; }
        }

        [ConfigurationProperty("preserveDump", IsRequired = false, DefaultValue = "31.00:00:00")]
        public TimeSpan PreserveDump
        {
            get { return (TimeSpan)this["preserveDump"]; }
            set { this["preserveDump"] = value; }
        }

        [ConfigurationProperty("preserveBackup", IsRequired = false, DefaultValue = 7)]
        public int PreserveBackup
        {
            get
            {
                try
                {
                    var _return = (int) this["preserveBackup"];
                    // Negative counts are clamped to 0; a value that cannot be cast as an int
                    // returns the default of 7.
                    return _return < 0 ? 0 : _return;
                }
                catch (Exception)
                {
                    return 7;
                }
            }
            set { this["preserveBackup"] = value; }
        }

        public List<string> DumpFileExtension
        {
            // Splits on commas, trims each entry and drops blanks: " .dmp, ,.mdmp" gives [".dmp",
            // ".mdmp"].
            get { return DumpFileExtensions.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).Where(final => !String.IsNullOrEmpty(final)).ToList(); }
            set
            {
                // If every entry is null or empty, ext stays null and an empty string is stored,
                // so the list reads back empty.
                string ext = null;
                // Only null and empty entries are skipped; entries are joined as given, untrimmed,
                // with commas between them.
                foreach (var element in value.Where(element => !String.IsNullOrEmpty(element)))
                {
                    if (ext != null) ext += ",";
                    ext += element;
                }
                DumpFileExtensions = ext ?? string.Empty;
            }
        }

        [ConfigurationProperty("dumpFileExtensions", IsRequired = false, DefaultValue = ".dmp")]
        private string DumpFileExtensions
        {
            get { return ((string) this["dumpFileExtensions"]); }
            set { this["dumpFileExtensions"] = value; }
        }

        public List<string> LogFileExtension
        {
            // Same parsing as DumpFileExtension: the default ".log,.txt" gives [".log", ".txt"].
            get { return LogFileExtensions.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).Where(final => !String.IsNullOrEmpty(final)).ToList(); }
            set
            {
                string ext = null;
                // Same joining rule as the DumpFileExtension setter; if every entry is null or
                // empty, an empty string is stored.
                foreach (var element in value.Where(element => !String.IsNullOrEmpty(element)))
                {
                    if (ext != null) ext += ",";
                    ext += element;
                }
                LogFileExtensions = ext ?? string.Empty;
            }
        }

        [ConfigurationProperty("logFileExtensions", IsRequired = false, DefaultValue = ".log,.txt")]
        private string LogFileExtensions
        {
            get { return ((string) this["logFileExtensions"]); }
            set { this["logFileExtensions"] = value; }
        }

        public string InfoPath
        {
            get
            {
            	// Reading this property changes Constants.SupportFolder, which is shared state,
            	// before the info folder is resolved.
            	Constants.SupportFolder = SupportPath;
            	return Path.GetFullPath( Constants.InfoDataFolder );
            }
        }

        public string DataPath
        {
            get
            {
            	// Like InfoPath, this writes Constants.SupportFolder before resolving the data
            	// folder.
            	Constants.SupportFolder = SupportPath;
            	return Path.GetFullPath( Constants.DataFolder );
            }
        }

        [ConfigurationProperty("supportPath", IsRequired = false, DefaultValue = "")]
        public string SupportPath
        {
            get
            {
                var supPath = ((string) this["supportPath"]);
                // An empty setting falls back to whatever Constants.SupportFolder holds at the
                // time, which InfoPath or DataPath may have set earlier.
                if ( string.IsNullOrEmpty( supPath ) )
                    supPath = Constants.SupportFolder;
                // A relative path has an empty root, which Directory.Exists rejects, so a relative
                // path also falls back to the default folder, as does a path on a missing drive.
                if ( !Directory.Exists( Path.GetPathRoot( supPath ) ) )
                    supPath = Constants.DefaultSupportFolder;
                return Path.GetFullPath( supPath );
            }
            set { this["supportPath"] = value; }
        }

        [ConfigurationProperty("commonDatabasePath", IsRequired = false, DefaultValue = "")]
        public string CommonDatabasePath
        {
            get
            {
                var comPath = ((string) this["commonDatabasePath"]);
                // An empty path, or one whose root does not exist, falls back to DataPath; that
                // read also updates Constants.SupportFolder.
                if ( string.IsNullOrEmpty( comPath ) || !Directory.Exists( Path.GetPathRoot( comPath ) ) )
                    comPath = DataPath;
                return Path.GetFullPath( comPath );
            }
            set { this["commonDatabasePath"] = value; }
        }
    }
}
