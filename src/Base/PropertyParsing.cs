namespace At.Soldera.Sms2.Shared.Base
{
    public static class PropertyParsing
    {
        /// <summary>
        /// Joins several values of one property path into one string.
        /// </summary>
        public const string PropertiesArraySeparator = ";";
    }
}
