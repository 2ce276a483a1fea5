using System.Configuration;

namespace At.Soldera.Sms2.Shared.Utils.Configuration
{
  // <shared_utils>
  //  <ad>
  //   <!-- smsObjectId: in in welches DirectoryObject sollen Person oder Entity des AD eingepflegt werden -->
  //   <smsObjectId company="98495c64-226b-4464-98af-1179dda4b27b" division="00000000-0000-0000-0000-000000000000" metaObject="ca948e26-ee80-aa9d-14c6-33e065f9e92a" objectId="500c9f69-181f-4b9a-98fc-53961b598fa3" />
  //   <!-- logLevel: Info (logging wie bisher), Debug (ausgefuehrte SQL), Trace (ausgefuehrte ADAM Themen)  -->
  //   <logLevel value="Info"/>
  //  </ad>
  //
  public class AdSyncElement : ConfigurationElement
  {
    // Konfig ObjectId Element
    [ConfigurationProperty("smsObjectId", IsRequired = true)]
    public SmsObjectIdElement SmsObjectId
    {
      // Required. Loading the ad element without a smsObjectId child fails with a configuration
      // error before this getter is ever reached.
      get
      {
        return (SmsObjectIdElement)base["smsObjectId"];
      }
      set
      {
        base["smsObjectId"] = value;
      }
    }
  }
}
