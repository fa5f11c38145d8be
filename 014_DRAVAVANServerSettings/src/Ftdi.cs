using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace DRAVAVAN
{
    /// <summary>
    /// The binding to FTDI's D2XX driver (ftd2xx.dll on Windows, libftd2xx.so elsewhere). Every
    /// call returns FT_OK (0) on success.
    /// </summary>
    public static class Ftdi
    {
        private const string D2XX = "ftd2xx";

        /// <summary>
        /// The driver's status codes by position; FT_OK must stay 0.
        /// </summary>
        public enum FT_STATUS : uint
        {
            FT_OK,
            FT_INVALID_HANDLE,
            FT_DEVICE_NOT_FOUND,
            FT_DEVICE_NOT_OPENED,
            FT_IO_ERROR,
            FT_INSUFFICIENT_RESOURCES,
            FT_INVALID_PARAMETER,
            FT_INVALID_BAUD_RATE,
        }

        [DllImport(D2XX)]
        public static extern FT_STATUS FT_Open(uint index, ref IntPtr ftHandle);

        /// <summary>
        /// flags 1 opens the adapter whose serial number is arg.
        /// </summary>
        [DllImport(D2XX)]
        public static extern FT_STATUS FT_OpenEx(string arg, uint flags, ref IntPtr ftHandle);

        [DllImport(D2XX)]
        public static extern FT_STATUS FT_Close(IntPtr ftHandle);

        [DllImport(D2XX)]
        public static extern FT_STATUS FT_SetBaudRate(IntPtr ftHandle, uint baudRate);

        [DllImport(D2XX)]
        public static extern FT_STATUS FT_SetDataCharacteristics(IntPtr ftHandle, byte wordLength, byte stopBits, byte parity);

        [DllImport(D2XX)]
        public static extern FT_STATUS FT_SetFlowControl(IntPtr ftHandle, ushort flowControl, byte xon, byte xoff);

        [DllImport(D2XX)]
        public static extern FT_STATUS FT_SetTimeouts(IntPtr ftHandle, uint readTimeout, uint writeTimeout);

        /// <summary>
        /// The driver sets hEvent when an event of mask arrives (1: received characters).
        /// </summary>
        [DllImport(D2XX)]
        public static extern FT_STATUS FT_SetEventNotification(IntPtr ftHandle, uint mask, SafeWaitHandle hEvent);

        /// <summary>
        /// mask 1 purges the receive queue, 2 the transmit queue.
        /// </summary>
        [DllImport(D2XX)]
        public static extern FT_STATUS FT_Purge(IntPtr ftHandle, uint mask);

        [DllImport(D2XX)]
        public static extern FT_STATUS FT_GetQueueStatus(IntPtr ftHandle, ref uint rxBytes);

        [DllImport(D2XX)]
        public static extern FT_STATUS FT_Read(IntPtr ftHandle, byte[] buffer, uint bytesToRead, ref uint bytesReturned);

        [DllImport(D2XX)]
        public static extern FT_STATUS FT_Write(IntPtr ftHandle, byte[] buffer, int bytesToWrite, ref uint bytesWritten);

        [DllImport(D2XX)]
        private static extern FT_STATUS FT_CreateDeviceInfoList(ref uint numDevs);

        [DllImport(D2XX)]
        private static extern FT_STATUS FT_GetDeviceInfoDetail(uint index, ref uint flags, ref uint type, ref uint id, ref uint locId,
            byte[] serialNumber, byte[] description, ref IntPtr ftHandle);

        /// <summary>
        /// The serial numbers of the adapters the driver lists; throws when the driver is missing.
        /// </summary>
        public static string[] GetFtdiPortsNative()
        {
            uint count = 0;
            if (FT_CreateDeviceInfoList(ref count) != FT_STATUS.FT_OK)
                return new string[0];
            List<string> ports = new List<string>();
            for (uint i = 0; i < count; i++)
            {
                uint flags = 0, type = 0, id = 0, locId = 0;
                byte[] serial = new byte[16];
                byte[] description = new byte[64];
                IntPtr handle = IntPtr.Zero;
                if (FT_GetDeviceInfoDetail(i, ref flags, ref type, ref id, ref locId, serial, description, ref handle) == FT_STATUS.FT_OK)
                    ports.Add(System.Text.Encoding.ASCII.GetString(serial).TrimEnd('\0'));
            }
            return ports.ToArray();
        }

        /// <summary>
        /// The serial numbers of the interface-0 FTDI adapters that Windows' device manager lists.
        /// </summary>
        public static string[] GetFtdiPortsWindows()
        {
            return FTDI.FT2232H.GetFtdiPorts();
        }
    }
}
