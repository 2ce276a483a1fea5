/*
 * Reads typed values out of an XML property tree. Dotted property paths become XPath queries, and
 * the matched text, or the child elements whose names are in Sms2XmlSerializer.BuiltInTypes, are
 * converted to the requested type. GetPropertyValues and GetPropertyValueOrDefault share the same
 * path handling, and both funnel conversion through ConvertType. GetAllPropertyValues and
 * GetAllPropertyValuesAsKeyValue walk the whole tree the other way round. Each leaf element
 * becomes a dotted path (root name dropped) mapped to its value, with sibling text or built-in
 * sibling values joined by PropertyParsing.PropertiesArraySeparator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Xml.XPath;
using At.Soldera.Sms2.Shared.Base;
using At.Soldera.Sms2.Shared.Utils.Extensions;

namespace At.Soldera.Sms2.Shared.Utils
{
    public class SmsObjectPropertyReaderImpl : ISmsObjectPropertyReader
    {
        /// <summary>
        /// When false, both typed getters reject DateTime as the target type and point callers to
        /// DateTimeWithTimeZoneInfo.
        /// </summary>
        private readonly bool allowDateTime;
        private static SmsObjectPropertyReaderImpl impl;

        /// <summary>
        /// Returns a shared instance built on the first call with the default allowDateTime of
        /// false; later calls return that same object.
        /// </summary>
        public static SmsObjectPropertyReaderImpl GetInstance()
        {
            if (impl == null)
            {
                impl = new SmsObjectPropertyReaderImpl();
            }
            return impl;
        }

        public SmsObjectPropertyReaderImpl(bool allowDateTime = false)
        {
            this.allowDateTime = allowDateTime;
        }



        /// <summary>
        /// This is an iterator, so nothing runs until enumeration starts, including the DateTime
        /// check and the path rewrite. Each matched element yields either all its direct text
        /// nodes, one deserialized object, or one value per built-in child element.
        /// </summary>
        public IEnumerable<T> GetPropertyValues<T>(XDocument xmlTree, string path)
        {
            var type = typeof(T).TryGetUnderlyingType();
            if(!allowDateTime && type == typeof(DateTime))
                throw new ArgumentException("DateTime is not a valid type for objectProperties ! Use DateTimeWithTimeZoneInfo instead.");

            // Dotted paths become XPath steps: "Node1.Value" turns into
            // "//descendant::Node1/Value", which matches a Value child of any Node1 at any depth.
            path = path.Replace(".", "/");

            //Hole alle XML Knoten die dem VAPath entsprechen
            if (xmlTree.Document != null && xmlTree.Document.FirstNode != null)
            {
                var xElements = xmlTree.Document.XPathSelectElements("//descendant::" + path);

                foreach (var xElement in xElements)
                {
                    var xElementsInside = xElement.Nodes().OfType<XElement>().Distinct();
                    var xTextsInside = xElement.Nodes().OfType<XText>().Distinct();

                    // Direct text wins. When the element holds text, its child elements are not
                    // looked at at all.
                    if (xTextsInside.Any())
                    {
                        //mache IEnumerable mit Type T
                        foreach (var xText in xTextsInside)
                        {
                            yield return ConvertType<T>(type, xText.Value);
                        }
                        continue;
                    }

                    // An element with neither text nor child elements yields nothing.
                    if (!xElementsInside.Any())
                        continue;

                    // For serializable types, the whole matched element is first offered to
                    // XmlSerializer. On success, exactly one object is yielded and the built-in
                    // child scan is skipped.
                    if (type.IsSerializable)
                    {
                        using (var xReader = xElement.CreateReader())
                        {
                            T resultObject;
                            if (TryDeserialize(type, xReader, out resultObject))
                            {
                                yield return resultObject;
                                continue;
                            }
                        }

                    }
                    // This is the fallback when deserialization was not tried or failed. Only
                    // children named in BuiltInTypes are converted; other children are ignored.
                    foreach (var node in xElementsInside)
                    {
                        if (Sms2XmlSerializer.BuiltInTypes.Contains(node.Name.ToString()))
                        {
                            yield return ConvertType<T>(type, node.Value);
                        }
                    }

                }

            }
        }

        /// <summary>
        /// Any exception from construction or deserialization is swallowed, giving false and
        /// default(T), so the caller falls back to the element scan.
        /// </summary>
        private static bool TryDeserialize<T>(Type targetType, XmlReader value, out T resultObject)
        {
            try
            {
                // The empty string is passed as the default namespace. A new serializer is built
                // on every call.
                var xmlSerializer = new XmlSerializer(targetType, string.Empty);
                resultObject = (T)xmlSerializer.Deserialize(value);

                return true;
            }
            catch (Exception)
            {
                resultObject = default(T);
                return false;
            }
        }

        /// <summary>
        /// Returns only the first value found. It comes from the first matching element that has
        /// direct text or a built-in child. Conversion errors from ConvertType are not caught and
        /// reach the caller.
        /// </summary>
        public T GetPropertyValueOrDefault<T>(XDocument xmlTree, string path, T defaultValue)
        {
            // A null tree returns the default before the DateTime check, so even a DateTime
            // request does not throw here.
            if (xmlTree == null)
                return defaultValue;

            var type = typeof(T).TryGetUnderlyingType();

            if (!allowDateTime && type == typeof(DateTime))
                throw new ArgumentException("DateTime is not a valid type for objectProperties ! Use DateTimeWithTimeZoneInfo instead.");

            path = path.Replace(".", "/");

            //Hole alle XML Knoten die dem VAPath entsprechen
            if (xmlTree.Document != null && xmlTree.Document.FirstNode != null)
            {
                var xElements = xmlTree.Document.XPathSelectElements("//descendant::" + path);

                foreach (var xElement in xElements)
                {
                    var xElementsInside = xElement.Nodes().OfType<XElement>().Distinct();
                    var xTextsInside = xElement.Nodes().OfType<XText>().Distinct();

                    //mache IEnumerable mit Type T
                    foreach (var xText in xTextsInside)
                    {
                        // The return inside the loop means only the first text node of the element
                        // is used.
                        return ConvertType<T>(type, xText.Value);
                    }
                    foreach (var node in xElementsInside)
                    {
                        if (Sms2XmlSerializer.BuiltInTypes.Contains(node.Name.ToString()))
                        {
                            return ConvertType<T>(type, node.Value);

                        }
                    }
                }

            }

        return defaultValue;
        }

        /// <summary>
        /// Conversion is chosen by type. Enums are parsed by name, DateTimeWithTimeZoneInfo goes
        /// through its transfer-string form, and everything else goes through Convert.ChangeType.
        /// </summary>
        private static T ConvertType<T>(Type convertType, string value)
        {
            // Enum.Parse is case-sensitive here and throws for a name or number text it cannot
            // map.
            if(convertType.IsEnum)
            {
                return (T)Enum.Parse(convertType, value);
            }
            if (convertType == typeof(DateTimeWithTimeZoneInfo))
            {
                return (T)(Object)(DateTimeWithTimeZoneInfo.FromTransferString(value));
            }

            {
                // The invariant culture makes "1.5" parse as one and a half whatever the thread
                // culture is.
                return (T)Convert.ChangeType(value, convertType, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Returns null for a null tree but an empty dictionary for a tree without nodes. When two
        /// leaves produce the same path, the first one encountered keeps its value.
        /// </summary>
        public Dictionary<string, string> GetAllPropertyValues(XDocument xmlTree)
        {
            var resultDictionary = new Dictionary<string, string>();

            if (xmlTree == null)
                return null;

            if (xmlTree.Document != null && xmlTree.Document.FirstNode != null)
            {
                var xElements = xmlTree.Document.XPathSelectElements("//*");

                foreach (var xElement in xElements)
                {
                    // Only leaf elements are turned into entries; elements with child elements
                    // only contribute their names to deeper paths.
                    if (!xElement.HasElements && xElement.NodeType == XmlNodeType.Element)
                    {
                        var name = xElement.Name.ToString();

                        var arrayvalue = String.Empty;
                        var propertyType = string.Empty;
                        IEnumerable<XElement> ancestors;



                        var xTextsBefore = xElement.NodesBeforeSelf().Where(x => x.NodeType == XmlNodeType.Text);
                        var xTextsAfter = xElement.NodesAfterSelf().Where(x => x.NodeType == XmlNodeType.Text);

                        var textMerge = xTextsBefore.Concat(xTextsAfter);
                        // Texts before the element come first, then those after. Each is trimmed,
                        // and whitespace-only texts are dropped.
                        var orderedXTexts = textMerge.Select(txt => ((XText)txt).Value.Trim()).Where(txt => !String.IsNullOrEmpty(txt)).ToList();

                        //Wenn Text vor oder Text nach dem Element ist
                        if (orderedXTexts.Any())
                        {
                            // For texts "a" and "b" this builds "a", separator, "b", separator;
                            // the next line cuts the trailing separator.
                            arrayvalue = orderedXTexts.Aggregate(arrayvalue, (current, text) => current + (text + PropertyParsing.PropertiesArraySeparator));
                            //Letztes Trennzeichen entfernen
                            arrayvalue = arrayvalue.Remove(arrayvalue.Length - PropertyParsing.PropertiesArraySeparator.Length, PropertyParsing.PropertiesArraySeparator.Length);
                            ancestors = xElement.Ancestors();


                        }
                        else if(Sms2XmlSerializer.BuiltInTypes.Contains(name))
                        {
                            //hier   Root.Node1.XmlNodeDecimal1  => hole nextnode?
                            arrayvalue += xElement.Value + PropertyParsing.PropertiesArraySeparator;

                            // Following siblings are appended, with a separator only between
                            // values, so after the loop the string ends without one. The path then
                            // uses Ancestors, so it names the parent, not the element.
                            var nextNode = xElement.NextNode;
                            while (nextNode != null)
                            {
                                arrayvalue += ((XElement)nextNode).Value;
                                nextNode = nextNode.NextNode;
                                if (nextNode != null)
                                {
                                    arrayvalue += PropertyParsing.PropertiesArraySeparator;
                                }
                            }
                            ancestors = xElement.Ancestors();
                        }
                        else
                        {
                            // A plain leaf keeps its own value, and its own name becomes the last
                            // path segment.
                            arrayvalue = xElement.Value;
                            ancestors = xElement.AncestorsAndSelf();
                        }
                         
                        // The ancestor sequence runs from the element upward, and each name is
                        // prepended. For Root/Node1/Leaf this gives "Root.Node1.Leaf.".
                        var path = ancestors.Aggregate(propertyType, (current, ancestor) => ancestor.Name + "." + current);

                        // This drops the root name. "Root.Node1.Leaf." becomes "Node1.Leaf.", and
                        // the trailing dot is removed below. A lone root leaf gives "Root.",
                        // shrinks to an empty string, and is skipped.
                        path = path.Remove(0, path.IndexOf(".") + 1);
                        if (path.Length > 0)
                        {
                            path = path.Remove(path.Length - 1, 1);
                            if (!resultDictionary.ContainsKey(path))
                            {
                                resultDictionary.Add(path, arrayvalue);
                            }
                        }
                    }
                }
            }
            return resultDictionary;
        }

        /// <summary>
        /// Same walk as GetAllPropertyValues, but every leaf is kept as a separate pair in document
        /// order, even when paths repeat. Sibling texts are joined untrimmed, including
        /// whitespace-only ones.
        /// </summary>
        public List<KeyValuePair<string, string>> GetAllPropertyValuesAsKeyValue(XDocument xmlTree)
        {
            var resultList = new List<KeyValuePair<string, string>>();

            if (xmlTree == null)
                return null;

            if (xmlTree.Document != null && xmlTree.Document.FirstNode != null)
            {
                var xElements = xmlTree.Document.XPathSelectElements("//*");

                foreach (var xElement in xElements)
                {
                    if (!xElement.HasElements && xElement.NodeType == XmlNodeType.Element)
                    {
                        var name = xElement.Name.ToString();

                        var arrayvalue = String.Empty;
                        var propertyType = string.Empty;
                        IEnumerable<XElement> ancestors;



                        var xTextsBefore = xElement.NodesBeforeSelf().Where(x => x.NodeType == XmlNodeType.Text);
                        var xTextsAfter = xElement.NodesAfterSelf().Where(x => x.NodeType == XmlNodeType.Text);
                        
                        //Wenn Text vor oder Text nach dem Element ist
                        if (xTextsBefore.Any() || xTextsAfter.Any())
                        {
                            // The texts before the element are put in front of the texts after it,
                            // so values keep their document order around the element.
                            var allNodes = xTextsAfter.ToList();
                            allNodes.InsertRange(0,xTextsBefore);   //Sortierung NEU==> [XmlNodes]

                            arrayvalue = allNodes.Aggregate(arrayvalue, (current, text) => current + (((XText)text).Value + PropertyParsing.PropertiesArraySeparator));
                            //Letztes Trennzeichen entfernen
                            arrayvalue = arrayvalue.Remove(arrayvalue.Length - PropertyParsing.PropertiesArraySeparator.Length, PropertyParsing.PropertiesArraySeparator.Length);
                            ancestors = xElement.Ancestors();
                        }
                        else if (Sms2XmlSerializer.BuiltInTypes.Contains(name))
                        {
                            //hier   Root.Node1.XmlNodeDecimal1  => hole nextnode?
                            arrayvalue += xElement.Value + PropertyParsing.PropertiesArraySeparator;

                            var nextNode = xElement.NextNode;
                            while (nextNode != null)
                            {
                                arrayvalue += ((XElement)nextNode).Value;
                                nextNode = nextNode.NextNode;
                                if (nextNode != null)
                                {
                                    arrayvalue += PropertyParsing.PropertiesArraySeparator;
                                }
                            }
                            ancestors = xElement.Ancestors();
                        }
                        else
                        {
                            arrayvalue = xElement.Value;
                            ancestors = xElement.AncestorsAndSelf();
                        }

                        var path = ancestors.Aggregate(propertyType, (current, ancestor) => ancestor.Name + "." + current);

                        path = path.Remove(0, path.IndexOf(".") + 1);
                        if (path.Length > 0)
                        {
                            path = path.Remove(path.Length - 1, 1);

                            // Duplicate paths are all added, unlike the dictionary variant which
                            // keeps only the first.
                            resultList.Add(new KeyValuePair<string, string>(path, arrayvalue));
                        }
                    }
                }
            }
            return resultList;
        }



    }
}
