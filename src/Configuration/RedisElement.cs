using System;
using System.ComponentModel;
using System.Configuration;

namespace At.Soldera.Sms2.Shared.Utils.Configuration
{
  // <shared_utils>
  //  <redis>
  //   <!-- server is host:port for TCP Interface, -->
  //   <server value="localhost:9000"  /> 
  //   <serverdata value="c:\calvatix\redis\Data\SMS"  />
  //   <!-- client is host:port for TCP Interface, -->
  //   <client value="localhost:9001"  />
  //   <clientdata value="c:\calvatix\redis\Data\SCI"  />
  //   <!-- listen: local host gestartet? -->
  //   <listen value="true"/> 
  //   <entitiesEnabled value="false"/>
  //   <personsEnabled value="false"/>
  // 
  //  </redis> 
  //  </shared_utils>
  // <more conditions>
  //   listen true & dataDir valid paths	client/server started	server stopped	Redundant?
  //   true & invalid paths	               Null Exception	-	
  //   false	                            Connect to ADSS (AM No1))	Connect to ADSS (AM No1))	redundant
  //     AccessManager not redundant to other	
  //   false if second installation	      Connect to ADSS (AM No2+))	Connect to ADSS (AM No2+))	probably not
  //     AccessManager probably not run on AppServer!	
  //   connection lost while server is up	?	                           -	
  // </more conditions>
  public class RedisElement : ConfigurationElement
  {
    // Konfig Port
    [ConfigurationProperty("server", IsRequired = false, DefaultValue="127.0.0.1:9000")]
    public string Server { 
      get { return (string)base["server"]; } 
      set { base["server"] = value; } 
    }

    // Konfig Data Pfad
    [ConfigurationProperty("serverdata", IsRequired = false, DefaultValue = @"C:\Calvatix\Redis\Data.Server")]
    public string ServerData
    {
      // Plain path string with no existence check. Whether the folder is valid only shows up when
      // the cache server starts.
      get { return (string)base["serverdata"]; }
      set { base["serverdata"] = value; }
    }

    // Konfig Port
    [ConfigurationProperty("client", IsRequired = false, DefaultValue = "127.0.0.1:9001")]
    public string Client
    {
      // Same host:port form as Server. The default client port, 9001, differs from the server
      // default, 9000, so both can run on one host.
      get { return (string)base["client"]; }
      set { base["client"] = value; }
    }

    // Konfig Data Pfad
    [ConfigurationProperty("clientdata", IsRequired = false, DefaultValue = @"C:\Calvatix\Redis\Data.Client")]
    public string ClientData
    {
      get { return (string)base["clientdata"]; }
      set { base["clientdata"] = value; }
    }

    // Konfig Server start
    [ConfigurationProperty("listen", IsRequired = false, DefaultValue = false)]
    public bool Listen
    {
      // Defaults to false, so the local server is not started unless the config asks for it.
      get { return (bool)base["listen"]; }
      set { base["listen"] = value; }
    }

    /// <summary>
    /// Off unless set. A missing attribute reads as false.
    /// </summary>
    [ConfigurationProperty("entitiesEnabled", IsRequired = false, DefaultValue = false)]
    public bool EntitiesEnabled
    {
      get { return (bool)base["entitiesEnabled"]; }
      set { base["entitiesEnabled"] = value; }
    }

    /// <summary>
    /// Off unless set. A missing attribute reads as false.
    /// </summary>
    [ConfigurationProperty("personsEnabled", IsRequired = false, DefaultValue = false)]
    public bool PersonsEnabled
    {
      get { return (bool)base["personsEnabled"]; }
      set { base["personsEnabled"] = value; }
    }
  }
}
