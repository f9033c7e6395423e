/*
 * Holds one process-wide interface language and culture-forcing flag in static fields, and raises
 * LanguageChanged whenever a property setter really changes either of them.
 * LoadLanguageFromRegistry fills both fields from the current user's settings key. Each value
 * falls back separately to the machine install key, then the language falls back to the installed
 * UI culture and the flag to true. Loading assigns the fields directly, so it raises no event.
 * Instances only pass their Source URI to LocalizationResourceFactory, and the attached
 * LocalizationParameters property hands changed elements to LocalizationManager.
 */
using System;
using System.Globalization;
using System.Windows;
using Microsoft.Win32;

namespace Localization
{
    public class LocalizationResource
    {        
        private Uri _source;
        /// <summary>
        /// These defaults apply until LoadLanguageFromRegistry runs or a setter is called.
        /// </summary>
        private static string _language = "no";
        private static bool _forceCulture = true;
        /// <summary>
        /// The callback runs whenever the attached value changes on any element.
        /// </summary>
        public static readonly DependencyProperty LocalizationParametersProperty =
            DependencyProperty.RegisterAttached("LocalizationParameters", typeof(object), typeof(LocalizationResource),
                new PropertyMetadata(default(object), PropertyChangedCallback));

        public static string Language
        {
            get => _language;
            set
            {                
                // Assigning the current value raises no event.
                if (_language != value)
                {
                    _language = value;                    
                    OnLanguageChanged();
                }
            }
        }

        public static bool ForcedCulture
        {
            get => _forceCulture;
            set
            {                
                // Toggling the flag also raises LanguageChanged, with the unchanged language as
                // sender.
                if (_forceCulture != value)
                {
                    _forceCulture = value;
                    OnLanguageChanged();
                }
            }
        }

        public Uri Source
        {
            get => _source;
            set
            {
                _source = value;
                // Each assignment registers the URI with the factory straight away.
                LocalizationResourceFactory.Add(_source);
            }
        }

        public static void SaveLanguageToRegistry(string language, bool forceCulture)
        {
            using (RegistryKey hk = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32))
            {
                using (RegistryKey key = hk.OpenSubKey("SOFTWARE\\Qualeria\\Settings", true))
                {
                    // The key is opened, never created, so nothing is saved when it does not
                    // exist.
                    if (key != null)
                    {
                        key.SetValue("Language", language);
                        // The flag is stored as the strings "true" or "false", the exact text
                        // loading compares against.
                        key.SetValue("ForceCulture", forceCulture ? "true" : "false");
                    }
                }

            }
        }

        public static void LoadLanguageFromRegistry()
        {
            string language = string.Empty;
            bool? forceCulture = null;
            using (RegistryKey hkCU = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32))
            {
                using (RegistryKey keyCU = hkCU.OpenSubKey("SOFTWARE\\Qualeria\\Settings", false))
                {
                    object langVar = keyCU?.GetValue("Language");
                    if (langVar != null)
                        language = langVar.ToString();

                    object forceCultureVar = keyCU?.GetValue("ForceCulture");
                    if (forceCultureVar != null)
                        forceCulture = forceCultureVar.ToString().Equals("true");
                }
            }

            // The machine key is consulted only when the user key gave no language or an empty
            // one.
            if (string.IsNullOrEmpty(language))
            {
                using (RegistryKey hkLM = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                {
                    using (RegistryKey keyLM = hkLM.OpenSubKey("SOFTWARE\\Qualeria Byggsafe\\Install", false))
                    {
                        object langVar = keyLM?.GetValue("Language");
                        if (langVar != null)
                            language = langVar.ToString();
                    }
                }
            }

            if (!forceCulture.HasValue)
            {
                using (RegistryKey hkLM = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                {
                    using (RegistryKey keyLM = hkLM.OpenSubKey("SOFTWARE\\Qualeria Byggsafe\\Install", false))
                    {
                        object forceCultureVar = keyLM?.GetValue("ForceCulture");
                        if (forceCultureVar != null)
                            forceCulture = forceCultureVar.ToString().Equals("true");
                    }
                }
            }

            // For example, if neither key has a language and the installed UI culture is nb-NO,
            // the language becomes "no". If the only flag found is the user's "false", it stays
            // false.
            _language = string.IsNullOrEmpty(language) ? GetDefaultFromInstalledUICulture() : language;
            _forceCulture = forceCulture ?? true;

            // This tests the value read from the keys, not _language, so the default is written
            // back only when no key supplied a language. The flag is saved with it, wherever it
            // came from.
            if (string.IsNullOrEmpty(language))
                SaveLanguageToRegistry(_language, _forceCulture);
        }

        /// <summary>
        /// Select default language based on InstalledUICulture, "no" for Norwegian cultures, otherwise "en"
        /// </summary>
        private static string GetDefaultFromInstalledUICulture()
        {
            // InstalledUICulture is the operating system's install culture, not the current
            // thread's UI culture.
            string name = CultureInfo.InstalledUICulture.Name;
            if (name == "nb-NO" || name == "nn-NO" || name == "no" || name == "nb" ||
                name == "nn" || name == "nb-SJ")
                return "no";
            return "en";
        }

        public static object GetLocalizationParameters(DependencyObject obj)
        {
            return obj.GetValue(LocalizationParametersProperty);
        }

        public static void SetLocalizationParameters(DependencyObject obj, object value)
        {
            obj.SetValue(LocalizationParametersProperty, value);
        }

        private static void PropertyChangedCallback(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // Elements that are not FrameworkElements are ignored.
            if (dependencyObject is FrameworkElement frameworkElement)
                LocalizationManager.TryExecuteAction(frameworkElement);
        }
        internal static event EventHandler LanguageChanged;

        private static void OnLanguageChanged()
        {
            // Handlers receive the language string as sender and an empty EventArgs.
            LanguageChanged?.Invoke(Language, new EventArgs());
        }
    }
}
