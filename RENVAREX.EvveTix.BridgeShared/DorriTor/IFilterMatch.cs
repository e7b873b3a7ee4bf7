/*
 * A filter that tests a FileInfo and exposes the text it matches on.
 */
using System.IO;

namespace RENVAREX.EvveTix.BridgeShared.DorriTor
{
    public interface IFilterMatch
    {
        string FilterText { get; }
        bool IsMatch(FileInfo itemToMatch);
    }
}
