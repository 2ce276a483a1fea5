using System.Configuration;

namespace At.Soldera.Sms2.Shared.Utils.Configuration
{
	// this configuration element represents all settings that are related to the wcf based data access layer service.
	public class DvsReplicateElement : ConfigurationElement
	{
        // all settings that are related to the the wcf based data access layer service.
		[ConfigurationProperty("wcf", IsRequired = true)]
		public WcfElement DataAccessService
		{
			// Its ServerIp is the key of this target in DvsReplicateElementCollection.
			get { return (WcfElement)this["wcf"]; }
			set { this["wcf"] = value; }
		}

		/// <summary>
		/// Required; several connection strings can be listed for one replication target.
		/// </summary>
		[ConfigurationProperty("targetConnectionString", IsRequired = true)]
		public StringElementCollection ConnectionString
		{
			get { return (StringElementCollection) this["targetConnectionString"]; }
			set { this["targetConnectionString"] = value; }
		}
	}
}
