using System.Configuration;

namespace At.Soldera.Sms2.Shared.Utils.Configuration
{
    public class ComElement : ConfigurationElement
    {
        [ConfigurationProperty("serverPort", IsRequired = false, DefaultValue = 12300)]
        public int ServerPort
        {
            get { return (int)this["serverPort"]; }
            set { this["serverPort"] = value; }
        }

        [ConfigurationProperty("name", IsRequired = false)]
        public string Name
        {
            get { return (string)this["name"]; }
            set { this["name"] = value; }
        }

        [StringValidator(InvalidCharacters = @"~!@#$%^&*()[]{}/;'""|\", MinLength = 3, MaxLength = 15)]
        [ConfigurationProperty("serverIp", IsRequired = false, DefaultValue = "127.0.0.1")]
        public string ServerIp
        {
            get { return (string)this["serverIp"]; }
            set { this["serverIp"] = value; }
        }
        
        /// <summary>
        /// ServiceName reads and writes the same "name" attribute as Name.
        /// </summary>
        [ConfigurationProperty("name", IsRequired = false, DefaultValue = "")]
        [StringValidator(InvalidCharacters = @"~!#$%^&*()[]{}/;'""|\")]
        public string ServiceName
        {
            get { return (string)this["name"]; }
            set { this["name"] = value; }
        }
        
        [ConfigurationProperty("siteId", IsRequired = false, DefaultValue = 0)]
        public int SiteId
        {
            get { return (int)this["siteId"]; }
            set { this["siteId"] = value; }
        }
        
        [ConfigurationProperty("ownUnit", IsRequired = false, DefaultValue = 0)]
        public int OwnUnit
        {
            get { return (int)this["ownUnit"]; }
            set { this["ownUnit"] = value; }
        }
    }
}
