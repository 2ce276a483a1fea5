using System;

namespace At.Soldera.Sms2.Shared.Utils.Extensions
{
    public static class TypeExtensions
    {
        /// <summary>
        /// The T of a Nullable&lt;T&gt;, else the type itself.
        /// </summary>
        public static Type TryGetUnderlyingType(this Type type)
        {
            return Nullable.GetUnderlyingType(type) ?? type;
        }
    }
}
