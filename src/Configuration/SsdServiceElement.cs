using System.Configuration;

namespace At.Soldera.Sms2.Shared.Utils.Configuration
{
    // this configuration element represents all settings a ssd services must be configured with.
	public class SsdServiceElement : ConfigurationElement
    {
        // all settings that are related to the the wcf based ssd service.
		[ConfigurationProperty("wcf", IsRequired = true)]
		public WcfElement Wcf
		{
			// Required; an ssd service entry without a wcf child fails when the configuration is
			// loaded.
			get { return (WcfElement)this["wcf"]; }
			set { this["wcf"] = value; }
		}
	}
}
