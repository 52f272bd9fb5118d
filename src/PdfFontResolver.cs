using System;
using System.IO;
using PdfSharp.Fonts;

namespace BPA
{
    /// <summary>
    /// The font resolver of the PDF report. The Core build of PDFsharp 6 resolves no font by
    /// itself, so every XFont the program asks for ("Arial ", "Arial MT ", "Arial Unicode MS", in
    /// regular and bold) is served here from a font file in the system fonts folder: Arial
    /// Unicode MS (or Malgun Gothic, for Korean) when that family is asked for and installed,
    /// otherwise Arial, otherwise Segoe UI or Tahoma. The face name handed to PDFsharp is the
    /// file's full path. Italic is simulated; a missing bold face is replaced by the regular one.
    /// ResolveTypeface returns null only when none of these files exists.
    /// </summary>
    class PdfFontResolver : IFontResolver
    {
        private readonly string fontFolder = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);

        public PdfFontResolver()
        {
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
        {
            string path = null;

            if (familyName != null && familyName.Trim().Equals("Arial Unicode MS", StringComparison.OrdinalIgnoreCase))
            {
                path = bold ? FindFontFile("ARIALUNI.TTF", "malgunbd.ttf", "malgun.ttf") : FindFontFile("ARIALUNI.TTF", "malgun.ttf");
            }
            if (path == null && bold)
            {
                path = FindFontFile("arialbd.ttf", "segoeuib.ttf", "tahomabd.ttf");
            }
            if (path == null)
            {
                path = FindFontFile("arial.ttf", "segoeui.ttf", "tahoma.ttf");
            }
            if (path == null)
            {
                return null;
            }
            return new FontResolverInfo(path, false, italic);
        }

        public byte[] GetFont(string faceName)
        {
            return File.ReadAllBytes(faceName);
        }

        /// <summary>
        /// The full path of the first of the given files that exists in the fonts folder, or null.
        /// </summary>
        private string FindFontFile(params string[] fileNames)
        {
            foreach (string fileName in fileNames)
            {
                string path = Path.Combine(fontFolder, fileName);
                if (File.Exists(path))
                {
                    return path;
                }
            }
            return null;
        }
    }
}
