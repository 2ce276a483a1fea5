/*
 * Maps the four optional Guid attributes of an object reference onto typed properties. Each
 * property reads from and writes to the element's property bag under its attribute name.
 */
using System;
using System.Configuration;

namespace At.Soldera.Sms2.Shared.Utils.Configuration
{
    /// <summary>
    /// Reference to an object:
    /// &lt;smsObjectId company="…" division="…" metaObject="…" objectId="…" /&gt;.
    /// Every attribute is optional and reads as Guid.Empty when absent.
    /// </summary>
    public class SmsObjectIdElement : ConfigurationElement
    {
        /// <summary>
        /// The default is written as text because an attribute argument cannot be a Guid; the
        /// configuration system converts the text with the property's type converter, so an absent
        /// attribute still reads as a Guid.
        /// </summary>
        [ConfigurationProperty("company", IsRequired = false, DefaultValue = "00000000-0000-0000-0000-000000000000")]
        public Guid Company
        {
            get { return (Guid)this["company"]; }
            set { this["company"] = value; }
        }

        [ConfigurationProperty("division", IsRequired = false, DefaultValue = "00000000-0000-0000-0000-000000000000")]
        public Guid Division
        {
            get { return (Guid)this["division"]; }
            set { this["division"] = value; }
        }

        [ConfigurationProperty("metaObject", IsRequired = false, DefaultValue = "00000000-0000-0000-0000-000000000000")]
        public Guid MetaObject
        {
            get { return (Guid)this["metaObject"]; }
            set { this["metaObject"] = value; }
        }

        [ConfigurationProperty("objectId", IsRequired = false, DefaultValue = "00000000-0000-0000-0000-000000000000")]
        public Guid ObjectId
        {
            get { return (Guid)this["objectId"]; }
            set { this["objectId"] = value; }
        }
    }
}
