using System.Collections.Generic;

namespace At.Soldera.Sms2.Shared.Base
{
    public static class Sms2XmlSerializer
    {
        /// <summary>
        /// The element names that stand for a built-in type in a property document, as in
        /// &lt;A&gt;&lt;Int32&gt;1&lt;/Int32&gt;&lt;Int32&gt;2&lt;/Int32&gt;&lt;/A&gt;: the CLR names of C#'s built-in types.
        /// </summary>
        public static readonly ICollection<string> BuiltInTypes = new HashSet<string>
        {
            typeof(bool).Name, typeof(byte).Name, typeof(sbyte).Name, typeof(char).Name,
            typeof(decimal).Name, typeof(double).Name, typeof(float).Name,
            typeof(short).Name, typeof(ushort).Name, typeof(int).Name, typeof(uint).Name,
            typeof(long).Name, typeof(ulong).Name, typeof(string).Name
        };
    }
}
