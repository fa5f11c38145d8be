/*
 * Mass-storage command codes, numbered from zero in declaration order.
 */
namespace ModBusCommunication
{
    public enum MassStorageCommand
    {
        Exact = 0,
        Next,
        ReleaseLast,
        Clear,
    };
}
