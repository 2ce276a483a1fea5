using System.Configuration;

namespace At.Soldera.Sms2.Shared.Utils.Configuration
{
	// configuration element that represents a collection of replication targets.
	// the replication targets are DvsReplicateElements stored in a ConfigurationElementCollection.
	public class DvsReplicateElementCollection : ConfigurationElementCollection
	{
		protected override ConfigurationElement CreateNewElement()
		{
			return new DvsReplicateElement();
		}

		protected override object GetElementKey(ConfigurationElement element)
		{
			// Targets are keyed by server ip, so two targets with the same ServerIp count as the
			// same key.
			return ((DvsReplicateElement)element).DataAccessService.ServerIp;
		}
	}
}
