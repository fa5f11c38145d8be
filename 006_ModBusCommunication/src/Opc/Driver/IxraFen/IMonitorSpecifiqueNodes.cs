/*
 * Extends INodeStructureCreateable with read-only CreatedAtCCW and CreatedAtType strings.
 */
using System;
using Opc.Utilities;

namespace Opc.Driver.IxraFen
{
    public interface IMonitorSpecifiqueNodes : INodeStructureCreateable
    {
        String CreatedAtCCW { get; }
        String CreatedAtType { get; }
    }
}
