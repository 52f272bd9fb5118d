// A stand-in for the monitor's USB HID library. There is no USB code here: the "monitor" is
// a simulated one, a text file named by the environment variable BPA_MONITOR (see
// SimulatedMonitor.cs for its format). The monitor counts as plugged in while that file exists
// and its first line is valid.

using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using MicrolifeHid;

namespace BPAComm
{
    /// <summary>
    /// Stand-in for the HID connection to the monitor. Arrival and removal are raised on the
    /// window's thread (from RegisterHandle and ParseMessages, or posted to the window's
    /// SynchronizationContext by a watch timer); AllDataReceived is raised on a thread-pool
    /// thread, like the replies of a real device.
    /// </summary>
    public class BPAHid
    {
        public enum BPAGeneration
        {
            None = 0,
            BPA3G = 3,
            BPA4G = 4,
        }

        /// <summary>Which of the two 3G replies to ReadIdAndVer is being delivered.</summary>
        public enum BPA3GVerIdCmd
        {
            None = 0,
            Ver = 1,
            Id = 2,
        }

        /// <summary>Name of the environment variable that holds the simulated monitor's path.</summary>
        public const string MonitorVariable = "BPA_MONITOR";

        private const int CheckIntervalMs = 300;
        private const int ReplyDelayMs = 100;

        private SynchronizationContext context;
        private Timer watchTimer;
        private long lastCheckTicks;
        private SimulatedMonitor monitor;
        private string lastHeaderError;
        private volatile BPA3GVerIdCmd verOrIdCmd = BPA3GVerIdCmd.None;

        private readonly object sendLock = new object();
        private Task pendingReplies = Task.CompletedTask;

        public event EventHandler MicrolifeDeviceArrived;
        public event EventHandler SpecifiedDeviceArrived;
        public event EventHandler SpecifiedDeviceRemoved;
        public event EventHandler<AllDataEventArgs> AllDataReceived;

        /// <summary>Generation of the plugged-in monitor; None while nothing is plugged in.</summary>
        public BPAGeneration CurrentBPAGeneration { get; private set; }

        /// <summary>
        /// Commands for the plugged-in monitor: an IBPAProtocol3g or an IBPAProtocol4g; null
        /// while nothing is plugged in.
        /// </summary>
        public IBPAProtocol BpaProtocol { get; private set; }

        /// <summary>
        /// Called with the window handle once it exists, on the window's thread. Checks for the
        /// monitor at once and keeps watching the file from then on.
        /// </summary>
        public void RegisterHandle(IntPtr handle)
        {
            this.context = SynchronizationContext.Current;
            if (this.context != null && this.watchTimer == null)
            {
                // An idle window may get no messages for a long time, so a timer also watches the
                // file and, on a change, posts the check to the window's thread.
                this.watchTimer = new Timer(_ =>
                {
                    if (MonitorFileExists() != (this.monitor != null))
                    {
                        this.context.Post(__ => CheckDevice(), null);
                    }
                }, null, CheckIntervalMs, CheckIntervalMs);
            }
            CheckDevice();
        }

        /// <summary>
        /// Called for every window message, on the window's thread. Looks at the monitor file
        /// at most a few times a second.
        /// </summary>
        public void ParseMessages(int msg, IntPtr wParam)
        {
            long now = Environment.TickCount64;
            if (this.lastCheckTicks != 0 && now - this.lastCheckTicks < CheckIntervalMs)
            {
                return;
            }
            this.lastCheckTicks = now;
            CheckDevice();
        }

        /// <summary>Which 3G ReadIdAndVer reply is being delivered (None for any other reply).</summary>
        public BPA3GVerIdCmd GetBPA3GVerOrIdCmd()
        {
            return this.verOrIdCmd;
        }

        public void InitBPA3GVerOrIdCmd()
        {
            this.verOrIdCmd = BPA3GVerIdCmd.None;
        }

        private static string MonitorPath()
        {
            return Environment.GetEnvironmentVariable(MonitorVariable);
        }

        private static bool MonitorFileExists()
        {
            string path = MonitorPath();
            return !string.IsNullOrEmpty(path) && File.Exists(path);
        }

        private void CheckDevice()
        {
            this.lastCheckTicks = Environment.TickCount64;
            bool exists = MonitorFileExists();

            if (this.monitor == null && exists)
            {
                string error;
                SimulatedMonitor plugged = SimulatedMonitor.Open(MonitorPath(), out error);
                if (plugged == null)
                {
                    // Not a valid monitor (yet): it may still be being written. Tried again on the
                    // next check; each distinct problem is reported once.
                    if (error != this.lastHeaderError)
                    {
                        Console.Error.WriteLine("BPA_MONITOR: " + error);
                        this.lastHeaderError = error;
                    }
                    return;
                }

                this.lastHeaderError = null;
                this.monitor = plugged;
                this.CurrentBPAGeneration = plugged.Generation;
                if (plugged.Generation == BPAGeneration.BPA3G)
                {
                    this.BpaProtocol = new Protocol3g(this, plugged);
                }
                else
                {
                    this.BpaProtocol = new Protocol4g(this, plugged);
                }

                MicrolifeDeviceArrived?.Invoke(this, EventArgs.Empty);
                SpecifiedDeviceArrived?.Invoke(this, EventArgs.Empty);
            }
            else if (this.monitor != null && !exists)
            {
                this.monitor.Unplug();
                this.monitor = null;
                this.BpaProtocol = null;
                this.CurrentBPAGeneration = BPAGeneration.None;

                SpecifiedDeviceRemoved?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Queues replies of one command. Replies are delivered one at a time, in the order the
        /// commands were sent, each after a short delay, on a thread-pool thread. A reply is
        /// dropped when its monitor has been unplugged by then. Each reply is built only when it
        /// is delivered, the way a device answers from its state at that time.
        /// </summary>
        internal void Send(SimulatedMonitor from, params Reply[] replies)
        {
            lock (this.sendLock)
            {
                this.pendingReplies = this.pendingReplies.ContinueWith(_ =>
                {
                    foreach (Reply reply in replies)
                    {
                        Thread.Sleep(ReplyDelayMs);
                        if (!from.IsPluggedIn)
                        {
                            return;
                        }

                        try
                        {
                            byte[] data = reply.Build();
                            this.verOrIdCmd = reply.VerOrId;
                            AllDataReceived?.Invoke(this, new AllDataEventArgs(reply.Cmd, data));
                        }
                        catch (Exception ex)
                        {
                            Console.Error.WriteLine("BPAComm: reply " + reply.Cmd + " failed: " + ex);
                        }
                    }
                }, TaskScheduler.Default);
            }
        }

        /// <summary>One reply of the simulated monitor; its bytes are built when it is delivered.</summary>
        internal sealed class Reply
        {
            public Reply(AllDataEventArgs.CmdEnum cmd, Func<byte[]> build, BPA3GVerIdCmd verOrId = BPA3GVerIdCmd.None)
            {
                this.Cmd = cmd;
                this.Build = build;
                this.VerOrId = verOrId;
            }

            public AllDataEventArgs.CmdEnum Cmd { get; }
            public Func<byte[]> Build { get; }
            public BPA3GVerIdCmd VerOrId { get; }
        }
    }

    /// <summary>One reply of the monitor: its raw bytes and the command it answers.</summary>
    public class AllDataEventArgs : EventArgs
    {
        /// <summary>
        /// The replies' names. Window1 tells replies apart by these names (ToString), so they
        /// must not be renamed.
        /// </summary>
        public enum CmdEnum
        {
            None = 0,
            /// <summary>3G: first reply to ReadIdAndVer, the arrhythmia version.</summary>
            ReadArrVer,
            /// <summary>3G: second reply to ReadIdAndVer, the user id; 4G: the only reply.</summary>
            ReadUserIdAndArrVer,
            SyncTime,
            ReadDeviceIdAndInfo4G,
            ReadData,
            ReadDeviceTime,
            ClearData,
        }

        public AllDataEventArgs(CmdEnum currentCmd, byte[] allData)
        {
            this.CurrentCmd = currentCmd;
            this.AllData = allData;
        }

        public byte[] AllData { get; }

        public CmdEnum CurrentCmd { get; }
    }
}
