/*
 * Holds session timeouts. Both getters fall back to a default (180 minutes, 20 seconds) when the
 * stored value cannot be read as an int or is zero or negative.
 */
using System.Configuration;

namespace At.Soldera.Sms2.Shared.Utils.Configuration
{
    public class SessionManagerElement : ConfigurationElement
    {
        [ConfigurationProperty("timeoutMinutes", IsRequired = false, DefaultValue = 180)]
        public int TimeoutMinutes
        {
            get
            {
                var result = -1;
                try
                {
                    // If the stored value is not an int, the cast throws; the catch then writes
                    // the default back so that the read below succeeds.
                    result = (int)this["timeoutMinutes"];
                }
                catch { this["timeoutMinutes"] = 180; }

                result = (int) this["timeoutMinutes"];
                // A configured 0 or -5 gives 180 here.
                return result > 0 ? result : 180;
            }
            set { this["timeoutMinutes"] = value; }
        }

        [ConfigurationProperty("loginTimeoutSeconds", IsRequired = false, DefaultValue = 20)]
        public int LoginTimeoutSeconds
        {
            get
            {
                var result = -1;
                try
                {
                    result = (int)this["loginTimeoutSeconds"];
                }
                catch { this["loginTimeoutSeconds"] = 20; }

                result = (int) this["loginTimeoutSeconds"];
                // A configured 0 or -5 gives 20 here.
                return result > 0 ? result : 20;
            }
            set { this["loginTimeoutSeconds"] = value; }
        }
    }
}
