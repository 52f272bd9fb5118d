/*
 * Tests SetupIniIP's reading and writing of keys in sectioned ini files, using a random temp path
 * for each test. The first test writes into a directory that does not yet exist, so the write has
 * to create it, and it checks that rewriting a key replaces its line instead of adding another.
 * The second test checks that a missing file, section or key each read back as an empty string.
 */
using System.IO;
using BPA;
using Xunit;

namespace BPA.Tests
{
    public class SetupIniIPTests
    {
        [Fact]
        public void WrittenValuesReadBackAndUpdatesReplaceThem()
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "Setting.ini");
            SetupIniIP ini = new SetupIniIP();
            try
            {
                ini.IniWriteValue("Setting", "Region", "USA", file);
                ini.IniWriteValue("Setting", "SelectProfileMail", "a@example.org", file);
                ini.IniWriteValue("Test", "UpdateChecker", "true", file);
                Assert.Equal("USA", ini.IniReadValue("Setting", "Region", file));

                ini.IniWriteValue("Setting", "Region", "Others", file);
                Assert.Equal("Others", ini.IniReadValue("Setting", "Region", file));
                Assert.Equal("a@example.org", ini.IniReadValue("Setting", "SelectProfileMail", file));
                Assert.Equal("true", ini.IniReadValue("Test", "UpdateChecker", file));
                // After the rewrite one Region line remains, and the other keys in the same and in
                // other sections are still there.
                Assert.Single(File.ReadAllLines(file), line => line.StartsWith("Region="));
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(file), true);
            }
        }

        [Fact]
        public void MissingFileSectionOrKeyReadsEmpty()
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            SetupIniIP ini = new SetupIniIP();
            // Reading before any write finds no file and returns empty instead of throwing.
            Assert.Equal("", ini.IniReadValue("Setting", "Region", file));
            try
            {
                ini.IniWriteValue("Setting", "Region", "USA", file);
                Assert.Equal("", ini.IniReadValue("Other", "Region", file));
                Assert.Equal("", ini.IniReadValue("Setting", "Language", file));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
