/*
 * Looks up localized values through WPFLocalizeExtension by building the full key string that each
 * lookup needs.
 */
using System;
using System.Reflection;
using WPFLocalizeExtension.Extensions;

namespace BPA
{
    public static class LocalizeHelper
    {
        public static T GetLocalizedValue<T>(string key)
        {
            // Spaces are removed from the key, so "Blood Pressure" becomes "BPA+:
            // Localize:BloodPressure".
            string keyFull = "BPA+: Localize:" + key.Replace(" ", "");

            return LocExtension.GetLocalizedValue<T>(keyFull, null, null);
        }

        public static string GetLocalizedString(string key, string resourceFileName = "Strings", bool addSpaceAfter = false)
        {
            string result = string.Empty;

            string assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
            // The key takes the form assembly:dictionary:key. For an assembly named A, key "Title"
            // gives "A:Strings:Title".
            LocExtension locExtension = new LocExtension(assemblyName + ":" + resourceFileName + ":" + key);

            locExtension.ResolveLocalizedValue(out result);

            if (addSpaceAfter)
                result += " ";

            return result;
        }
    }
}
