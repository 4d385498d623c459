/*
 * Reads and writes objects as JSON files with Newtonsoft.Json. Both methods log failures through
 * ErrorLogger and return false instead of throwing.
 */
using System;
using System.IO;
using Newtonsoft.Json;

namespace Common.SuiteTools
{
    public static class JsonTools
    {
        /// <summary>
        /// Fills target from a JSON file; false when there is no file or it cannot be read.
        /// </summary>
        public static bool Load(object target, string path)
        {
            if (!File.Exists(path))
                return false;
            try
            {
                // PopulateObject sets only the properties present in the file onto the existing
                // target, so properties the file lacks keep their current values.
                JsonConvert.PopulateObject(File.ReadAllText(path), target);
                return true;
            }
            catch (Exception e)
            {
                ErrorLogger.Log("JsonTools", e);
                return false;
            }
        }

        public static bool Save(object source, string path)
        {
            try
            {
                // Creates any missing parent folders before the write.
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, JsonConvert.SerializeObject(source, Formatting.Indented));
                return true;
            }
            catch (Exception e)
            {
                ErrorLogger.Log("JsonTools", e);
                return false;
            }
        }
    }
}
