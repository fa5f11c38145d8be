namespace Opc.Types
{
    /// <summary>
    /// Standard ValueRank values of a variable (OPC UA Part 3).
    /// </summary>
    public static class ValueRanks
    {
        public const int Scalar = -1;
    }
}
