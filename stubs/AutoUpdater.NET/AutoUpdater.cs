// Stand-in for AutoUpdater.NET's AutoUpdater: reads an update feed
// (<item><version>…</version><url>…</url></item>) in the background and reports the result
// through CheckForUpdateEvent. It shows no windows and downloads nothing itself.
using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

namespace AutoUpdaterDotNET
{
    /// <summary>args is null when the feed could not be read or understood.</summary>
    public delegate void CheckForUpdateEventHandler(UpdateInfoEventArgs args);

    public static class AutoUpdater
    {
        // Kept for the caller's sake; this stand-in does not use them.
        public static string DownloadPath { get; set; }
        public static bool ReportErrors { get; set; }
        public static bool ShowSkipButton { get; set; }
        public static bool ShowRemindLaterButton { get; set; }
        public static bool OpenDownloadPage { get; set; }

        public static event CheckForUpdateEventHandler CheckForUpdateEvent;

        /// <summary>
        /// Reads the feed at url on a background task, then raises CheckForUpdateEvent on the
        /// caller's synchronization context (directly, on the background thread, if there is none).
        /// </summary>
        public static void Start(string url)
        {
            SynchronizationContext context = SynchronizationContext.Current;
            Version installed = Assembly.GetEntryAssembly()?.GetName().Version ?? new Version(0, 0);

            Task.Run(() =>
            {
                UpdateInfoEventArgs args = ReadFeed(url, installed);
                if (context != null)
                    context.Post(_ => CheckForUpdateEvent?.Invoke(args), null);
                else
                    CheckForUpdateEvent?.Invoke(args);
            });
        }

        /// <summary>The feed's answer compared with installed, or null if the feed is unusable.</summary>
        private static UpdateInfoEventArgs ReadFeed(string url, Version installed)
        {
            try
            {
                XmlDocument feed = new XmlDocument();
                feed.Load(url);

                string version = feed.SelectSingleNode("//item/version")?.InnerText.Trim();
                string downloadUrl = feed.SelectSingleNode("//item/url")?.InnerText.Trim();
                if (!Version.TryParse(version, out Version available))
                    return null;

                return new UpdateInfoEventArgs
                {
                    IsUpdateAvailable = Normalize(available) > Normalize(installed),
                    CurrentVersion = version,
                    DownloadURL = downloadUrl,
                };
            }
            catch (Exception)
            {
                return null; // not reachable, not XML, ...
            }
        }

        /// <summary>Treats missing parts as 0, so that "1.2" equals "1.2.0.0".</summary>
        private static Version Normalize(Version v)
        {
            return new Version(v.Major, v.Minor, Math.Max(v.Build, 0), Math.Max(v.Revision, 0));
        }
    }
}
