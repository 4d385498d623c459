// Stand-in for the Seldavex.MvvmTools toolkit: only the members Common.Data calls.
using System;
using System.IO;
using System.Linq;
using System.Windows;

namespace Seldavex.MvvmTools.Helpers.Implementations
{
    public static class FileHelper
    {
        /// <summary>
        /// Characters no file name may hold on any platform.
        /// </summary>
        private static readonly char[] s_invalidFileNameChars = Path.GetInvalidFileNameChars().Union("<>:\"/\\|?*").ToArray();

        /// <summary>
        /// Creates the folder and its parents; on failure shows the error when asked and returns false.
        /// </summary>
        public static bool CreateDirectory(string path, bool showError = true)
        {
            try
            {
                Directory.CreateDirectory(path);
                return true;
            }
            catch (Exception e)
            {
                if (showError)
                    ShowError(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Apart from CreateDirectory, so that only a shown error needs WPF loaded.
        /// </summary>
        private static void ShowError(string message)
        {
            MessageBox.Show(message);
        }

        /// <summary>
        /// Replaces each character a file name cannot hold with '_', and spaces too when asked.
        /// </summary>
        public static string GetSafeFileName(string name, bool replaceSpaces = true)
        {
            return new string(name.Select(c => s_invalidFileNameChars.Contains(c) || (replaceSpaces && c == ' ') ? '_' : c).ToArray());
        }
    }
}
