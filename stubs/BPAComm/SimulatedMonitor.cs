// A simulated monitor, part of the stand-in for the monitor's USB HID library. It reads the
// text file named by BPA_MONITOR and builds the replies a monitor would send. The byte layout
// of the replies is the stand-in's own; the parsers in Parsers.cs decode exactly this.
//
// Monitor file:
//   first line   3G AFIB|PAD                       (3G, with its arrhythmia version)
//                4G <device id> <user id>          (4G)
//   then         one reading per line:
//   3G           yyyy/MM/dd HH:mm SYS DIA PULSE MODE ARR
//   4G           yyyy/MM/dd HH:mm SYS DIA PULSE MODE CUFFOK IHB AFIB
// Fields are separated by spaces, tabs or commas. MODE is single, afib, mam or mamAfib (or
// 0-3); ARR, CUFFOK, IHB and AFIB are 0 or 1. A reading whose date was never set has the date
// 0000/00/00 00:00. Blank lines and lines starting with # are ignored; a malformed reading line
// is reported on stderr and skipped.
//
// Reply layout (numbers of two bytes are big-endian; a string is one length byte followed by
// that many UTF-8 bytes):
//   ReadArrVer (3G)            1 byte: ArrhythmiaEnum (1 AFIB, 2 PAD)
//   ReadUserIdAndArrVer (3G)   string: user id
//   ReadUserIdAndArrVer (4G)   7 bytes: user number, total user number, user age,
//                              battery in tenths of a volt, protocol id, current mode,
//                              option bits (ONOFFOption: 1 DeviceID, 2 Tubeless,
//                              4 SingleCycleAfib, 8 Ambient, 16 MAM, 32 NormalAfib, 64 IHB);
//                              then strings: arrhythmia name, firmware version, user id
//   ReadDeviceIdAndInfo4G      string: device id
//   SyncTime, ReadDeviceTime   6 bytes: year - 2000, month, day, hour, minute, second
//   ClearData                  1 byte: 0 (done)
//   ReadData                   2 bytes: number of readings, then 14 bytes per reading:
//                              year (2), month, day, hour, minute, SYS (2), DIA (2),
//                              pulse (2), mode, flags
//                              3G flags: 1 arrhythmia found
//                              4G flags: 1 cuff ok, 2 IHB, 4 AFIB
//                              An unset date is all zeros.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using MicrolifeHid.Decode;

namespace BPAComm
{
    /// <summary>A simulated monitor: the file named by BPA_MONITOR while it is plugged in.</summary>
    internal sealed class SimulatedMonitor
    {
        internal const int ReadingSize = 14;

        // Fixed values of the simulated monitor that the file does not hold.
        internal const string UserId3g = "123456789ab";
        private const int UserNumber4g = 1;
        private const int TotalUserNumber4g = 2;
        private const int UserAge4g = 40;
        private const int BatteryTenthsVolt4g = 30;
        private const int ProtocolId4g = 4;
        private const int CurrentMode4g = 0;
        private const int Options4g = 1 | 16 | 32 | 64; // DeviceID, MAM, NormalAfib, IHB
        private const string ArrName4g = "AFIB";
        private const string FirmwareVer4g = "SIM-4G-1.0";

        private static readonly char[] Separators = { ' ', '\t', ',' };

        private readonly string path;
        private readonly object fileLock = new object();

        // The simulated clock is this offset from the computer's clock. A monitor just plugged in
        // runs from 2000/01/01 00:00; SyncTime sets it to the computer's time.
        private TimeSpan clockOffset;
        private volatile bool pluggedIn = true;

        private SimulatedMonitor(string path, BPAHid.BPAGeneration generation)
        {
            this.path = path;
            this.Generation = generation;
            this.clockOffset = new DateTime(2000, 1, 1) - DateTime.Now;
        }

        public BPAHid.BPAGeneration Generation { get; }

        /// <summary>3G: the arrhythmia version, AFIB or PAD.</summary>
        public ArrhythmiaEnum ArrVer { get; private set; }

        /// <summary>4G: the device id.</summary>
        public string DeviceId { get; private set; }

        /// <summary>4G: the user id.</summary>
        public string UserId { get; private set; }

        public bool IsPluggedIn
        {
            get { return this.pluggedIn && File.Exists(this.path); }
        }

        public void Unplug()
        {
            this.pluggedIn = false;
        }

        /// <summary>Reads the first line of the file; null with a reason when it is no monitor.</summary>
        public static SimulatedMonitor Open(string path, out string error)
        {
            string header;
            try
            {
                List<string> first = ReadLines(path, 1);
                header = first.Count > 0 ? first[0] : "";
            }
            catch (IOException ex)
            {
                error = ex.Message;
                return null;
            }
            catch (UnauthorizedAccessException ex)
            {
                error = ex.Message;
                return null;
            }

            string[] f = header.Split(Separators, StringSplitOptions.RemoveEmptyEntries);
            string gen = f.Length > 0 ? f[0].ToUpperInvariant() : "";
            if (gen == "3G" && f.Length >= 2)
            {
                ArrhythmiaEnum arr;
                if (Enum.TryParse(f[1], true, out arr) && (arr == ArrhythmiaEnum.AFIB || arr == ArrhythmiaEnum.PAD))
                {
                    error = null;
                    return new SimulatedMonitor(path, BPAHid.BPAGeneration.BPA3G) { ArrVer = arr };
                }
            }
            else if (gen == "4G" && f.Length >= 3)
            {
                error = null;
                return new SimulatedMonitor(path, BPAHid.BPAGeneration.BPA4G) { DeviceId = f[1], UserId = f[2] };
            }

            error = "first line of " + path + " must be \"3G AFIB\", \"3G PAD\" or \"4G <device id> <user id>\", not \"" + header + "\"";
            return null;
        }

        // ---- replies ----

        public byte[] ArrVerReply()
        {
            return new[] { (byte)this.ArrVer };
        }

        public byte[] UserId3gReply()
        {
            List<byte> b = new List<byte>();
            AddString(b, UserId3g);
            return b.ToArray();
        }

        public byte[] UserIdAndVer4gReply()
        {
            List<byte> b = new List<byte>
            {
                UserNumber4g, TotalUserNumber4g, UserAge4g, BatteryTenthsVolt4g, ProtocolId4g, CurrentMode4g, Options4g,
            };
            AddString(b, ArrName4g);
            AddString(b, FirmwareVer4g);
            AddString(b, this.UserId);
            return b.ToArray();
        }

        public byte[] DeviceIdReply()
        {
            List<byte> b = new List<byte>();
            AddString(b, this.DeviceId);
            return b.ToArray();
        }

        public byte[] SyncTimeReply()
        {
            this.clockOffset = TimeSpan.Zero;
            return TimeReply();
        }

        public byte[] TimeReply()
        {
            DateTime now = DateTime.Now + this.clockOffset;
            return new[]
            {
                (byte)(now.Year - 2000), (byte)now.Month, (byte)now.Day, (byte)now.Hour, (byte)now.Minute, (byte)now.Second,
            };
        }

        /// <summary>Empties the memory: the file keeps only its first line.</summary>
        public byte[] ClearDataReply()
        {
            lock (this.fileLock)
            {
                List<string> header = ReadLines(this.path, 1);
                File.WriteAllText(this.path, (header.Count > 0 ? header[0] : "") + Environment.NewLine);
            }
            return new byte[] { 0 };
        }

        public byte[] ReadDataReply()
        {
            List<string> lines;
            lock (this.fileLock)
            {
                lines = ReadLines(this.path, int.MaxValue);
            }

            List<byte[]> readings = new List<byte[]>();
            for (int i = 1; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal))
                {
                    continue;
                }

                byte[] reading = EncodeReading(line);
                if (reading == null)
                {
                    Console.Error.WriteLine("BPA_MONITOR: line " + (i + 1) + " skipped, not a " + (this.Generation == BPAHid.BPAGeneration.BPA3G ? "3G" : "4G") + " reading: " + line);
                    continue;
                }
                readings.Add(reading);
            }

            List<byte> b = new List<byte>();
            AddUInt16(b, Math.Min(readings.Count, ushort.MaxValue));
            for (int i = 0; i < readings.Count && i < ushort.MaxValue; i++)
            {
                b.AddRange(readings[i]);
            }
            return b.ToArray();
        }

        /// <summary>One reading line as its 14 bytes; null when the line is malformed.</summary>
        private byte[] EncodeReading(string line)
        {
            string[] f = line.Split(Separators, StringSplitOptions.RemoveEmptyEntries);
            bool is3g = this.Generation == BPAHid.BPAGeneration.BPA3G;
            if (f.Length != (is3g ? 7 : 9))
            {
                return null;
            }

            int[] date = new int[5];
            DateTime real;
            string[] d = f[0].Split('/');
            string[] t = f[1].Split(':');
            if (DateTime.TryParseExact(f[0] + " " + f[1], "yyyy/MM/dd HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out real))
            {
                date = new[] { real.Year, real.Month, real.Day, real.Hour, real.Minute };
            }
            else if (!(d.Length == 3 && t.Length == 2 && d[1] == "00" && d[2] == "00" && IsNumber(d[0]) && IsNumber(t[0]) && IsNumber(t[1])))
            {
                // Only a real date, or an unset one (month and day 00), is accepted. An unset date
                // is sent as all zeros.
                return null;
            }

            int sys, dia, pulse, mode;
            if (!TryUInt16(f[2], out sys) || !TryUInt16(f[3], out dia) || !TryUInt16(f[4], out pulse))
            {
                return null;
            }

            int flags = 0;
            if (is3g)
            {
                BPData3g.MeasurementModeEnum m;
                int arr;
                if (!Enum.TryParse(f[5], true, out m) || !Enum.IsDefined(m) || !TryFlag(f[6], out arr))
                {
                    return null;
                }
                mode = (int)m;
                flags = arr;
            }
            else
            {
                BPData3g.MeasurementModeEnum m;
                int cuffOk, ihb, afib;
                if (!Enum.TryParse(f[5], true, out m) || !Enum.IsDefined(m) ||
                    !TryFlag(f[6], out cuffOk) || !TryFlag(f[7], out ihb) || !TryFlag(f[8], out afib))
                {
                    return null;
                }
                mode = (int)m;
                flags = cuffOk | (ihb << 1) | (afib << 2);
            }

            List<byte> b = new List<byte>(ReadingSize);
            AddUInt16(b, date[0]);
            b.Add((byte)date[1]);
            b.Add((byte)date[2]);
            b.Add((byte)date[3]);
            b.Add((byte)date[4]);
            AddUInt16(b, sys);
            AddUInt16(b, dia);
            AddUInt16(b, pulse);
            b.Add((byte)mode);
            b.Add((byte)flags);
            return b.ToArray();
        }

        private static bool IsNumber(string s)
        {
            int n;
            return int.TryParse(s, NumberStyles.None, CultureInfo.InvariantCulture, out n);
        }

        private static bool TryUInt16(string s, out int value)
        {
            return int.TryParse(s, NumberStyles.None, CultureInfo.InvariantCulture, out value) && value <= ushort.MaxValue;
        }

        private static bool TryFlag(string s, out int value)
        {
            value = s == "1" ? 1 : 0;
            return s == "0" || s == "1";
        }

        private static void AddUInt16(List<byte> b, int value)
        {
            b.Add((byte)(value >> 8));
            b.Add((byte)value);
        }

        private static void AddString(List<byte> b, string s)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(s ?? "");
            int n = Math.Min(bytes.Length, 255);
            b.Add((byte)n);
            for (int i = 0; i < n; i++)
            {
                b.Add(bytes[i]);
            }
        }

        /// <summary>Up to max lines of the file, read without locking out an editor that has it open.</summary>
        private static List<string> ReadLines(string path, int max)
        {
            List<string> lines = new List<string>();
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            using (StreamReader reader = new StreamReader(fs, Encoding.UTF8))
            {
                string line;
                while (lines.Count < max && (line = reader.ReadLine()) != null)
                {
                    lines.Add(line);
                }
            }
            return lines;
        }
    }
}
