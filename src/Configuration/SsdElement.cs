using System.Configuration;

namespace At.Soldera.Sms2.Shared.Utils.Configuration
{
	// this configuration element represents all settings that a single ssd instance has to be configured with
	public class SsdElement : ConfigurationElement
	{
		// object reference to the ssd instance
        [ConfigurationProperty("smsObjectId", IsRequired = false)]
		public SmsObjectIdElement SmsObjectId
		{
			// Optional here, unlike the required smsObjectId of DemonElement and CentralElement.
			get { return (SmsObjectIdElement)this["smsObjectId"]; }
			set { this["smsObjectId"] = value; }
        }

		// all settings that do not fit to a single category are stored according to this property.
		[ConfigurationProperty("generic", IsRequired = false)]
		public SsdGenericElement Generic
		{
			// Optional bundle for ssd settings that fit no other category.
			get { return (SsdGenericElement) this["generic"]; }
			set { this["generic"] = value; }
		}

		// optional property that determines under wich WA object id and log level to muted (slow down the ssd) each time the screen with the ssd is activated
		// ATTENTION: the increased log data leads to slow downs if the list of log targets is to long.
		[ConfigurationProperty("enableMutingLog", IsRequired = false)]
		public SmsObjectIdElementWithLogLevel EnableMutingLog
		{
            get { return (SmsObjectIdElementWithLogLevel)this["enableMutingLog"]; }
			set { this["enableMutingLog"] = value; }
		}
	}
}
