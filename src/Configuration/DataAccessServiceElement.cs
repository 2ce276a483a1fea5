using System.Configuration;

namespace At.Soldera.Sms2.Shared.Utils.Configuration
{
	// this configuration element represents a data access service. It provides a bundle of settings
	// that are all tightly related to a data access service.
	public class DataAccessServiceElement : ConfigurationElement
    {
        // all settings that are related to the the wcf based data access layer service.
        [ConfigurationProperty("wcf", IsRequired = true)]
		public WcfElement Wcf
        {
            // Required, so a data access service entry without a wcf child fails when the
            // configuration is loaded.
            get { return (WcfElement)this["wcf"]; }
            set { this["wcf"] = value; }
        }
        
        // all settings that are related to the sql server on which the data access service operates on.
		[ConfigurationProperty("sql", IsRequired = false)]
		public SqlElement Sql
		{
			get { return (SqlElement)this["sql"]; }
			set { this["sql"] = value; }
		}

        // reference to a sms object instance that is hosting the data access service.
        [ConfigurationProperty("smsObjectId", IsRequired = false)]
		public SmsObjectIdElement SmsObjectId
		{
			get { return (SmsObjectIdElement)this["smsObjectId"]; }
			set { this["smsObjectId"] = value; }
		}

        // reference to a redis server that is hosting the service cache.
        [ConfigurationProperty("redis", IsRequired = false, DefaultValue = null)]
        public RedisElement Redis
        {
            // Never returns null: a missing redis element yields a fresh RedisElement with its
            // defaults. That instance is not stored back, so changes made to it are not kept.
            get
            {
                var element = (RedisElement)this["redis"];
                if (element == null)
                {
                    element = new RedisElement();
                }
                return element;
            }
            set { base["redis"] = value; }
        }
    }
}
