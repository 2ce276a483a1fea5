/*
 * Reads the optimizedStateRequest configuration section, whose single integer attribute "value"
 * defaults to 2 when it is absent.
 */
using System;
using System.Configuration;

namespace At.Soldera.Sms2.Shared.Utils.Configuration
{
  public class SsdOptimizedStateRequestSection : ConfigurationSection
  {
    #region Constants

    private const string SectionName = "optimizedStateRequest";

    #endregion Constants

    [ConfigurationProperty("value", IsRequired = false, IsKey = true, DefaultValue = 2)]
    public int Value
    {
      get
      {
        return (int)base["value"];
      }
      set
      {
        base["value"] = value;
      }
    }
    /// <summary>
    /// Returns the section or throws, and never returns null. The logger must be non-null, because
    /// it is invoked on success as well.
    /// </summary>
    public static SsdOptimizedStateRequestSection LoadConfiguration(Action<string> logger)
    {
      SsdOptimizedStateRequestSection configuration = null;
      try
      {
        // The as cast yields null both for a missing section and for one registered under another
        // section type.
        configuration = ConfigurationManager.GetSection(SectionName) as SsdOptimizedStateRequestSection;
      }
      catch (Exception ex)
      {
        // Read errors are only logged here. The null check below then turns them into
        // ConfigurationErrorsException.
        logger.Invoke($"Error while reading Configuration.\n{ex}");
      }

      if (configuration == null)
      {
        throw new ConfigurationErrorsException($"No Section with name \"{SectionName}\" found.");
      }

      logger.Invoke($"Using Configuration {configuration.SectionInformation.Name}");

      return configuration;
    }
  }
}
