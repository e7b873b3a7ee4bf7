/*
 * Carries one watcher notification: a status, the file concerned and the profile whose folder the
 * file appeared in. DirectoryWatchers fills it with FILECREATED for each new file it reports.
 */
using System;
using System.IO;

using RENVAREX.EvveTix.BridgeShared.DorriTor;

namespace RENVAREX.EvveTix.BridgeShared.SendToRev
{
    public class DirectoryWatcherEventArgs:EventArgs
    {
        public enum WatcherStatus { UNKNOWN = 0, EXCEPTION, FILECREATED, POSTPROCESSED, COMPLETED };

        public WatcherStatus CurrentStatus { get; set; }
        public FileInfo FileInfo { get; set; }
        public ConfigProfileBase UserContentSourceProfile { get; set; }

        public DirectoryWatcherEventArgs() : base()
        {

        }
    }
}
