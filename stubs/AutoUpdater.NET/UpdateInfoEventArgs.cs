// Stand-in for AutoUpdater.NET's UpdateInfoEventArgs: what the update feed said.
using System;

namespace AutoUpdaterDotNET
{
    public class UpdateInfoEventArgs : EventArgs
    {
        /// <summary>True when the feed's version is newer than the running program's.</summary>
        public bool IsUpdateAvailable { get; set; }

        /// <summary>The version given by the feed (the newest one available).</summary>
        public string CurrentVersion { get; set; }

        /// <summary>The download address given by the feed.</summary>
        public string DownloadURL { get; set; }
    }
}
