using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Common.Interfaces.Configuration;
using Newtonsoft.Json;
using Seldavex.MvvmTools.Helpers.Implementations;

namespace Common.SuiteTools
{
    /// <summary>
    /// The suite's shared services: configuration, settings, strings and message boxes.
    /// </summary>
    public static class SuiteProps
    {
        private static readonly Dictionary<Type, object> s_services = new Dictionary<Type, object>
            {
                { typeof(IConfiguration), new Configuration() }
            };

        private static Dictionary<string, string> s_strings;
        private static DialogService s_dialog;

        public static IConfiguration Configuration => Resolve<IConfiguration>();

        public static DialogService Dialog => s_dialog ??= new DialogService();

        public static T Resolve<T>() where T : class
        {
            return s_services.TryGetValue(typeof(T), out var service) ? (T)service : null;
        }

        /// <summary>
        /// Reads the settings of type T from "Settings/T.json" under the data path; null when the
        /// file is missing or unreadable.
        /// </summary>
        public static T GetSetting<T>() where T : class, new()
        {
            var setting = new T();
            return JsonTools.Load(setting, Path.Combine(Configuration.DataPath, "Settings", typeof(T).Name + ".json")) ? setting : null;
        }

        /// <summary>
        /// The text for a key of the strings file, or the key itself when it has none.
        /// </summary>
        public static string ResourceString(string key)
        {
            if (s_strings == null)
            {
                using var reader = new StreamReader(typeof(SuiteProps).Assembly.GetManifestResourceStream("Common.SuiteTools.Strings.json"));
                s_strings = JsonConvert.DeserializeObject<Dictionary<string, string>>(reader.ReadToEnd());
            }
            return s_strings.TryGetValue(key, out var text) ? text : key;
        }

        public static void WarningMessageBox(string text, string caption = null)
        {
            MessageBox.Show(text, caption ?? string.Empty, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        public static bool QuestionMessageBox(string text, string caption, MessageBoxButton buttons)
        {
            var result = MessageBox.Show(text, caption ?? string.Empty, buttons, MessageBoxImage.Question);
            return result == MessageBoxResult.Yes || result == MessageBoxResult.OK;
        }
    }
}
