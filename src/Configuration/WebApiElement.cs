using System.Configuration;

namespace At.Soldera.Sms2.Shared.Utils.Configuration
{
  // <smsHi>
  //  <!-- smsObjectId: in in welches DirectoryObject ueber WebApi Itf Personen eingepflegt werden -->
  //  <dvsHiId company="91dd19ba-a7ff-4478-89d6-4938a189bcf6" division="00000000-0000-0000-0000-000000000000" metaObject="ca948e31-ee80-aa9d-14c6-33e065f9e92a" objectId="00000000-0000-0000-0000-000000000000" />
  //  <locale code="de-DE" />
  //  <http>
  //   <endpoint 
  //    binding="webHttpBinding" bindingConfiguration=""
  //    contract="SOLDERA.SMSService.WebAPIContract.ISMS2WebApiService" name="WebApi"    />
  //  </http>  
  //  </smsHi>
  public class WebApiElement : HiElement
  {

    // Konfig Endpoint Element
    [ConfigurationProperty("http", IsRequired = true)]
    public WcfElement HttpBinding {
      // Adds a required http endpoint to the object ids and locale inherited from HiElement. A
      // configuration without http fails to load.
      get
      {
        return (WcfElement)base["http"];
      }
      set
      {
        base["http"] = value;
      }
    }


  }
}
