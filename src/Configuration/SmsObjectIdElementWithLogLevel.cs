using System.Configuration;

namespace At.Soldera.Sms2.Shared.Utils.Configuration
{
    /// <summary>
    /// An object reference together with the log level to use under it.
    /// </summary>
    public class SmsObjectIdElementWithLogLevel : SmsObjectIdElement
    {
        [ConfigurationProperty("logLevel", IsRequired = false)]
        public string LogLevel
        {
            get { return (string)this["logLevel"]; }
            set { this["logLevel"] = value; }
        }
    }
}
