// Stand-in for WPFLocalizeExtension's LocExtension: a markup extension ({wpflang:Loc Key}) and
// helper that read a text from an assembly's embedded .resources for
// LocalizeDictionary.Instance.Culture. No live culture switching, no designer support.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Windows;
using System.Windows.Markup;
using WPFLocalizeExtension.Engine;

namespace WPFLocalizeExtension.Extensions
{
    /// <summary>
    /// A key is "Assembly:Dictionary:Key", "Dictionary:Key" or a bare "Key"; a missing assembly
    /// defaults to the entry assembly and a missing dictionary to "Strings". The text comes from
    /// the embedded resources "Assembly.Dictionary" (with the usual fallback to the neutral
    /// resources). When nothing is found the key itself is used.
    /// </summary>
    public class LocExtension : MarkupExtension
    {
        private static readonly Dictionary<string, ResourceManager> managers = new Dictionary<string, ResourceManager>();

        private readonly string key;

        public LocExtension(string key)
        {
            this.key = key;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            ResolveLocalizedValue(out string value);
            return value;
        }

        /// <summary>Gives the text for the key, or the key itself; returns whether a text was found.</summary>
        public bool ResolveLocalizedValue(out string value)
        {
            string text = Lookup(key, LocalizeDictionary.Instance.Culture) as string;
            value = text ?? key;
            return text != null;
        }

        /// <summary>
        /// Gives the resource for the key in culture (null: LocalizeDictionary.Instance.Culture).
        /// When nothing is found: the key if T can hold a string, otherwise default(T).
        /// The target is not used.
        /// </summary>
        public static T GetLocalizedValue<T>(string key, CultureInfo culture, DependencyObject target)
        {
            object value = Lookup(key, culture ?? LocalizeDictionary.Instance.Culture);
            if (value is T found)
                return found;
            if (typeof(T).IsAssignableFrom(typeof(string)))
                return (T)(object)key;
            return default(T);
        }

        /// <summary>The resource object for the full key, or null when it can't be found.</summary>
        private static object Lookup(string fullKey, CultureInfo culture)
        {
            if (string.IsNullOrEmpty(fullKey))
                return null;

            string[] parts = fullKey.Split(':');
            string assemblyName = parts.Length == 3 ? parts[0] : Assembly.GetEntryAssembly()?.GetName().Name;
            string dictionary = parts.Length >= 2 ? parts[parts.Length - 2] : "Strings";
            string resourceKey = parts[parts.Length - 1];
            if (parts.Length > 3 || assemblyName == null)
                return null;

            try
            {
                ResourceManager manager = GetManager(assemblyName, dictionary);
                return manager?.GetObject(resourceKey, culture);
            }
            catch (MissingManifestResourceException)
            {
                return null; // the assembly has no such embedded resources
            }
        }

        private static ResourceManager GetManager(string assemblyName, string dictionary)
        {
            string baseName = assemblyName + "." + dictionary;
            lock (managers)
            {
                if (!managers.TryGetValue(baseName, out ResourceManager manager))
                {
                    Assembly assembly = FindAssembly(assemblyName);
                    manager = assembly == null ? null : new ResourceManager(baseName, assembly);
                    managers[baseName] = manager;
                }
                return manager;
            }
        }

        private static Assembly FindAssembly(string name)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.GetName().Name == name)
                    return assembly;
            }

            try
            {
                return Assembly.Load(new AssemblyName(name));
            }
            catch (Exception)
            {
                return null; // not loadable, or not a valid assembly name
            }
        }
    }
}
