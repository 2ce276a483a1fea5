using System.Configuration;

namespace At.Soldera.Sms2.Shared.Utils.Configuration
{
    // this configuration element represents all settings that are related to the "central" sms instance
	public class CentralElement : ConfigurationElement
	{
        // reference to a sms object instance
		[ConfigurationProperty("smsObjectId", IsRequired = true)]
		public SmsObjectIdElement SmsObjectId
		{
			get { return (SmsObjectIdElement)this["smsObjectId"]; }
			set { this["smsObjectId"] = value; }
		}

        // after this amount of time in millisecons a wa remote objekt handler will log a stack trace
		[ConfigurationProperty("echoTimeoutDumpThreshold", IsRequired = false, DefaultValue = 0)]
		public int EchoTimeoutDumpThreshold
		{
			// Stored as int milliseconds, so the largest threshold is int.MaxValue ms, about 24.8
			// days. Default 0 when absent.
			get { return (int) this["echoTimeoutDumpThreshold"]; }
			set { this["echoTimeoutDumpThreshold"] = value; }
		}
	}
}
