/*
 * Base for converters that turn a LINQ expression into an XML element and back; subclasses supply
 * both directions.
 */
using System.Linq.Expressions;
using System.Xml.Linq;

namespace At.Soldera.Sms2.Shared.Utils.ExpressionSerializer
{
    public abstract class CustomExpressionXmlConverter 
    {
        public abstract Expression Deserialize(XElement expressionXml);
        public abstract XElement Serialize(Expression expression);
    }
}
