/*
 * Declares reading of property values from an XML document, typed by path or all at once as string
 * pairs.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace At.Soldera.Sms2.Shared.Base
{
    public interface ISmsObjectPropertyReader
    {
        IEnumerable<T> GetPropertyValues<T>(XDocument xmlTree, string path);

        T GetPropertyValueOrDefault<T>(XDocument xmlTree, string path, T defaultValue);

        Dictionary<string, string> GetAllPropertyValues(XDocument xmlTree);

        /// <summary>
        /// Unlike the dictionary, this list can hold one key more than once.
        /// </summary>
        List<KeyValuePair<string, string>> GetAllPropertyValuesAsKeyValue(XDocument xmlTree);
    }
}
