/*
 * Gives the configuration system a factory for string entries and keys each entry by its own text,
 * so that the base collection can index entries and spot repeats.
 */
using System.Configuration;

namespace At.Soldera.Sms2.Shared.Utils.Configuration
{
    /// <summary>
    /// A list of strings, one &lt;add value="…" /&gt; each, keyed by the value.
    /// </summary>
    [ConfigurationCollection(typeof(StringElement))]
    public class StringElementCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new StringElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // Because the key is the text itself, two entries with the same value share one key.
            return ((StringElement)element).Value;
        }
    }

    public class StringElement : ConfigurationElement
    {
        /// <summary>
        /// As both required and the key, an add element without a value attribute is refused when
        /// the collection is loaded.
        /// </summary>
        [ConfigurationProperty("value", IsRequired = true, IsKey = true)]
        public string Value
        {
            get { return (string)this["value"]; }
            set { this["value"] = value; }
        }
    }
}
