using System.Windows;
using PdfSharp.Fonts;

namespace BPA
{
    public partial class App : Application
    {
        /// <summary>
        /// The PDF fonts are resolved before Window1's constructor asks for its first XFont.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            GlobalFontSettings.FallbackFontResolver = new PdfFontResolver();
        }
    }
}
