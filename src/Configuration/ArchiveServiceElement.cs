/*
 * Groups an archive service's configuration: a required wcf child element plus optional
 * smsObjectId and archive child elements. Each property reads and writes the same key in the
 * element's property bag.
 */
using System.Configuration;

namespace At.Soldera.Sms2.Shared.Utils.Configuration
{
    public class ArchiveServiceElement : ConfigurationElement
    {
        [ConfigurationProperty("wcf", IsRequired = true)]
        public WcfElement Wcf
        {
            get { return (WcfElement)this["wcf"]; }
            set { this["wcf"] = value; }
        }

        [ConfigurationProperty("smsObjectId", IsRequired = false)]
        public SmsObjectIdElement SmsObjectId
        {
            get { return (SmsObjectIdElement)this["smsObjectId"]; }
            set { this["smsObjectId"] = value; }
        }

        [ConfigurationProperty("archive", IsRequired = false)]
        public ArchiveElement Archive
        {
            get { return (ArchiveElement)this["archive"]; }
            set { this["archive"] = value; }
        }
    }
}
