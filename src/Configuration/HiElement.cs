using System.ComponentModel;
using System.Configuration;

namespace At.Soldera.Sms2.Shared.Utils.Configuration
{
  // <shared_utils>
  //  <!-- smsObjectId: in in welches DirectoryObject ueber WebApi Itf Personen eingepflegt werden -->
  //  <smsObjectId company="98495c64-226b-4464-98af-1179dda4b27b" division="00000000-0000-0000-0000-000000000000" metaObject="ca948e26-ee80-aa9d-14c6-33e065f9e92a" objectId="4cdf5a3f-54fb-4756-b181-f9ab0def574e" />
  //  <dvsHiId company="98495c64-226b-4464-98af-1179dda4b27b" division="00000000-0000-0000-0000-000000000000" metaObject="ca948e26-ee80-aa9d-14c6-33e065f9e92a" objectId="00000000-0000-0000-0000-000000000000" />
  //  <locale code="de-DE" />
  //  <http>
  //   <endpoint 
  //    binding="webHttpBinding" bindingConfiguration=""
  //    contract="SOLDERA.SMSService.WebAPIContract.ISMS2WebApiService" name="WebApi"    />
  //  </http>  
  //  </shared_utils>


  public class HiElement : ConfigurationElement
  {

    // Konfig ObjectId Element
    [ConfigurationProperty("smsObjectId", IsRequired = true)]
    public SmsObjectIdElement SmsObjectId
    {
      // Required, so a missing smsObjectId stops the element from loading. Subclasses such as
      // WebApiElement inherit this requirement.
      get
      {
        return (SmsObjectIdElement)base["smsObjectId"];
      }
      set
      {
        base["smsObjectId"] = value;
      }
    }

    // Konfig DVS ObjectId Element
    [ConfigurationProperty("dvsHiId", IsRequired = false, DefaultValue=null)]
    public SmsObjectIdElement DvsHiId
    {
      // Optional. When absent, reading gives an element whose attributes hold their defaults
      // rather than failing, so callers must not expect null to mean "not configured".
      get
      {
        return (SmsObjectIdElement)base["dvsHiId"];
      }
      set
      {
        base["dvsHiId"] = value;
      }
    }

    // Konfig Locale Element
    [ConfigurationProperty("locale", IsRequired = false, DefaultValue = null)]
    public LocaleElement Locale
    {
      // Optional in the same way as dvsHiId. A missing locale element yields one with default
      // attribute values.
      get
      {
        return (LocaleElement)base["locale"];
      }
      set
      {
        base["locale"] = value;
      }
    }

  }
}
