/*
 * Adds nothing to ObservableCollection<SharedDirectory>: it is a named collection type with change
 * notifications, and its logger is never used.
 */
using log4net;
using System.Collections.ObjectModel;

namespace RENVAREX.EvveTix.BridgeShared.SystemManager
{
    public class SharedDirectoryCollection : ObservableCollection<SharedDirectory>
    {
        private static readonly ILog _Logger =
               LogManager.GetLogger(typeof(SharedDirectoryCollection).Name);
        public SharedDirectoryCollection() { }
    }
}
