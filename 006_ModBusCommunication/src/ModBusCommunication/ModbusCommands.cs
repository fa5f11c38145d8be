/*
 * Modbus function codes and exception codes, each pinned to an explicit numeric value.
 */
namespace ModBusCommunication
{
    public enum ModbusCommands
    {
        /// <summary>
        /// 0x04 and 0x10 match the standard Modbus read-input-registers and
        /// write-multiple-registers function codes.
        /// </summary>
        MODBUS_CMD_READINPUTREGISTERS = 0x04,
        MODBUS_CMD_PRESETMULTIPLEREGS = 0x10, //sets the values of one or more HOLDING registers.
        MODBUS_CMD_ID = 0x11,

        MODBUS_CMD_ERRORLOG = 0x1E,
        MODBUS_CMD_FLASH_VERSION1 = 0x20,
        MODBUS_CMD_DEVICEFWINFO = 0x21,
        MODBUS_CMD_MASSSTORAGE = 0x22,
        MODBUS_CMD_FLASH_VERSION2 = 0x23,
        MODBUS_CMD_FLASH_READBACK = 0x24,

        MODBUS_CMD_MODELSPECIFICPAGE = 0x69,
    };
    /// <summary>
    /// Values 0x01 to 0x08 follow the standard Modbus exception codes; zero is not a protocol
    /// exception and stands for success.
    /// </summary>
    public enum ModbusExceptions
    {
        MODBUS_ERR_SUCCESS = 0,
        MODBUS_ERR_ILLIGAL_FUNCTION = 0x01,
        MODBUS_ERR_ILLEGAL_DATA_ADDRESS = 0x02,
        MODBUS_ERR_ILLEGAL_DATA_VALUE = 0x03,
        MODBUS_ERR_SLAVE_DEVICE_FAILURE = 0x04,
        MODBUS_ERR_ACKNOWLEDGE = 0x05,
        MODBUS_ERR_SLAVE_DEVICE_BUSY = 0x06,
        MODBUS_ERR_NEGATIVE_ACKNOWLEDGE = 0x07,
        MODBUS_ERR_MEMORY_PARITY_ERROR = 0x08

    };
}
