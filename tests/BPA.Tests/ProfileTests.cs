/*
 * Tests Profile's derived properties: birthday text to date and age, threshold and time-range
 * values to list indexes and back, height and weight texts per unit, defaults taken from the
 * Region entry in the settings file, and equality by email. Birthday text uses the dot-separated
 * year-month-day layout whatever calendar the culture uses, while birthdayString follows the
 * static Global.DateFormat, which the test resets to 0 afterwards. The settings-file test writes
 * through SetupIniIP to the path the profile reports and deletes that file at the end.
 */
using System;
using System.Globalization;
using System.IO;
using BPA;
using Xunit;

namespace BPA.Tests
{
    public class ProfileTests
    {
        [Fact]
        public void BirthdayGivesDateAndAge()
        {
            Profile p = new Profile();
            // Dates are built relative to today, so the age checks hold on whatever day the test
            // runs.
            DateTime today = DateTime.Today;

            // Forty years and one day back means this year's birthday has passed, so age is 40.
            DateTime passed = today.AddYears(-40).AddDays(-1);
            p.birthday = passed.ToString("yyyy.MM.dd");
            Assert.Equal(passed, p.birthdayDateTime);
            Assert.Equal(40, p.age);

            // One less while this year's birthday is still ahead.
            DateTime ahead = today.AddYears(-40).AddDays(1);
            p.birthday = ahead.ToString("yyyy.MM.dd");
            Assert.Equal(39, p.age);

            // An empty birthday falls back to a fixed default date, and the text then reads back
            // as that default rather than empty.
            p.birthday = "";
            Assert.Equal(new DateTime(1970, 6, 1), p.birthdayDateTime);
            Assert.Equal("1970.06.01", p.birthday);

            // Day-first text makes the birthday setter throw FormatException.
            Assert.Throws<FormatException>(() => p.birthday = "01.06.1970");

            // The stored text stays Gregorian whatever calendar the culture uses.
            CultureInfo culture = CultureInfo.CurrentCulture;
            try
            {
                // th-TH uses the Thai Buddhist calendar by default, whose year numbers differ from
                // Gregorian ones, so this checks that the setter writes Gregorian years.
                CultureInfo.CurrentCulture = new CultureInfo("th-TH");
                p.birthdayDateTime = new DateTime(1981, 5, 1);
                Assert.Equal("1981.05.01", p.birthday);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void BirthdayTextFollowsTheDateFormat()
        {
            Profile p = new Profile();
            p.birthday = "1980.12.24";
            try
            {
                // Format 1 reorders the text to day.month.year; an unknown format such as 7 falls
                // back to the stored year-first text.
                Global.DateFormat = 1;
                Assert.Equal("24.12.1980", p.birthdayString);
                Global.DateFormat = 7;
                Assert.Equal("1980.12.24", p.birthdayString);
            }
            finally
            {
                Global.DateFormat = 0;
            }
        }

        [Fact]
        public void ThresholdsMapToIndexAndBack()
        {
            Profile p = new Profile();
            // A new profile starts at index 4 for both thresholds.
            Assert.Equal(4, p.sys_threshold_index);
            Assert.Equal(4, p.dia_threshold_index);

            // Values map to list positions: sys 137 sits at index 4 and index 1 gives 120; dia 70
            // is index 1 and index 3 gives 80.
            p.sys_threshold = 137;
            Assert.Equal(4, p.sys_threshold_index);
            p.sys_threshold_index = 1;
            Assert.Equal(120, p.sys_threshold);

            p.dia_threshold = 70;
            Assert.Equal(1, p.dia_threshold_index);
            p.dia_threshold_index = 3;
            Assert.Equal(80, p.dia_threshold);
        }

        [Fact]
        public void TimeRangesMapToIndexAndBack()
        {
            Profile p = new Profile();
            // Both ranges start at index 0, which writes back the 05:00 - 10:59 morning and 17:00
            // - 22:59 evening texts.
            Assert.Equal(0, p.morning_range_index);
            Assert.Equal(0, p.evening_range_index);

            // The two half-day ranges are index 1 in their lists.
            p.morning_range = "00:00 - 11:59";
            p.evening_range = "12:00 - 23:59";
            Assert.Equal(1, p.morning_range_index);
            Assert.Equal(1, p.evening_range_index);

            // Unknown text keeps the index.
            p.morning_range = "06:00 - 09:00";
            Assert.Equal(1, p.morning_range_index);

            p.morning_range_index = 0;
            p.evening_range_index = 0;
            Assert.Equal("05:00 - 10:59", p.morning_range);
            Assert.Equal("17:00 - 22:59", p.evening_range);
        }

        [Fact]
        public void HeightAndWeightTextsFollowTheUnit()
        {
            Profile p = new Profile();
            p.height = 170;
            p.weight = 70;

            // Metric shows height in whole centimetres and weight with one decimal; the expected
            // texts go through ToString so they match the current culture's number format.
            p.unit_type = SETTING_UNIT.METRIC;
            Assert.Equal(170.ToString("f0"), p.heightString);
            Assert.Equal(70.0.ToString("f1"), p.weightString);

            // Imperial converts: 170 cm is 5 feet 6.9 inches, shown as feet/inches, and 70 kg is
            // 154.32 lb with two decimals; 152.4 cm is exactly 5 feet and prints as 5/0 with no
            // decimal.
            p.unit_type = SETTING_UNIT.IMPERICAIL;
            Assert.Equal("5/" + 6.9.ToString("f1"), p.heightString);
            Assert.Equal(154.32.ToString("f2"), p.weightString);
            p.height = 152.4;
            Assert.Equal("5/0", p.heightString);
        }

        [Fact]
        public void RegionInTheSettingsFileChoosesUnitsAndFormats()
        {
            // On Linux the Windows path is a plain file name in the working directory; on
            // Windows it is the user's real settings file, which a test must not touch.
            string settings = new Profile().SettingFilename;
            if (Path.IsPathRooted(settings))
            {
                return;
            }
            // With no Region entry in the file, a new profile uses unit_type 1.
            Assert.Equal(1, new Profile().unit_type);
            try
            {
                // Each new Profile picks up the Region written just before it: USA gives 0 for
                // units, date format and time format, and Others gives 1 for all three.
                new SetupIniIP().IniWriteValue("Setting", "Region", "USA", settings);
                Profile usa = new Profile();
                Assert.Equal(0, usa.unit_type);
                Assert.Equal(0, usa.date_format);
                Assert.Equal(0, usa.time_format);

                new SetupIniIP().IniWriteValue("Setting", "Region", "Others", settings);
                Profile others = new Profile();
                Assert.Equal(1, others.unit_type);
                Assert.Equal(1, others.date_format);
                Assert.Equal(1, others.time_format);
            }
            finally
            {
                // Removes the settings file the writes created, so the Region entry does not reach
                // later profiles.
                File.Delete(settings);
            }
        }

        [Fact]
        public void ProfilesAreEqualByEmail()
        {
            // The same email with different names is equal, while a different email with the same
            // name is not.
            Profile a = new Profile { email = "a@example.org", name = "A" };
            Profile b = new Profile { email = "a@example.org", name = "B" };
            Profile c = new Profile { email = "c@example.org", name = "A" };
            Assert.True(a.Equals(b));
            Assert.False(a.Equals(c));
        }
    }
}
