using System.Configuration;

namespace At.Soldera.Sms2.Shared.Utils.Configuration
{
  // <shared_utils>
  //  <accessmodule>
  //   <!-- persons: beim Speichern/Kopieren/Umstellen im DeviceAssignment von Person/Station/Loc/Gate/AccessPoint die verbundenen Berechtigungen ins Historisierungs-Personal kopieren?  -->
  //   <persons demo="true"> <!-- keine Operations! (Kopieren nur Performance-Bufferung)  -->
  //    <copyOnUpdateDa value="6"/>    <!-- Entity Operations binär: 0000=None 0001=Create 0010=Read 0100=Update 1000=Delete 1111=All -->
  //    <copyOnUpdateAc value="6"/>   
  //   </persons>
  //  </accessmodule>
  public class AccessModuleElement : ConfigurationElement
  {
    // Konfig Persons Element
    [ConfigurationProperty("persons", IsRequired = false)]
    public PersonsElement Persons { 
      // Optional. When the persons element is missing, System.Configuration supplies one with its
      // defaults, so Persons.Demo then reads as false.
      get { return (PersonsElement)base["persons"]; } 
      set { base["persons"] = value; }    
    }

  }
}
