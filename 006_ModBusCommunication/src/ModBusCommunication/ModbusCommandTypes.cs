/*
 * Distinguishes a Modbus request (0) from a response (1).
 */
namespace ModBusCommunication
{
    public enum ModbusCommandTypes
    {
        MODBUS_REQUEST = 0,
        MODBUS_RESPONSE,
    };
}
