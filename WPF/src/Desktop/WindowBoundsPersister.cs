/*
 * Remembers where a window was and how large it was, under a key, in the current user's settings
 * key of the registry (HKCU\SOFTWARE\Qualeria\Settings\WindowBounds). PersistMe puts the window
 * back where it was last closed and saves its bounds again when it closes.
 */
using System;
using System.Globalization;
using System.Windows;
using Microsoft.Win32;

namespace Qualeria.Utilities.Desktop
{
    public static class WindowBoundsPersister
    {
        private const string KeyPath = "SOFTWARE\\Qualeria\\Settings\\WindowBounds";

        public static void PersistMe(Window window, string key)
        {
            Restore(window, key);
            window.Closing += (s, e) => Save(window, key);
        }

        /// <summary>
        /// The value is "left;top;width;height;state" in invariant culture, e.g. "10;20;800;600;Normal".
        /// </summary>
        private static void Restore(Window window, string key)
        {
            using (RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(KeyPath, false))
            {
                string[] parts = (registryKey?.GetValue(key) as string)?.Split(';');
                if (parts == null || parts.Length != 5)
                {
                    return;
                }

                window.WindowStartupLocation = WindowStartupLocation.Manual;
                window.Left = double.Parse(parts[0], CultureInfo.InvariantCulture);
                window.Top = double.Parse(parts[1], CultureInfo.InvariantCulture);
                window.Width = double.Parse(parts[2], CultureInfo.InvariantCulture);
                window.Height = double.Parse(parts[3], CultureInfo.InvariantCulture);
                if (Enum.TryParse(parts[4], out WindowState state) && state == WindowState.Maximized)
                {
                    window.WindowState = WindowState.Maximized;
                }
            }
        }

        private static void Save(Window window, string key)
        {
            // RestoreBounds holds the normal bounds also while the window is maximized or minimized.
            Rect bounds = window.RestoreBounds;
            if (bounds.IsEmpty)
            {
                return;
            }

            string value = string.Format(CultureInfo.InvariantCulture, "{0};{1};{2};{3};{4}", bounds.Left, bounds.Top, bounds.Width, bounds.Height, window.WindowState);
            using (RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(KeyPath))
            {
                registryKey.SetValue(key, value);
            }
        }
    }
}
