/*
 * Describes the archive's database settings in configuration. A connection string and options are
 * required, user and password are optional, and the queue limit defaults to 2,000,000 entries.
 */
using System.Configuration;

namespace At.Soldera.Sms2.Shared.Utils.Configuration
{
    public class ArchiveElement : ConfigurationElement
    {
        [ConfigurationProperty("connectionstring", IsRequired=true)]
        public string ConnectionString
        {
            get { return (string)this["connectionstring"]; }
            set { this["connectionstring"] = value; }
        }

        [ConfigurationProperty("options", IsRequired = true)]
        public string Options
        {
            get { return (string)this["options"]; }
            set { this["options"] = value; }
        }

        [ConfigurationProperty("user", IsRequired = false)]
        public string User
        {
            get { return (string)this["user"]; }
            set { this["user"] = value; }
        }

        [ConfigurationProperty("password", IsRequired = false)]
        public string Password
        {
            get { return (string)this["password"]; }
            set { this["password"] = value; }
        }

        /// <summary>
        /// When the attribute is absent, the configuration system supplies the default of
        /// 2,000,000.
        /// </summary>
        [ConfigurationProperty("maxnoofentriesinqueue", IsRequired = false, DefaultValue = 2000000)]
        public int MaxNoofEntriesInQueue
        {
            get { return (int)this["maxnoofentriesinqueue"]; }
            set { this["maxnoofentriesinqueue"] = value; }
        }
    }
}
