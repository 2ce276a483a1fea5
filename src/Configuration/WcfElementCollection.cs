/*
 * Lets the configuration system build WcfElement entries for a collection section, and keys each
 * entry by its name attribute.
 */
using System.Configuration;

namespace At.Soldera.Sms2.Shared.Utils.Configuration
{
    public class WcfElementCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new WcfElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((WcfElement)element).Name;
        }
    }
}
