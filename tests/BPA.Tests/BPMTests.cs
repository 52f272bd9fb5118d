/*
 * Tests how a BPM reading turns its stored codes into display values: mode and afib into
 * Mode_Features, pad and afib into the irregular flags, cuff_ok into Mode_CuffOK, and the date
 * text into dateTime and formatted strings. Each test builds its reading through the Reading
 * helper, overriding only the fields under test, and several then flip Region_USA to check that
 * derived values follow the region. The date and time strings depend on the static
 * Global.DateFormat and Global.TimeFormat, so tests that change them put them back to 0. Equality
 * covers the fields that identify a measurement, which is what lets List.Contains find a
 * duplicate.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using BPA;
using Xunit;

// Global's formats are static and shared, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BPA.Tests
{
    public class BPMTests
    {
        /// <summary>
        /// Builds a reading whose other constructor arguments are fixed, so two readings from this
        /// helper differ only in the fields a test passes by name.
        /// </summary>
        private static BPM Reading(string date = "2024.03.05 14:05", int pad = 1, int afib = 1, int mode = 0, int cuff = 0, string model = "4G", string note = "")
        {
            return new BPM(1, -1, "2403051405", "123456789ab", date, 120, 80, 70, pad, afib, mode, cuff, model, note, "", "", "", "", "", "");
        }

        [Fact]
        public void ModeMapsToFeaturesAndRegionRemapsIt()
        {
            // Expected features outside the USA, indexed by the mode value 0 to 3.
            Mode_Features[] others = { Mode_Features.SinglewithAFIBOFF, Mode_Features.SinglewithAFIBON, Mode_Features.MAMwithAFIBOFF, Mode_Features.MAMwithAFIBON };
            // In the USA both afib variants collapse to the AFIBNon forms, so only single versus
            // MAM still matters.
            Mode_Features[] usa = { Mode_Features.SinglewithAFIBNon, Mode_Features.SinglewithAFIBNon, Mode_Features.MAMWithAFIBNon, Mode_Features.MAMWithAFIBNon };
            for (int mode = 0; mode < 4; mode++)
            {
                BPM b = Reading(mode: mode);
                Assert.Equal(others[mode], b.Mode_Features);
                // The region is switched on an existing reading, and Mode_Features is expected to
                // follow it both ways rather than keep its first result.
                b.Region_USA = true;
                Assert.Equal(usa[mode], b.Mode_Features);
                b.Region_USA = false;
                Assert.Equal(others[mode], b.Mode_Features);
            }

            // A mode outside 0-3 keeps the previous mapping.
            BPM kept = Reading(mode: 2);
            kept.mode = 9;
            // Mode 2 gave MAMwithAFIBOFF at construction, and setting the unknown 9 leaves that
            // value.
            Assert.Equal(Mode_Features.MAMwithAFIBOFF, kept.Mode_Features);
        }

        [Fact]
        public void A3GSingleReadingWithAfibReportsAfibOnOutsideTheUsa()
        {
            // With afib code 2, a 3G single-mode reading reports SinglewithAFIBON although mode 0
            // alone gives SinglewithAFIBOFF; a 4G reading with the same codes does not.
            Assert.Equal(Mode_Features.SinglewithAFIBON, Reading(afib: 2, model: "3G").Mode_Features);
            Assert.Equal(Mode_Features.SinglewithAFIBOFF, Reading(afib: 2, model: "4G").Mode_Features);

            BPM usa = Reading(afib: 2, model: "3G");
            usa.Region_USA = true;
            // The USA mapping wins over the 3G afib rule.
            Assert.Equal(Mode_Features.SinglewithAFIBNon, usa.Mode_Features);
        }

        [Fact]
        public void IrregularFlagsDependOnRegion()
        {
            // On a 3G reading, afib 2 sets the AFIB flag alone.
            BPM afib3g = Reading(afib: 2, model: "3G");
            Assert.True(afib3g.Bool_afib);
            Assert.False(afib3g.Bool_pad);
            Assert.False(afib3g.Bool_ihb);

            // A 4G reading with afib 2 forces PAD outside the USA.
            BPM afib4g = Reading(afib: 2, model: "4G");
            Assert.True(afib4g.Bool_afib);
            Assert.True(afib4g.Bool_pad);

            // In the USA the stored pad flag shows as IHB, and AFIB and PAD are hidden.
            BPM pad = Reading(pad: 2, model: "3G");
            Assert.True(pad.Bool_pad);
            Assert.False(pad.Bool_ihb);
            pad.Region_USA = true;
            Assert.True(pad.Bool_ihb);
            Assert.False(pad.Bool_pad);
            // IHB comes from the pad code, not from afib: a 3G afib-only reading leaves it false.
            Assert.False(Reading(afib: 2, model: "3G").Bool_ihb);
            BPM usaAfib = Reading(afib: 2);
            usaAfib.Region_USA = true;
            Assert.False(usaAfib.Bool_afib);

            // The helper's defaults of pad 1 and afib 1 count as no flag; 2 is the value that sets
            // one.
            Assert.False(Reading().Bool_afib);
            Assert.False(Reading().Bool_pad);
        }

        [Fact]
        public void CuffCodeMapsToCuffState()
        {
            // Cuff codes 0, 1 and 2 map to Not_Available, Fail and OK.
            Assert.Equal(Mode_CuffOK.Not_Available, Reading(cuff: 0).Mode_CuffOK);
            Assert.Equal(Mode_CuffOK.Fail, Reading(cuff: 1).Mode_CuffOK);
            Assert.Equal(Mode_CuffOK.OK, Reading(cuff: 2).Mode_CuffOK);
            // As with mode, an unknown code (7 here) leaves the last mapped state in place.
            BPM kept = Reading(cuff: 2);
            kept.cuff_ok = 7;
            Assert.Equal(Mode_CuffOK.OK, kept.Mode_CuffOK);
        }

        [Fact]
        public void DateTextIsParsedExactly()
        {
            BPM b = Reading(date: "2024.03.05 14:05");
            Assert.Equal(new DateTime(2024, 3, 5, 14, 5, 0), b.dateTime);

            // An empty date text leaves dateTime at the last parsed value instead of failing.
            b.date = "";
            Assert.Equal(new DateTime(2024, 3, 5, 14, 5, 0), b.dateTime);

            // Parsing is exact to the dot-separated year-month-day layout with hours and minutes,
            // so slashes or a day-first order make the date setter throw FormatException.
            Assert.Throws<FormatException>(() => b.date = "2024/03/05 14:05");
            Assert.Throws<FormatException>(() => b.date = "05.03.2024 14:05");
        }

        [Fact]
        public void DateAndTimeTextsFollowTheFormats()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            try
            {
                // Invariant culture fixes the AM/PM designators and digits, so the expected
                // strings do not depend on the machine's culture.
                CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
                BPM b = Reading(date: "2024.03.05 14:05");
                // A reading at the start of the Unix epoch counts as undated and shows dashes in
                // every format.
                BPM undated = Reading(date: "1970.01.01 00:00");

                // Format 0 gives year/month/day and a 12-hour time with the designator first, so
                // 14:05 becomes PM 02:05.
                Global.DateFormat = 0;
                Global.TimeFormat = 0;
                Assert.Equal("2024/03/05", b.dateString);
                Assert.Equal("PM 02:05", b.timeString);
                Assert.Equal("----/--/--", undated.dateString);
                Assert.Equal("--:--", undated.timeString);

                // Format 1 gives day.month.year and a 24-hour time; the undated dash pattern
                // follows the same order.
                Global.DateFormat = 1;
                Global.TimeFormat = 1;
                Assert.Equal("05.03.2024", b.dateString);
                Assert.Equal("14:05", b.timeString);
                Assert.Equal("--.--.----", undated.dateString);
                Assert.Equal("--:--", undated.timeString);

                // Any other format gives the stored text.
                Global.DateFormat = 5;
                Global.TimeFormat = 5;
                b.dateString = "custom date";
                b.timeString = "custom time";
                Assert.Equal("custom date", b.dateString);
                Assert.Equal("custom time", b.timeString);
            }
            finally
            {
                // Resets the shared statics and the culture even when an assertion fails, so later
                // tests start from format 0.
                Global.DateFormat = 0;
                Global.TimeFormat = 0;
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void EqualsIgnoresNoteFlagsAndModel()
        {
            // a and b differ in note, pad, afib, mode, cuff and model, yet they compare equal.
            BPM a = Reading(note: "after coffee", pad: 2, afib: 2, mode: 3, cuff: 2, model: "4G");
            BPM b = Reading(note: "", pad: 1, afib: 1, mode: 0, cuff: 0, model: "3G");
            Assert.True(a.Equals(b));

            // The download and the import skip a reading the list already holds.
            List<BPM> list = new List<BPM> { a };
            // Assert.Contains goes through the same Equals, so b is found although it is a
            // different object.
            Assert.Contains(b, list);

            // A one-minute difference in time, a different sys value or a different accountID each
            // make readings unequal, so these fields are part of a reading's identity.
            BPM otherTime = Reading(date: "2024.03.05 14:06");
            Assert.False(a.Equals(otherTime));
            BPM otherValue = Reading();
            otherValue.sys = 121;
            Assert.False(a.Equals(otherValue));
            BPM otherAccount = Reading();
            otherAccount.accountID = 2;
            Assert.False(a.Equals(otherAccount));
        }

        [Fact]
        public void ListTextsAreEmptyWithoutFlagsAndAnnounceChanges()
        {
            // With no flags set, or with afib hidden by the USA region, the list texts are empty
            // rather than a placeholder.
            BPM b = Reading(cuff: 0);
            Assert.Equal("", b.irregularString);
            Assert.Equal("", b.cuff_okString);
            BPM usa = Reading(afib: 2);
            usa.Region_USA = true;
            Assert.Equal("", usa.irregularString);

            List<string> changed = new List<string>();
            // Changing afib, pad, Region_USA or cuff_ok must also announce the derived text, so
            // that a bound view refreshes it when only the underlying code changes.
            b.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            b.afib = 2;
            Assert.Contains("irregularString", changed);
            changed.Clear();
            b.pad = 2;
            Assert.Contains("irregularString", changed);
            changed.Clear();
            b.Region_USA = true;
            Assert.Contains("irregularString", changed);
            changed.Clear();
            b.cuff_ok = 2;
            Assert.Contains("cuff_okString", changed);
        }
    }
}
