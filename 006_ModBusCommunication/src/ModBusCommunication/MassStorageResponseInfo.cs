/*
 * Mass-storage response codes; implicit values run from Empty = 0 to Reject = 8.
 */
namespace ModBusCommunication
{
    public enum MassStorageResponseInfo
    {
        Empty = 0,
        MoreInEntry,
        MoreInLog,
        Canceled,
        LastInStorage,
        IllegalPartNumber,
        IllegalCommand,
        Accept,
        Reject,
    };
}
