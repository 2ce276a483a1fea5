using System.Configuration;

namespace At.Soldera.Sms2.Shared.Utils.Configuration
{
    // settings of the sql server a data access service operates on; no caller reads one yet.
    public class SqlElement : ConfigurationElement
    {
    }
}
