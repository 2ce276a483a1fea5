using System.Configuration;

namespace At.Soldera.Sms2.Shared.Utils.Configuration
{
    // ssd settings that fit no other category; no caller reads one yet.
    public class SsdGenericElement : ConfigurationElement
    {
    }
}
