using System.Configuration;

namespace At.Soldera.Sms2.Shared.Utils.Configuration
{
	// this configuration element represents the settings that is needed to run the dynamicly loaded sms object (demon) of the data access service
	public class DemonElement : ConfigurationElement
    {
        // reference to the ssd object id instance
		[ConfigurationProperty("smsObjectId", IsRequired = true)]
		public SmsObjectIdElement SmsObjectId
		{
			// Required; a demon entry without a smsObjectId child fails when the configuration is
			// loaded.
			get { return (SmsObjectIdElement)this["smsObjectId"]; }
            set { this["smsObjectId"] = value; }
        }
    }
}
