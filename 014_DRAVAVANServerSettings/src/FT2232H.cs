/*
 * Declares the libMPSSE.dll interface for I2C, SPI and GPIO over a USB channel and wraps one
 * channel handle per instance. An instance opens either I2C on channel 0 or SPI on channel 1,
 * first initialising the native library once per process, and only while it holds no handle; the
 * mode it opened in decides which close function Close uses. Reads and writes return a byte count,
 * -1 when not connected, or the negated FT_STATUS. GPIO calls rewrite the full direction and value
 * bytes from shadow fields, and a static WMI query lists the trailing parts of matching device
 * IDs.
 */
namespace FTDI
{
	public class FT2232H
	{
		/// <summary>
		/// Driver status codes numbered from FT_OK = 0; the wrapper methods return them either
		/// negated or as they are.
		/// </summary>
		public enum FT_STATUS
		{
			FT_OK,
			FT_INVALID_HANDLE,
			FT_DEVICE_NOT_FOUND,
			FT_DEVICE_NOT_OPENED,
			FT_IO_ERROR,
			FT_INSUFFICIENT_RESOURCES,
			FT_INVALID_PARAMETER,
			FT_INVALID_BAUD_RATE,
			FT_DEVICE_NOT_OPENED_FOR_ERASE,
			FT_DEVICE_NOT_OPENED_FOR_WRITE,
			FT_FAILED_TO_WRITE_DEVICE,
			FT_EEPROM_READ_FAILED,
			FT_EEPROM_WRITE_FAILED,
			FT_EEPROM_ERASE_FAILED,
			FT_EEPROM_NOT_PRESENT,
			FT_EEPROM_NOT_PROGRAMMED,
			FT_INVALID_ARGS,
			FT_NOT_SUPPORTED,
			FT_OTHER_ERROR,
			FT_DEVICE_LIST_NOT_READY
		}

		/// <summary>
		/// Bus clock in hertz; OpenI2C casts any uint to this type, so values outside the four
		/// named ones pass through unchanged.
		/// </summary>
		public enum I2C_CLOCKRATE : uint
		{
			I2C_CLOCK_STANDARD_MODE = 100000u,
			I2C_CLOCK_FAST_MODE = 400000u,
			I2C_CLOCK_FAST_MODE_PLUS = 1000000u,
			I2C_CLOCK_HIGH_SPEED_MODE = 3400000u
		}

		/// <summary>
		/// Bits 0-1 choose the SPI mode, bits 2-4 the chip-select line and bit 5 active-low; zero
		/// members such as MODE0 and CS_DBUS3 are defaults that add nothing when ORed. Example:
		/// OpenSPI's 0x20 means MODE0, chip select on DBUS3, active low.
		/// </summary>
		[System.Flags]
		public enum SPI_CONFIG_OPTIONS : uint
		{
			SPI_CONFIG_OPTION_MODE0 = 0u,
			SPI_CONFIG_OPTION_MODE1 = 1u,
			SPI_CONFIG_OPTION_MODE2 = 2u,
			SPI_CONFIG_OPTION_MODE3 = 3u,
			SPI_CONFIG_OPTION_CS_DBUS3 = 0u,
			SPI_CONFIG_OPTION_CS_DBUS4 = 4u,
			SPI_CONFIG_OPTION_CS_DBUS5 = 8u,
			SPI_CONFIG_OPTION_CS_DBUS6 = 0xCu,
			SPI_CONFIG_OPTION_CS_DBUS7 = 0x10u,
			SPI_CONFIG_OPTION_CS_ACTIVELOW = 0x20u
		}

		/// <summary>
		/// The ByValArray attributes make SerialNumber and Description inline arrays of 16 and 64
		/// elements, giving the struct a fixed layout for the GetChannelInfo calls.
		/// </summary>
		public struct FT_DEVICE_LIST_INFO_NODE
		{
			public uint Flags;

			public uint Type;

			public uint ID;

			public int LocId;

			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 16)]
			public char[] SerialNumber;

			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 64)]
			public char[] Description;

			public System.IntPtr ftHandle;
		}

		/// <summary>
		/// Passed by ref to I2C_InitChannel; OpenI2C sets latency 30 and options 0.
		/// </summary>
		public struct I2C_ChannelConfig
		{
			public I2C_CLOCKRATE ClockRate;

			public byte LatencyTimer;

			public uint Options;
		}

		/// <summary>
		/// Passed by ref to SPI_InitChannel; OpenSPI sets Pin to uint.MaxValue and leaves reserved
		/// at zero.
		/// </summary>
		public struct SPI_ChannelConfig
		{
			public uint ClockRate;

			public byte LatencyTimer;

			public SPI_CONFIG_OPTIONS configOptions;

			public uint Pin;

			public uint reserved;
		}

		/// <summary>
		/// Transfer option bits combined with OR; FAST_TRANSFER (48) is FAST_TRANSFER_BYTES (16) |
		/// FAST_TRANSFER_BITS (32), and ReadI2C and WriteI2C pass 1|2|16 = 19.
		/// </summary>
		public const uint I2C_TRANSFER_OPTIONS_START_BIT = 1u;

		public const uint I2C_TRANSFER_OPTIONS_STOP_BIT = 2u;

		private const uint I2C_TRANSFER_OPTIONS_BREAK_ON_NACK = 4u;

		public const uint I2C_TRANSFER_OPTIONS_NACK_LAST_BYTE = 8u;

		public const uint I2C_TRANSFER_OPTIONS_FAST_TRANSFER_BYTES = 16u;

		public const uint I2C_TRANSFER_OPTIONS_FAST_TRANSFER_BITS = 32u;

		public const uint I2C_TRANSFER_OPTIONS_FAST_TRANSFER = 48u;

		public const uint I2C_TRANSFER_OPTIONS_NO_ADDRESS = 64u;

		public const uint I2C_CMD_GETDEVICEID_RD = 249u;

		public const uint I2C_CMD_GETDEVICEID_WR = 248u;

		public const uint I2C_GIVE_ACK = 1u;

		public const uint I2C_GIVE_NACK = 0u;

		public const uint I2C_DISABLE_3PHASE_CLOCKING = 1u;

		public const uint I2C_ENABLE_DRIVE_ONLY_ZERO = 2u;

		/// <summary>
		/// SIZE_IN_BYTES is 0, so it only marks the absence of SIZE_IN_BITS; the SPI calls here
		/// pass 0|2|4 = 6.
		/// </summary>
		public const uint SPI_TRANSFER_OPTIONS_SIZE_IN_BYTES = 0u;

		public const uint SPI_TRANSFER_OPTIONS_SIZE_IN_BITS = 1u;

		public const uint SPI_TRANSFER_OPTIONS_CHIPSELECT_ENABLE = 2u;

		public const uint SPI_TRANSFER_OPTIONS_CHIPSELECT_DISABLE = 4u;

		/// <summary>
		/// Process-wide flag so Init_libMPSSE runs only once however many instances open channels;
		/// nothing here sets it back to false.
		/// </summary>
		private static bool g_lib_is_initialized = false;

		/// <summary>
		/// Handle of the single open channel; IntPtr.Zero means closed, and every operation checks
		/// it through IsConnected.
		/// </summary>
		private System.IntPtr m_handle_ptr;

		/// <summary>
		/// Shadow copies of the GPIO direction and output bytes; each GPIO write sends both whole
		/// bytes from these, and they are not reset by Close or a new open.
		/// </summary>
		private byte m_gpio_direction = 0;

		private byte m_gpio_value = 0;

		/// <summary>
		/// Records which protocol opened the handle so Close calls the matching close function; it
		/// starts true.
		/// </summary>
		private bool m_is_i2c_mode = true;

		public bool IsConnected
		{
			get
			{
				if (m_handle_ptr == System.IntPtr.Zero)
				{
					return false;
				}
				return true;
			}
		}

		/// <summary>
		/// Native cdecl entry points in libMPSSE.dll; the I2C_ and SPI_ sets mirror each other, and
		/// all but Init and Cleanup return FT_STATUS.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("libMPSSE.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
		public static extern FT_STATUS I2C_GetNumChannels(ref uint numChannels);

		[System.Runtime.InteropServices.DllImport("libMPSSE.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
		public static extern FT_STATUS I2C_GetChannelInfo(uint index, ref FT_DEVICE_LIST_INFO_NODE chanInfo);

		[System.Runtime.InteropServices.DllImport("libMPSSE.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
		public static extern FT_STATUS I2C_OpenChannel(uint index, ref System.IntPtr handle);

		[System.Runtime.InteropServices.DllImport("libMPSSE.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
		public static extern FT_STATUS I2C_InitChannel(System.IntPtr handle, ref I2C_ChannelConfig config);

		[System.Runtime.InteropServices.DllImport("libMPSSE.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
		public static extern FT_STATUS I2C_CloseChannel(System.IntPtr handle);

		[System.Runtime.InteropServices.DllImport("libMPSSE.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
		public static extern FT_STATUS I2C_DeviceRead(System.IntPtr handle, uint deviceAddress, uint sizeToTransfer, byte[] buffer, ref uint sizeTransfered, uint options);

		[System.Runtime.InteropServices.DllImport("libMPSSE.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
		public static extern FT_STATUS I2C_DeviceWrite(System.IntPtr handle, uint deviceAddress, uint sizeToTransfer, byte[] buffer, ref uint sizeTransfered, uint options);

		[System.Runtime.InteropServices.DllImport("libMPSSE.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
		public static extern FT_STATUS SPI_GetNumChannels(ref uint numChannels);

		[System.Runtime.InteropServices.DllImport("libMPSSE.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
		public static extern FT_STATUS SPI_GetChannelInfo(uint index, ref FT_DEVICE_LIST_INFO_NODE chanInfo);

		[System.Runtime.InteropServices.DllImport("libMPSSE.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
		public static extern FT_STATUS SPI_OpenChannel(uint index, ref System.IntPtr handle);

		[System.Runtime.InteropServices.DllImport("libMPSSE.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
		public static extern FT_STATUS SPI_InitChannel(System.IntPtr handle, ref SPI_ChannelConfig config);

		[System.Runtime.InteropServices.DllImport("libMPSSE.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
		public static extern FT_STATUS SPI_CloseChannel(System.IntPtr handle);

		[System.Runtime.InteropServices.DllImport("libMPSSE.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
		public static extern FT_STATUS SPI_Read(System.IntPtr handle, byte[] buffer, uint sizeToTransfer, ref uint sizeTransfered, uint options);

		[System.Runtime.InteropServices.DllImport("libMPSSE.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
		public static extern FT_STATUS SPI_Write(System.IntPtr handle, byte[] buffer, uint sizeToTransfer, ref uint sizeTransfered, uint options);

		[System.Runtime.InteropServices.DllImport("libMPSSE.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
		public static extern FT_STATUS SPI_ReadWrite(System.IntPtr handle, byte[] inBuffer, byte[] outBuffer, uint sizeToTransfer, ref uint sizeTransferred, uint transferOptions);

		[System.Runtime.InteropServices.DllImport("libMPSSE.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
		public static extern FT_STATUS SPI_IsBusy(System.IntPtr handle, ref bool state);

		[System.Runtime.InteropServices.DllImport("libMPSSE.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
		public static extern FT_STATUS SPI_ChangeCS(System.IntPtr handle, uint configOptions);

		[System.Runtime.InteropServices.DllImport("libMPSSE.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
		public static extern FT_STATUS SPI_ToggleCS(System.IntPtr handle, bool state);

		/// <summary>
		/// These GPIO calls take the whole direction and value bytes at once, not a single pin.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("libMPSSE.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
		public static extern FT_STATUS FT_WriteGPIO(System.IntPtr handler, byte dir, byte value);

		[System.Runtime.InteropServices.DllImport("libMPSSE.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
		public static extern FT_STATUS FT_ReadGPIO(System.IntPtr handler, ref byte value);

		[System.Runtime.InteropServices.DllImport("libMPSSE.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
		public static extern void Init_libMPSSE();

		[System.Runtime.InteropServices.DllImport("libMPSSE.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
		public static extern void Cleanup_libMPSSE();

		/// <summary>
		/// Called by both open methods before they query the channel count.
		/// </summary>
		private static void InitLib()
		{
			if (!g_lib_is_initialized)
			{
				g_lib_is_initialized = true;
				Init_libMPSSE();
			}
		}

		/// <summary>
		/// Returns 0 on success and -1 on any failure, including when a channel is already open.
		/// </summary>
		public int OpenI2C(uint clockrate)
		{
			uint numChannels = 0u;
			FT_STATUS status = FT_STATUS.FT_OK;
			if (IsConnected)
			{
				return -1;
			}
			InitLib();
			// The status of the count query is ignored; only a zero count stops the open.
			status = I2C_GetNumChannels(ref numChannels);
			if (numChannels == 0)
			{
				return -1;
			}
			m_is_i2c_mode = true;
			m_handle_ptr = System.IntPtr.Zero;
			// I2C always uses channel index 0.
			status = I2C_OpenChannel(0u, ref m_handle_ptr);
			if (status != 0)
			{
				// Closes the possibly half-opened handle before clearing it, so a failed open
				// leaves the instance disconnected and able to open again.
				I2C_CloseChannel(m_handle_ptr);
				m_handle_ptr = System.IntPtr.Zero;
				return -1;
			}
			I2C_ChannelConfig config = default(I2C_ChannelConfig);
			// Example: a clockrate of 400000 becomes I2C_CLOCK_FAST_MODE.
			config.ClockRate = (I2C_CLOCKRATE)clockrate;
			config.LatencyTimer = 30;
			config.Options = 0u;
			status = I2C_InitChannel(m_handle_ptr, ref config);
			if (status != 0)
			{
				I2C_CloseChannel(m_handle_ptr);
				m_handle_ptr = System.IntPtr.Zero;
				return -1;
			}
			return 0;
		}

		/// <summary>
		/// Returns the number of bytes read, -1 when not connected, or the negated status, such as
		/// -4 for FT_IO_ERROR; -1 is also what FT_INVALID_HANDLE negates to.
		/// </summary>
		public int ReadI2C(uint deviceAddress, byte[] buffer, int sizeToTransfer)
		{
			FT_STATUS status = FT_STATUS.FT_OK;
			uint sizeTransfered = 0u;
			if (!IsConnected)
			{
				return -1;
			}
			// Start and stop bits with fast transfer of bytes, so each call is one
			// complete bus transaction.
			status = I2C_DeviceRead(m_handle_ptr, deviceAddress, (uint)sizeToTransfer, buffer, ref sizeTransfered, I2C_TRANSFER_OPTIONS_START_BIT | I2C_TRANSFER_OPTIONS_STOP_BIT | I2C_TRANSFER_OPTIONS_FAST_TRANSFER_BYTES);
			if (status != 0)
			{
				return -(int)status;
			}
			// Caps the reported count at the request: a reported 8 for a request of 6 returns 6.
			return (int)((sizeTransfered > sizeToTransfer) ? ((uint)sizeToTransfer) : sizeTransfered);
		}

		public int WriteI2C(uint deviceAddress, byte[] buffer, int sizeToTransfer)
		{
			FT_STATUS status = FT_STATUS.FT_OK;
			uint sizeTransfered = 0u;
			if (!IsConnected)
			{
				return -1;
			}
			// Uses the same options as ReadI2C, but returns the driver's count without a cap.
			status = I2C_DeviceWrite(m_handle_ptr, deviceAddress, (uint)sizeToTransfer, buffer, ref sizeTransfered, I2C_TRANSFER_OPTIONS_START_BIT | I2C_TRANSFER_OPTIONS_STOP_BIT | I2C_TRANSFER_OPTIONS_FAST_TRANSFER_BYTES);
			if (status != 0)
			{
				return -(int)status;
			}
			return (int)sizeTransfered;
		}

		/// <summary>
		/// SPI counterpart of OpenI2C with the same 0 or -1 results; the config is filled before
		/// the connected check but only used after it.
		/// </summary>
		public int OpenSPI(uint clockrate)
		{
			FT_STATUS status = FT_STATUS.FT_OK;
			SPI_ChannelConfig config = default(SPI_ChannelConfig);
			uint numChannels = 0u;
			// byte.MaxValue, 255, is the largest value the byte latency field can hold.
			byte latencyTimer = byte.MaxValue;
			config.ClockRate = clockrate;
			config.LatencyTimer = latencyTimer;
			config.configOptions = SPI_CONFIG_OPTIONS.SPI_CONFIG_OPTION_CS_ACTIVELOW;
			config.Pin = uint.MaxValue;
			if (IsConnected)
			{
				return -1;
			}
			InitLib();
			status = SPI_GetNumChannels(ref numChannels);
			if (numChannels == 0)
			{
				return -1;
			}
			m_handle_ptr = System.IntPtr.Zero;
			// Set before opening so that Close takes the SPI path for this handle.
			m_is_i2c_mode = false;
			// SPI opens channel index 1, while I2C uses index 0.
			status = SPI_OpenChannel(1u, ref m_handle_ptr);
			if (status != 0)
			{
				SPI_CloseChannel(m_handle_ptr);
				m_handle_ptr = System.IntPtr.Zero;
				return -1;
			}
			status = SPI_InitChannel(m_handle_ptr, ref config);
			if (status != 0)
			{
				SPI_CloseChannel(m_handle_ptr);
				m_handle_ptr = System.IntPtr.Zero;
				return -1;
			}
			return 0;
		}

		public int WriteSPI(byte[] buffer, uint sizeToTransfer)
		{
			FT_STATUS status = FT_STATUS.FT_OK;
			uint sizeTransfered = 0u;
			if (!IsConnected)
			{
				return -1;
			}
			// Chip select enabled and disabled, with sizes in bytes, so chip
			// select wraps each whole call.
			status = SPI_Write(m_handle_ptr, buffer, sizeToTransfer, ref sizeTransfered, SPI_TRANSFER_OPTIONS_SIZE_IN_BYTES | SPI_TRANSFER_OPTIONS_CHIPSELECT_ENABLE | SPI_TRANSFER_OPTIONS_CHIPSELECT_DISABLE);
			if (status != 0)
			{
				return -(int)status;
			}
			return (int)sizeTransfered;
		}

		/// <summary>
		/// Reads sizeToTransfer bytes into buffer with chip select wrapping the call, as in
		/// WriteSPI; returns the count, -1 or the negated status.
		/// </summary>
		public int ReadSPI(byte[] buffer, uint sizeToTransfer)
		{
			FT_STATUS status = FT_STATUS.FT_OK;
			uint sizeTransfered = 0u;
			if (!IsConnected)
			{
				return -1;
			}
			status = SPI_Read(m_handle_ptr, buffer, sizeToTransfer, ref sizeTransfered, SPI_TRANSFER_OPTIONS_SIZE_IN_BYTES | SPI_TRANSFER_OPTIONS_CHIPSELECT_ENABLE | SPI_TRANSFER_OPTIONS_CHIPSELECT_DISABLE);
			if (status != 0)
			{
				return -(int)status;
			}
			return (int)sizeTransfered;
		}

		/// <summary>
		/// A dir of 1 sets the pin's direction bit and any other value clears it; the pin's output
		/// bit is cleared too, so a pin switched to output starts low. Example, pin 3 with dir 1:
		/// direction |= 0x08 and value &amp;= 0xF7. Returns the FT_STATUS as a non-negative int, or
		/// -1 when not connected.
		/// </summary>
		public int SetGPIOdir(byte pin, byte dir)
		{
			if (!IsConnected)
			{
				return -1;
			}
			if (dir == 1)
			{
				// Pins 8 to 31 shift past the byte and the cast drops the bit, leaving both bytes
				// unchanged; C# masks the shift count to five bits, so pin 32 acts on pin 0.
				m_gpio_direction |= (byte)(1 << (int)pin);
			}
			else
			{
				m_gpio_direction &= (byte)(~(1 << (int)pin));
			}
			FT_STATUS status = FT_STATUS.FT_OK;
			m_gpio_value &= (byte)(~(1 << (int)pin));
			status = FT_WriteGPIO(m_handle_ptr, m_gpio_direction, m_gpio_value);
			return (int)status;
		}

		/// <summary>
		/// Sets one output bit and sends both shadow bytes, so the other pins keep their shadowed
		/// states.
		/// </summary>
		public int SetGPIO(byte pin)
		{
			if (!IsConnected)
			{
				return -1;
			}
			m_gpio_value |= (byte)(1 << (int)pin);
			FT_STATUS status = FT_STATUS.FT_OK;
			status = FT_WriteGPIO(m_handle_ptr, m_gpio_direction, m_gpio_value);
			return (int)status;
		}

		public int ClearGPIO(byte pin)
		{
			if (!IsConnected)
			{
				return -1;
			}
			m_gpio_value &= (byte)(~(1 << (int)pin));
			FT_STATUS status = FT_STATUS.FT_OK;
			status = FT_WriteGPIO(m_handle_ptr, m_gpio_direction, m_gpio_value);
			return (int)status;
		}

		/// <summary>
		/// Reads the live pin byte into value; the shadow bytes are not updated from it.
		/// </summary>
		public int ReadGPIO(ref byte value)
		{
			if (!IsConnected)
			{
				return -1;
			}
			FT_STATUS status = FT_STATUS.FT_OK;
			status = FT_ReadGPIO(m_handle_ptr, ref value);
			return (int)status;
		}

		/// <summary>
		/// Chooses the close function by m_is_i2c_mode, ignores its status and any exception, and
		/// always clears the handle afterwards.
		/// </summary>
		public void Close()
		{
			if (IsConnected)
			{
				try
				{
					FT_STATUS status = FT_STATUS.FT_OK;
					status = ((!m_is_i2c_mode) ? SPI_CloseChannel(m_handle_ptr) : I2C_CloseChannel(m_handle_ptr));
				}
				catch (System.Exception)
				{
				}
				m_handle_ptr = System.IntPtr.Zero;
			}
		}

		/// <summary>
		/// Static and independent of any open handle: queries WMI for Win32_PnPEntity devices whose
		/// service is FTDIBUS and returns the text after the fixed DeviceID prefix, so the prefix
		/// followed by ABC123 gives ABC123. IDs with any other prefix are skipped, and no match
		/// gives an empty array.
		/// </summary>
		public static string[] GetFtdiPorts()
		{
			System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
			System.Management.ManagementObjectSearcher managementObjectSearcher = new System.Management.ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity WHERE Service = 'FTDIBUS'");
			foreach (System.Management.ManagementObject item in managementObjectSearcher.Get())
			{
				string text = item["DeviceID"].ToString();
				if (!string.IsNullOrEmpty(text) && text.StartsWith("USB\\VID_0403&PID_6010&MI_00\\"))
				{
					list.Add(text.Substring("USB\\VID_0403&PID_6010&MI_00\\".Length));
				}
			}
			return list.ToArray();
		}
	}
}
