using System;
using System.ComponentModel;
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

  public class PersonsElement : ConfigurationElement
  {
    // Konfig Demo to keep Data consitent after first change
    [ConfigurationProperty("demo", IsRequired = false, DefaultValue=false)]
    public bool Demo {
      // Any exception while reading the attribute is swallowed and reported as false, the same as
      // the declared default. A caller cannot tell a read failure from demo being switched off.
      get
      {
        bool ret = false;
        // Exception beim Root Element (weil Default bereits einmal geschrieben ist)?
        try
        {
          ret = (bool)base["demo"];
        }
        catch
        {
          // wird runtergecampt auf defaultwert
        }
        return ret;
      }
      set { base["demo"] = value; } 
    }

  }
}
