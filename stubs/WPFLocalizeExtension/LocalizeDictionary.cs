// Stand-in for WPFLocalizeExtension's LocalizeDictionary: only holds the culture that
// LocExtension looks texts up in (BPA sets it from language.ini before building its window).
using System.Globalization;

namespace WPFLocalizeExtension.Engine
{
    public class LocalizeDictionary
    {
        public static LocalizeDictionary Instance { get; } = new LocalizeDictionary();

        private LocalizeDictionary()
        {
        }

        /// <summary>The culture texts are looked up in. Starts as the current UI culture.</summary>
        public CultureInfo Culture { get; set; } = CultureInfo.CurrentUICulture;
    }
}
