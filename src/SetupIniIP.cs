/*
 * Reads and writes key=value entries of an ini file by scanning its lines, with no caching: each
 * read parses the whole file again and each write rewrites it whole. Section names and keys are
 * trimmed and matched case-insensitively, and lines before any header belong to no section.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace BPA
{
    /// <summary>
    /// Reads and writes "key=value" entries under "[section]" headers of an ini file.
    /// </summary>
    public class SetupIniIP
    {
        /// <summary>
        /// Gives "" when the file, the section or the key is missing.
        /// </summary>
        public string IniReadValue(string section, string key, string filePath)
        {
            if (!File.Exists(filePath))
            {
                return "";
            }
            string currentSection = null;
            foreach (string rawLine in File.ReadAllLines(filePath))
            {
                string line = rawLine.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    currentSection = line.Substring(1, line.Length - 2).Trim();
                }
                else if (string.Equals(currentSection, section, StringComparison.OrdinalIgnoreCase))
                {
                    int equals = line.IndexOf('=');
                    // Lines without '=', or starting with it, are skipped, since equals must be
                    // above 0.
                    if (equals > 0 && string.Equals(line.Substring(0, equals).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    {
                        // Only the first '=' splits, so "a=b=c" gives "b=c".
                        return line.Substring(equals + 1).Trim();
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Creates the file, the section or the key as needed, or replaces the key's value.
        /// </summary>
        public void IniWriteValue(string section, string key, string value, string filePath)
        {
            List<string> lines = File.Exists(filePath) ? new List<string>(File.ReadAllLines(filePath)) : new List<string>();
            string currentSection = null;
            int sectionEnd = -1;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    currentSection = line.Substring(1, line.Length - 2).Trim();
                    if (string.Equals(currentSection, section, StringComparison.OrdinalIgnoreCase))
                    {
                        // Points just below the header, so a key added to an empty section lands
                        // right after it; a later header of the same name moves this point to that
                        // section.
                        sectionEnd = i + 1;
                    }
                }
                else if (string.Equals(currentSection, section, StringComparison.OrdinalIgnoreCase))
                {
                    int equals = line.IndexOf('=');
                    if (equals > 0 && string.Equals(line.Substring(0, equals).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    {
                        // The whole line is rewritten, so its old spacing around '=' is lost.
                        lines[i] = key + "=" + value;
                        File.WriteAllLines(filePath, lines);
                        return;
                    }
                    // Blank lines do not move the insert point. For "[S]", "a=1", "" adding b
                    // inserts at index 2, before the blank line.
                    if (line.Length > 0)
                    {
                        sectionEnd = i + 1;
                    }
                }
            }
            // With no matching header, the section and then the key are appended at the end.
            if (sectionEnd < 0)
            {
                lines.Add("[" + section + "]");
                sectionEnd = lines.Count;
            }
            lines.Insert(sectionEnd, key + "=" + value);
            string directory = Path.GetDirectoryName(Path.GetFullPath(filePath));
            Directory.CreateDirectory(directory);
            File.WriteAllLines(filePath, lines);
        }
    }
}
