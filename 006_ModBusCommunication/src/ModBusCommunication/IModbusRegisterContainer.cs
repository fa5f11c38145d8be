/*
 * Contract for a named group exposing its ModBusRegister sub-registers and a register count.
 */
using System.Collections.Generic;

namespace ModBusCommunication
{
    public interface IModbusRegisterContainer
    {
        string Name { get; set; }
        List<ModBusRegister> SubRegisters { get; set; }
        int NumberOfRegisters { get; set; }
    }
}
