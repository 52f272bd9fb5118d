// A stand-in for the monitor's USB HID library: the commands that can be sent to the monitor.
// Here they go to the simulated monitor (SimulatedMonitor.cs). Each call returns at once; the
// answer comes later, off the caller's thread, as BPAHid.AllDataReceived.

using BPAComm;

namespace MicrolifeHid
{
    /// <summary>Commands that both generations understand.</summary>
    public interface IBPAProtocol
    {
        /// <summary>3G: a ReadArrVer reply, then a ReadUserIdAndArrVer reply; 4G: one ReadUserIdAndArrVer reply.</summary>
        void ReadIdAndVer();

        /// <summary>Sets the monitor's clock to the computer's time; answers SyncTime.</summary>
        void SyncTime();

        /// <summary>Answers ReadData with every reading in memory.</summary>
        void ReadData(int user);

        /// <summary>Answers ReadDeviceTime with the monitor's clock.</summary>
        void ReadDeviceDatetime();
    }

    public interface IBPAProtocol3g : IBPAProtocol
    {
        /// <summary>Empties the monitor's memory; answers ClearData.</summary>
        void ClearData(string id);
    }

    public interface IBPAProtocol4g : IBPAProtocol
    {
        /// <summary>Empties the monitor's memory; answers ClearData.</summary>
        void ClearData(int user);

        /// <summary>Answers ReadDeviceIdAndInfo4G.</summary>
        void ReadDeviceIdAndInfo();
    }

    internal abstract class SimulatedProtocol : IBPAProtocol
    {
        protected readonly BPAHid Hid;
        protected readonly SimulatedMonitor Monitor;

        protected SimulatedProtocol(BPAHid hid, SimulatedMonitor monitor)
        {
            this.Hid = hid;
            this.Monitor = monitor;
        }

        public abstract void ReadIdAndVer();

        public void SyncTime()
        {
            Send(AllDataEventArgs.CmdEnum.SyncTime, this.Monitor.SyncTimeReply);
        }

        public void ReadData(int user)
        {
            Send(AllDataEventArgs.CmdEnum.ReadData, this.Monitor.ReadDataReply);
        }

        public void ReadDeviceDatetime()
        {
            Send(AllDataEventArgs.CmdEnum.ReadDeviceTime, this.Monitor.TimeReply);
        }

        protected void ClearMemory()
        {
            Send(AllDataEventArgs.CmdEnum.ClearData, this.Monitor.ClearDataReply);
        }

        protected void Send(AllDataEventArgs.CmdEnum cmd, System.Func<byte[]> build)
        {
            this.Hid.Send(this.Monitor, new BPAHid.Reply(cmd, build));
        }
    }

    internal sealed class Protocol3g : SimulatedProtocol, IBPAProtocol3g
    {
        public Protocol3g(BPAHid hid, SimulatedMonitor monitor)
            : base(hid, monitor)
        {
        }

        public override void ReadIdAndVer()
        {
            this.Hid.Send(this.Monitor,
                new BPAHid.Reply(AllDataEventArgs.CmdEnum.ReadArrVer, this.Monitor.ArrVerReply, BPAHid.BPA3GVerIdCmd.Ver),
                new BPAHid.Reply(AllDataEventArgs.CmdEnum.ReadUserIdAndArrVer, this.Monitor.UserId3gReply, BPAHid.BPA3GVerIdCmd.Id));
        }

        public void ClearData(string id)
        {
            ClearMemory();
        }
    }

    internal sealed class Protocol4g : SimulatedProtocol, IBPAProtocol4g
    {
        public Protocol4g(BPAHid hid, SimulatedMonitor monitor)
            : base(hid, monitor)
        {
        }

        public override void ReadIdAndVer()
        {
            Send(AllDataEventArgs.CmdEnum.ReadUserIdAndArrVer, this.Monitor.UserIdAndVer4gReply);
        }

        public void ClearData(int user)
        {
            ClearMemory();
        }

        public void ReadDeviceIdAndInfo()
        {
            Send(AllDataEventArgs.CmdEnum.ReadDeviceIdAndInfo4G, this.Monitor.DeviceIdReply);
        }
    }
}
