using System;
using System.Collections.Generic;
using System.Diagnostics;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace BPA
{
    /// <summary>
    /// The PDF report of btnPDF_Click. The caller fills in the profile, the summary texts and
    /// allData (the readings of the filtered view) and calls DrawPdf, which writes an A4 document
    /// to filenamepath and opens it. The first page starts with the summary: the profile, the
    /// period and time range, the total and the last measurement, the averages and the
    /// irregular-pulse counts. Then follows the table of all readings, worded as btnCSV_Click words
    /// its columns, over as many pages as it needs, with the column header repeated on every page
    /// and a note on a line of its own under its reading. Every page ends with "Page N / M".
    /// </summary>
    internal class CreatePDF
    {
        /// <summary>USA region: the irregular pulse is IHB (valueOfIHB) instead of AFIB and PAD.</summary>
        public bool Region_USA { get; set; }

        /// <summary>Every font is Arial Unicode MS (set for ko-KR).</summary>
        public bool IsUnicode { get; set; }

        public Profile SelectProfile { get; set; }

        /// <summary>First and last day of the period, already formatted.</summary>
        public string infoTimeStart { get; set; }
        public string infoTimeEnd { get; set; }

        /// <summary>The morning or evening range text, or null when all times of day are shown.</summary>
        public string infoTimeRange { get; set; }

        public string infoTotalMeas { get; set; }
        public string infoLastMeasurementsDate { get; set; }
        public string infoLastMeasurementsTime { get; set; }

        /// <summary>Averages, in mmHg and per minute.</summary>
        public string valueOfSYS { get; set; }
        public string valueOfDIA { get; set; }
        public string valueOfPulse { get; set; }

        /// <summary>Irregular-pulse counts: AFIB and PAD outside the USA, IHB in the USA.</summary>
        public string valueOfAFIB { get; set; }
        public string valueOfPAD { get; set; }
        public string valueOfIHB { get; set; }

        /// <summary>The readings of the table, in the order they are listed.</summary>
        public List<BPM> allData { get; set; }

        /// <summary>The file the report is written to.</summary>
        public string filenamepath { get; set; }

        // A4 portrait, in points.
        private const double Margin = 36;
        private const double FooterHeight = 30;
        private const double BoxGap = 10;
        private const double BoxPadding = 8;
        private const double CellPadding = 3;
        // A note may be up to 480 pt wide in infoFont (customTextBox_TextChanged); its line starts
        // NoteIndent from the left margin, which leaves it 511 pt.
        private const double NoteIndent = 12;

        // Date, time, SYS, DIA, pulse, irregular pulse, cuff fit, mode: 523 pt, the width between
        // the margins of an A4 page.
        private static readonly double[] ColumnWidths = { 60, 52, 50, 50, 50, 66, 100, 95 };

        private static readonly XPen BoxPen = new XPen(XColor.FromArgb(170, 170, 170), 0.75);
        private static readonly XPen RulePen = new XPen(XColor.FromArgb(200, 200, 200), 0.5);
        private static readonly XBrush HeaderBrush = new XSolidBrush(XColor.FromArgb(225, 225, 225));
        private static readonly XBrush ShadeBrush = new XSolidBrush(XColor.FromArgb(245, 245, 245));
        private static readonly XBrush NoteBrush = new XSolidBrush(XColor.FromArgb(70, 70, 70));

        private XFont pageEndFont;
        private XFont titleFont;
        private XFont infoFont;
        private XFont unitFont;
        private XFont blockTitleFont;
        private XFont afibPadFont;
        private XFont dateInfoFont;
        private XFont measurementLastInfoFont;
        private XFont valueOfAfibPadFont;
        private XFont measurementTotalInfoFont;
        private XFont valueOfSysDiaFont;
        private XFont valueOfPulseFont;

        private double pageWidth;
        private double pageHeight;
        private double contentWidth;
        private double rowLineHeight;

        public CreatePDF()
        {
        }

        /// <summary>
        /// Lays the table out over the pages first, so that the page count is known, then draws
        /// every page, saves the document to filenamepath and opens it as btnCSV_Click opens its
        /// CSV.
        /// </summary>
        public void DrawPdf()
        {
            List<BPM> readings = allData ?? new List<BPM>();

            LoadFonts();

            using (PdfDocument document = new PdfDocument())
            {
                document.Info.Title = L("Readings") + " " + Text(SelectProfile == null ? null : SelectProfile.name);

                PdfPage firstPage = document.AddPage();
                firstPage.Size = PageSize.A4;
                pageWidth = firstPage.Width.Point;
                pageHeight = firstPage.Height.Point;
                contentWidth = pageWidth - 2 * Margin;
                rowLineHeight = infoFont.GetHeight() + 2 * CellPadding;

                double summaryHeight = SummaryHeight();
                List<int> pageStarts = Paginate(readings, Margin + summaryHeight);
                int pageCount = pageStarts.Count;

                for (int pageIndex = 0; pageIndex < pageCount; pageIndex++)
                {
                    PdfPage page = firstPage;
                    if (pageIndex > 0)
                    {
                        page = document.AddPage();
                        page.Size = PageSize.A4;
                    }

                    int first = pageStarts[pageIndex];
                    int end = pageIndex + 1 < pageCount ? pageStarts[pageIndex + 1] : readings.Count;

                    using (XGraphics gfx = XGraphics.FromPdfPage(page))
                    {
                        double y = Margin;
                        if (pageIndex == 0)
                        {
                            DrawSummary(gfx, Margin);
                            y += summaryHeight;
                        }

                        y = DrawTableHeader(gfx, y);
                        for (int i = first; i < end; i++)
                        {
                            y = DrawReading(gfx, readings[i], y, (i - first) % 2 == 1);
                        }

                        DrawFooter(gfx, pageIndex + 1, pageCount);
                    }
                }

                document.Save(filenamepath);
            }

            Process.Start("explorer.exe", filenamepath);
        }

        #region Fonts

        private void LoadFonts()
        {
            pageEndFont = GetFont(CustomFontPDF.pageEndFont);
            titleFont = GetFont(CustomFontPDF.titleFont);
            infoFont = GetFont(CustomFontPDF.infoFont);
            unitFont = GetFont(CustomFontPDF.unitFont);
            blockTitleFont = GetFont(CustomFontPDF.blockTitleFont);
            afibPadFont = GetFont(CustomFontPDF.afibPadFont);
            dateInfoFont = GetFont(CustomFontPDF.dateInfoFont);
            measurementLastInfoFont = GetFont(CustomFontPDF.measurementLastInfoFont);
            valueOfAfibPadFont = GetFont(CustomFontPDF.valueOfAfibPadFont);
            measurementTotalInfoFont = GetFont(CustomFontPDF.measurementTotalInfoFont);
            valueOfSysDiaFont = GetFont(CustomFontPDF.valueOfSysDiaFont);
            valueOfPulseFont = GetFont(CustomFontPDF.valueOfPulseFont);
        }

        /// <summary>
        /// Window1.PDFGetFont's font of that name: Arial Unicode MS for every font when IsUnicode
        /// is set, and always for infoFont, which also measures the notes.
        /// </summary>
        private XFont GetFont(CustomFontPDF useFont)
        {
            return Window1.PDFGetFont(useFont.ToString(), IsUnicode);
        }

        #endregion

        #region Summary

        // The summary is three rows of two boxes each: profile and period; total and last
        // measurement beside the irregular-pulse counts; average SYS/DIA beside average pulse.
        // Each box is its padding, a block title line and the lines below it; a row is as high as
        // its higher box. The heights follow from the fonts, so Arial Unicode MS, whose lines are
        // higher, gets the room it needs.

        private double UserBoxHeight()
        {
            return 2 * BoxPadding + blockTitleFont.GetHeight() + 4 * (infoFont.GetHeight() + 2);
        }

        private double PeriodBoxHeight()
        {
            return 2 * BoxPadding + blockTitleFont.GetHeight() + 2 * dateInfoFont.GetHeight() + afibPadFont.GetHeight();
        }

        private double MeasurementsBoxHeight()
        {
            return 2 * BoxPadding + blockTitleFont.GetHeight() + measurementTotalInfoFont.GetHeight() + titleFont.GetHeight() + measurementLastInfoFont.GetHeight();
        }

        private double IrregularBoxHeight()
        {
            return 2 * BoxPadding + blockTitleFont.GetHeight() + afibPadFont.GetHeight() + valueOfAfibPadFont.GetHeight();
        }

        private double SysDiaBoxHeight()
        {
            return 2 * BoxPadding + blockTitleFont.GetHeight() + valueOfSysDiaFont.GetHeight();
        }

        private double PulseBoxHeight()
        {
            return 2 * BoxPadding + blockTitleFont.GetHeight() + valueOfPulseFont.GetHeight();
        }

        /// <summary>
        /// The height of the summary on the first page, the "Readings" title of the table
        /// included, so that the table header starts this far below the top margin.
        /// </summary>
        private double SummaryHeight()
        {
            return Math.Max(UserBoxHeight(), PeriodBoxHeight()) + BoxGap
                + Math.Max(MeasurementsBoxHeight(), IrregularBoxHeight()) + BoxGap
                + Math.Max(SysDiaBoxHeight(), PulseBoxHeight()) + BoxGap
                + blockTitleFont.GetHeight() + 4;
        }

        private void DrawSummary(XGraphics gfx, double top)
        {
            double boxWidth = (contentWidth - BoxGap) / 2;
            double leftX = Margin;
            double rightX = Margin + boxWidth + BoxGap;
            double y = top;

            double rowHeight = Math.Max(UserBoxHeight(), PeriodBoxHeight());
            DrawUserBox(gfx, new XRect(leftX, y, boxWidth, rowHeight));
            DrawPeriodBox(gfx, new XRect(rightX, y, boxWidth, rowHeight));
            y += rowHeight + BoxGap;

            rowHeight = Math.Max(MeasurementsBoxHeight(), IrregularBoxHeight());
            DrawMeasurementsBox(gfx, new XRect(leftX, y, boxWidth, rowHeight));
            DrawIrregularBox(gfx, new XRect(rightX, y, boxWidth, rowHeight));
            y += rowHeight + BoxGap;

            rowHeight = Math.Max(SysDiaBoxHeight(), PulseBoxHeight());
            DrawSysDiaBox(gfx, new XRect(leftX, y, boxWidth, rowHeight));
            DrawPulseBox(gfx, new XRect(rightX, y, boxWidth, rowHeight));
            y += rowHeight + BoxGap;

            DrawTop(gfx, L("Readings"), blockTitleFont, XBrushes.Black, Margin, y, contentWidth);
        }

        /// <summary>
        /// Draws the frame and the block title of a box and returns the top of its first line
        /// below the title.
        /// </summary>
        private double DrawBox(XGraphics gfx, XRect box, string title)
        {
            gfx.DrawRoundedRectangle(BoxPen, box, new XSize(12, 12));
            DrawTop(gfx, title, blockTitleFont, XBrushes.Black, box.X + BoxPadding, box.Y + BoxPadding, box.Width - 2 * BoxPadding);
            return box.Y + BoxPadding + blockTitleFont.GetHeight();
        }

        private void DrawUserBox(XGraphics gfx, XRect box)
        {
            double y = DrawBox(gfx, box, L("User"));

            Profile profile = SelectProfile;
            string[] labels = { L("User_name"), L("DOB"), L("Gender"), L("Age") };
            string[] values =
            {
                profile == null ? "" : Text(profile.name),
                profile == null ? "" : Text(profile.birthdayString),
                profile == null ? "" : Text(profile.genderString),
                profile == null ? "" : profile.age.ToString()
            };

            double inner = box.Width - 2 * BoxPadding;
            double labelWidth = 0;
            foreach (string label in labels)
            {
                labelWidth = Math.Max(labelWidth, gfx.MeasureString(label, titleFont).Width);
            }
            labelWidth = Math.Min(labelWidth + 8, inner / 2);

            for (int i = 0; i < labels.Length; i++)
            {
                DrawTop(gfx, labels[i], titleFont, XBrushes.Black, box.X + BoxPadding, y, labelWidth - 4);
                DrawTop(gfx, values[i], infoFont, XBrushes.Black, box.X + BoxPadding + labelWidth, y, inner - labelWidth);
                y += infoFont.GetHeight() + 2;
            }
        }

        private void DrawPeriodBox(XGraphics gfx, XRect box)
        {
            double y = DrawBox(gfx, box, L("Time_range"));

            string fromLabel = L("From");
            string toLabel = L("To");
            double inner = box.Width - 2 * BoxPadding;
            double labelWidth = Math.Max(gfx.MeasureString(fromLabel, titleFont).Width, gfx.MeasureString(toLabel, titleFont).Width);
            labelWidth = Math.Min(labelWidth + 8, inner / 3);

            DrawLabelAndValue(gfx, fromLabel, Text(infoTimeStart), dateInfoFont, box.X + BoxPadding, y, labelWidth, inner);
            y += dateInfoFont.GetHeight();
            DrawLabelAndValue(gfx, toLabel, Text(infoTimeEnd), dateInfoFont, box.X + BoxPadding, y, labelWidth, inner);
            y += dateInfoFont.GetHeight();

            // A null range means all times of day, which the time-range list of the window names
            // AllData.
            string range = string.IsNullOrEmpty(infoTimeRange) ? L("AllData") : infoTimeRange;
            DrawTop(gfx, range, afibPadFont, XBrushes.Black, box.X + BoxPadding, y, inner);
        }

        private void DrawMeasurementsBox(XGraphics gfx, XRect box)
        {
            double y = DrawBox(gfx, box, L("Measurements"));
            double x = box.X + BoxPadding;
            double inner = box.Width - 2 * BoxPadding;

            DrawShrunk(gfx, Text(infoTotalMeas), measurementTotalInfoFont, x, y, inner);
            y += measurementTotalInfoFont.GetHeight();

            DrawTop(gfx, L("Last_measurement"), titleFont, XBrushes.Black, x, y, inner);
            y += titleFont.GetHeight();

            string last = (Text(infoLastMeasurementsDate) + " " + Text(infoLastMeasurementsTime)).Trim();
            DrawShrunk(gfx, last, measurementLastInfoFont, x, y, inner);
        }

        private void DrawIrregularBox(XGraphics gfx, XRect box)
        {
            double y = DrawBox(gfx, box, L("Irregular_pulse"));
            double x = box.X + BoxPadding;
            double inner = box.Width - 2 * BoxPadding;

            if (Region_USA)
            {
                DrawCount(gfx, L("IHB"), Text(valueOfIHB), x, y, inner);
            }
            else
            {
                double half = inner / 2;
                DrawCount(gfx, L("AFIB"), Text(valueOfAFIB), x, y, half - 4);
                DrawCount(gfx, L("PAD"), Text(valueOfPAD), x + half, y, half);
            }
        }

        private void DrawCount(XGraphics gfx, string label, string count, double x, double y, double width)
        {
            DrawTop(gfx, label, afibPadFont, XBrushes.Black, x, y, width);
            DrawShrunk(gfx, count, valueOfAfibPadFont, x, y + afibPadFont.GetHeight(), width);
        }

        private void DrawSysDiaBox(XGraphics gfx, XRect box)
        {
            double y = DrawBox(gfx, box, L("Average_Sys"));
            DrawValueAndUnit(gfx, Text(valueOfSYS) + "/" + Text(valueOfDIA), valueOfSysDiaFont, L("mmHg"), box, y);
        }

        private void DrawPulseBox(XGraphics gfx, XRect box)
        {
            double y = DrawBox(gfx, box, L("Average_Pulse"));
            DrawValueAndUnit(gfx, Text(valueOfPulse), valueOfPulseFont, L("min"), box, y);
        }

        /// <summary>
        /// A large value with its unit in unitFont after it on the value's base line. The value is
        /// made smaller when the two would not fit the box side by side.
        /// </summary>
        private void DrawValueAndUnit(XGraphics gfx, string value, XFont valueFont, string unit, XRect box, double y)
        {
            double x = box.X + BoxPadding;
            double inner = box.Width - 2 * BoxPadding;
            double unitWidth = gfx.MeasureString(unit, unitFont).Width;

            double scale = DrawShrunk(gfx, value, valueFont, x, y, inner - unitWidth - 6);
            double valueWidth = gfx.MeasureString(value, valueFont).Width * scale;
            gfx.DrawString(unit, unitFont, XBrushes.Black, x + valueWidth + 6, y + Ascent(valueFont) * scale, XStringFormats.BaseLineLeft);
        }

        /// <summary>
        /// A label in titleFont and a value in a larger font on one base line, the value starting
        /// labelWidth after x.
        /// </summary>
        private void DrawLabelAndValue(XGraphics gfx, string label, string value, XFont valueFont, double x, double top, double labelWidth, double width)
        {
            double baseLine = top + Ascent(valueFont);
            gfx.DrawString(Fit(gfx, label, titleFont, labelWidth - 4), titleFont, XBrushes.Black, x, baseLine, XStringFormats.BaseLineLeft);
            DrawShrunk(gfx, value, valueFont, x + labelWidth, top, width - labelWidth);
        }

        #endregion

        #region Table

        /// <summary>
        /// Splits the readings over the pages and returns the index of the first reading of each
        /// page; there is always at least one page. A reading stays on one page with its note, and
        /// every page takes at least one reading.
        /// </summary>
        private List<int> Paginate(List<BPM> readings, double firstTableTop)
        {
            List<int> pageStarts = new List<int> { 0 };
            double bottom = pageHeight - Margin - FooterHeight;
            double y = firstTableTop + TableHeaderHeight();

            for (int i = 0; i < readings.Count; i++)
            {
                double height = ReadingHeight(readings[i]);
                if (y + height > bottom && i > pageStarts[pageStarts.Count - 1])
                {
                    pageStarts.Add(i);
                    y = Margin + TableHeaderHeight();
                }
                y += height;
            }
            return pageStarts;
        }

        /// <summary>Two lines for the column labels and one for Notes.</summary>
        private double TableHeaderHeight()
        {
            return 2 * titleFont.GetHeight() + 2 * CellPadding + rowLineHeight;
        }

        private double ReadingHeight(BPM reading)
        {
            return string.IsNullOrEmpty(NoteOf(reading)) ? rowLineHeight : 2 * rowLineHeight;
        }

        /// <summary>
        /// The column header, as btnCSV_Click names its columns: the labels of the eight reading
        /// columns, each on up to two lines, and under them Notes, where the notes stand under
        /// their readings.
        /// </summary>
        private double DrawTableHeader(XGraphics gfx, double y)
        {
            string[] labels =
            {
                L("Date"),
                L("Time"),
                L("SYS") + "(" + L("mmHg") + ")",
                L("DIA") + "(" + L("mmHg") + ")",
                L("Pulse") + L("min"),
                L("Irregular_pulse"),
                L("Cuff_fit"),
                L("Mode")
            };

            double height = TableHeaderHeight();
            gfx.DrawRectangle(HeaderBrush, Margin, y, contentWidth, height);

            double x = Margin;
            for (int i = 0; i < labels.Length; i++)
            {
                double width = ColumnWidths[i] - 2 * CellPadding;
                string[] lines = SplitLabel(gfx, labels[i], titleFont, width);
                DrawTop(gfx, lines[0], titleFont, XBrushes.Black, x + CellPadding, y + CellPadding, width);
                DrawTop(gfx, lines[1], titleFont, XBrushes.Black, x + CellPadding, y + CellPadding + titleFont.GetHeight(), width);
                x += ColumnWidths[i];
            }
            DrawTop(gfx, L("Notes"), titleFont, XBrushes.Black, Margin + NoteIndent, y + height - rowLineHeight + CellPadding, contentWidth - NoteIndent);

            y += height;
            gfx.DrawLine(BoxPen, Margin, y, Margin + contentWidth, y);
            return y;
        }

        /// <summary>
        /// One reading: its columns on one line, and its note, when there is one, on the line
        /// under it. Every other reading is shaded so that a note reads with its reading.
        /// </summary>
        private double DrawReading(XGraphics gfx, BPM reading, double y, bool shaded)
        {
            double height = ReadingHeight(reading);
            if (shaded)
            {
                gfx.DrawRectangle(ShadeBrush, Margin, y, contentWidth, height);
            }

            string[] cells =
            {
                Text(reading.dateString),
                Text(reading.timeString),
                reading.sys.ToString(),
                reading.dia.ToString(),
                reading.pul.ToString(),
                Text(reading.irregularString),
                Text(reading.cuff_okString),
                ModeString(reading)
            };
            DrawCells(gfx, cells, infoFont, y);

            string note = NoteOf(reading);
            if (!string.IsNullOrEmpty(note))
            {
                DrawTop(gfx, note, infoFont, NoteBrush, Margin + NoteIndent, y + rowLineHeight + CellPadding, contentWidth - NoteIndent);
            }

            y += height;
            gfx.DrawLine(RulePen, Margin, y, Margin + contentWidth, y);
            return y;
        }

        private void DrawCells(XGraphics gfx, string[] cells, XFont font, double y)
        {
            double x = Margin;
            for (int i = 0; i < cells.Length; i++)
            {
                DrawTop(gfx, cells[i], font, XBrushes.Black, x + CellPadding, y + CellPadding, ColumnWidths[i] - 2 * CellPadding);
                x += ColumnWidths[i];
            }
        }

        /// <summary>
        /// The mode column, following btnCSV_Click's switch: MAM with AFIB sensing is "MAM" in the
        /// USA and "MAM AFIBsens" elsewhere; MAM is "MAM"; AFIB is "AFIBsens"; a single reading is
        /// "AFIBsens" outside the USA when its Mode_Features is SinglewithAFIBON and empty
        /// otherwise; any other mode is empty.
        /// </summary>
        private string ModeString(BPM reading)
        {
            bool isIHB = Region_USA;
            string standardString_MAM = L("MAM");
            string standardString_AFIBSens = L("AFIBsens");

            switch (reading.mode)
            {
                case (int)MicrolifeHid.Decode.BPData3g.MeasurementModeEnum.mamAfib:
                    if (isIHB)
                    {
                        return standardString_MAM;
                    }
                    return standardString_MAM + " " + standardString_AFIBSens;
                case (int)MicrolifeHid.Decode.BPData3g.MeasurementModeEnum.mam:
                    return standardString_MAM;
                case (int)MicrolifeHid.Decode.BPData3g.MeasurementModeEnum.afib:
                    return standardString_AFIBSens;
                case (int)MicrolifeHid.Decode.BPData3g.MeasurementModeEnum.single:
                    if (!isIHB && reading.Mode_Features == Mode_Features.SinglewithAFIBON)
                    {
                        return standardString_AFIBSens;
                    }
                    return "";
                default:
                    return "";
            }
        }

        /// <summary>The note on one line; line breaks become spaces.</summary>
        private static string NoteOf(BPM reading)
        {
            if (string.IsNullOrEmpty(reading.note))
            {
                return "";
            }
            return reading.note.Replace("\r\n", " ").Replace('\r', ' ').Replace('\n', ' ');
        }

        #endregion

        #region Footer and text

        /// <summary>
        /// A rule above the footer, the profile name and period at the left and "Page N / M" at
        /// the right.
        /// </summary>
        private void DrawFooter(XGraphics gfx, int pageNumber, int pageCount)
        {
            double y = pageHeight - Margin - FooterHeight + 10;
            gfx.DrawLine(RulePen, Margin, y, Margin + contentWidth, y);

            string pageText = L("Page") + " " + pageNumber.ToString() + " / " + pageCount.ToString();
            double pageTextWidth = gfx.MeasureString(pageText, pageEndFont).Width;
            gfx.DrawString(pageText, pageEndFont, XBrushes.Black, Margin + contentWidth, y + 4, XStringFormats.TopRight);

            string left = Text(SelectProfile == null ? null : SelectProfile.name) + "   " + Text(infoTimeStart) + " - " + Text(infoTimeEnd);
            DrawTop(gfx, left, pageEndFont, XBrushes.Black, Margin, y + 4, contentWidth - pageTextWidth - 12);
        }

        /// <summary>
        /// A column label on one line when it fits, otherwise on two: broken at the last space,
        /// before the last "(" or after the last "/" that leaves a first line that fits. What does
        /// not fit is cut by DrawTop.
        /// </summary>
        private static string[] SplitLabel(XGraphics gfx, string text, XFont font, double width)
        {
            if (string.IsNullOrEmpty(text) || gfx.MeasureString(text, font).Width <= width)
            {
                return new string[] { text ?? "", "" };
            }
            for (int i = text.Length - 1; i > 0; i--)
            {
                int cut = -1;
                if (text[i] == ' ' || text[i] == '(')
                {
                    cut = i;
                }
                else if (text[i - 1] == '/')
                {
                    cut = i;
                }
                if (cut > 0)
                {
                    string first = text.Substring(0, cut).TrimEnd();
                    if (first.Length > 0 && gfx.MeasureString(first, font).Width <= width)
                    {
                        return new string[] { first, text.Substring(cut).TrimStart() };
                    }
                }
            }
            return new string[] { text, "" };
        }

        /// <summary>
        /// Draws a value with its line top at y, made smaller, never cut, when it is wider than
        /// width, and returns the scale it was drawn at (1 when it fits).
        /// </summary>
        private static double DrawShrunk(XGraphics gfx, string text, XFont font, double x, double y, double width)
        {
            if (string.IsNullOrEmpty(text))
            {
                return 1;
            }
            double textWidth = gfx.MeasureString(text, font).Width;
            if (textWidth <= width || width <= 0)
            {
                gfx.DrawString(text, font, XBrushes.Black, x, y, XStringFormats.TopLeft);
                return 1;
            }

            double scale = width / textWidth;
            XGraphicsState state = gfx.Save();
            gfx.ScaleAtTransform(scale, scale, x, y);
            gfx.DrawString(text, font, XBrushes.Black, x, y, XStringFormats.TopLeft);
            gfx.Restore(state);
            return scale;
        }

        /// <summary>Draws text with its line top at y, cut to width.</summary>
        private static void DrawTop(XGraphics gfx, string text, XFont font, XBrush brush, double x, double y, double width)
        {
            string fitted = Fit(gfx, text, font, width);
            if (fitted.Length > 0)
            {
                gfx.DrawString(fitted, font, brush, x, y, XStringFormats.TopLeft);
            }
        }

        /// <summary>
        /// The text as it is when it fits the width, otherwise cut and ended with an ellipsis.
        /// </summary>
        private static string Fit(XGraphics gfx, string text, XFont font, double width)
        {
            if (string.IsNullOrEmpty(text) || width <= 0)
            {
                return "";
            }
            if (gfx.MeasureString(text, font).Width <= width)
            {
                return text;
            }
            const string ellipsis = "\u2026";
            for (int length = text.Length - 1; length > 0; length--)
            {
                string cut = text.Substring(0, length).TrimEnd() + ellipsis;
                if (gfx.MeasureString(cut, font).Width <= width)
                {
                    return cut;
                }
            }
            return "";
        }

        /// <summary>The distance from the top of a line of this font to its base line.</summary>
        private static double Ascent(XFont font)
        {
            return font.GetHeight() * font.CellAscent / font.CellSpace;
        }

        private static string Text(string value)
        {
            return value ?? "";
        }

        private static string L(string key)
        {
            return LocalizeHelper.GetLocalizedString(key, "Strings");
        }

        #endregion
    }
}
