using System.Globalization;
using System.IO;
using UnityEngine;

namespace RALNEVAN.OneClickWeaponCreator
{
    /// <summary>
    /// The player's settings, kept in their own file beside the savegame. Creating one makes it the
    /// Singleton and reads the file; a missing file or line keeps the default.
    /// </summary>
    public class ConfigSaver
    {
        public class ConfigParameters
        {
            public float actualXSensitibity = 2f;
            public float actualYSensitibity = 2f;
        }

        public static ConfigSaver Singleton = null;
        public ConfigParameters parameters = new ConfigParameters();

        public ConfigSaver()
        {
            Singleton = this;
            string[] lines = File.Exists(GetConfigFilePath()) ? File.ReadAllLines(GetConfigFilePath()) : new string[0];
            parameters.actualXSensitibity = ReadParameter(lines, 0, parameters.actualXSensitibity);
            parameters.actualYSensitibity = ReadParameter(lines, 1, parameters.actualYSensitibity);
        }

        public static void LoadIfNotExists()
        {
            if (Singleton == null)
                Singleton = new ConfigSaver();
        }

        public void SaveConfig()
        {
            // Invariant culture on both the write and the read keeps the decimal point a dot, so a
            // value saved under one locale still parses under another.
            File.WriteAllLines(GetConfigFilePath(), new string[] {
                parameters.actualXSensitibity.ToString(CultureInfo.InvariantCulture),
                parameters.actualYSensitibity.ToString(CultureInfo.InvariantCulture) });
        }

        /// <summary>
        /// A missing line or one that does not parse gives def. For example, a file holding only
        /// "1.5" yields an X sensitivity of 1.5 and a Y sensitivity of 2.
        /// </summary>
        static float ReadParameter(string[] lines, int index, float def)
        {
            float value;
            if (index < lines.Length && float.TryParse(lines[index], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                return value;
            return def;
        }

        static string GetConfigFilePath()
        {
            return Path.Combine(Application.persistentDataPath, "____Config.dat");
        }
    }
}
