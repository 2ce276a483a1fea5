using System;
using System.IO;

namespace At.Soldera.Sms2.Shared.Utils
{
    public static class Constants
    {
        /// <summary>
        /// The folder "Support" in the application's base directory.
        /// </summary>
        public static readonly string DefaultSupportFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Support");

        /// <summary>
        /// The support folder in use; InfoDataFolder and DataFolder lie in it.
        /// </summary>
        public static string SupportFolder { get; set; } = DefaultSupportFolder;

        public static string InfoDataFolder => Path.Combine(SupportFolder, "Info");

        public static string DataFolder => Path.Combine(SupportFolder, "Data");
    }
}
