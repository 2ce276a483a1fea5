using System.Configuration;

namespace At.Soldera.Sms2.Shared.Utils.Configuration
{
    /// <summary>
    /// A list of uris, one &lt;add uri="…" /&gt; each, keyed by the uri.
    /// </summary>
    [ConfigurationCollection(typeof(UriElement))]
    public class UriElementCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new UriElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((UriElement)element).Uri;
        }
    }
}
