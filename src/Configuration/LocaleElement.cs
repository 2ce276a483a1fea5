/*
 * Maps an optional code attribute, such as de-DE, onto a string property backed by the element's
 * property bag.
 */
using System.Configuration;

namespace At.Soldera.Sms2.Shared.Utils.Configuration
{
    // <locale code="de-DE" />
    public class LocaleElement : ConfigurationElement
    {
        [ConfigurationProperty("code", IsRequired = false)]
        public string Code
        {
            get { return (string)this["code"]; }
            set { this["code"] = value; }
        }
    }
}
