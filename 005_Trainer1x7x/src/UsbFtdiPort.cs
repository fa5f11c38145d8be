/*
 * Exposes one USB serial device, reached through the Ftdi calls, as a byte stream with a
 * data-arrival event. Open connects by serial string if one was given, else by index, then applies
 * baud, data, flow and timeout settings, and closes the handle if any of them fails. It then binds
 * an AutoResetEvent to the driver and starts a background thread that raises DataReceived on each
 * signal; Read also waits on that same event. Read and Write report failures as negative codes
 * instead of throwing, and Close stops the thread before it releases the handle.
 */
using System;
using System.IO;
using System.Threading;
using DRAVAVAN;

namespace Trainer1x7x
{
	public class UsbFtdiPort : IDisposable
	{
		private Thread m_eventThread;

		private AutoResetEvent m_event;

		private string m_serial = null;

		/// <summary>
		/// -1 marks that no index was given; Open needs either this or a non-empty serial.
		/// </summary>
		private int m_index = -1;

		private IntPtr m_handle = IntPtr.Zero;

		private uint m_baud = 3000000u;

		private bool IsHandleOpen => m_handle != IntPtr.Zero;

		public event EventHandler DataReceived;

		public UsbFtdiPort(string usb_serial, int buad = 3000000)
		{
			m_serial = usb_serial;
			m_baud = (uint)buad;
		}

		public UsbFtdiPort(int index, int buad = 3000000)
		{
			m_index = index;
			m_baud = (uint)buad;
		}

		public void Open()
		{
			if (string.IsNullOrEmpty(m_serial) && m_index == -1)
			{
				throw new ArgumentException("Serial and index is invalid");
			}
			Ftdi.FT_STATUS status;
			if (!string.IsNullOrEmpty(m_serial))
			{
				if ((status = Ftdi.FT_OpenEx(m_serial, 1u, ref m_handle)) != 0)
				{
					m_handle = IntPtr.Zero;
					throw new IOException("Couldn't open usb serial : " + m_serial + ", err: " + status);
				}
			}
			else if ((status = Ftdi.FT_Open((uint)m_index, ref m_handle)) != 0)
			{
				m_handle = IntPtr.Zero;
				throw new IOException("Couldn't open usb serial : " + m_serial + ", err: " + status);
			}
			status = Ftdi.FT_SetBaudRate(m_handle, m_baud);
			if (status != 0)
			{
				Close();
				throw new IOException("Couldn't set usb buad, err: " + status);
			}
			status = Ftdi.FT_SetDataCharacteristics(m_handle, 8, 0, 0);
			if (status != 0)
			{
				Close();
				throw new IOException("Couldn't set usb init, err: " + status);
			}
			status = Ftdi.FT_SetFlowControl(m_handle, 0, 0, 0);
			if (status != 0)
			{
				Close();
				throw new IOException("Couldn't set usb flow, err: " + status);
			}
			status = Ftdi.FT_SetTimeouts(m_handle, 0u, 0u);
			if (status != 0)
			{
				Close();
				throw new IOException("Couldn't set usb timeout, err: " + status);
			}
			m_event = new AutoResetEvent(initialState: false);
			status = Ftdi.FT_SetEventNotification(m_handle, 1u, m_event.SafeWaitHandle);
			m_eventThread = new Thread(EventThread);
			m_eventThread.IsBackground = true;
			m_eventThread.Start();
		}

		private void EventThread(object args)
		{
			// Keeps a local reference because Close sets m_event to null, so the loop stays on the
			// same event object after that.
			AutoResetEvent ev = m_event;
			while (true)
			{
				ev.WaitOne();
				// Close clears m_eventThread before it signals, so the wake-up it causes ends the
				// loop instead of raising DataReceived.
				if (m_eventThread == null)
				{
					break;
				}
				if (DataReceived != null)
				{
					// Handlers run on this background thread, not the UI thread, and receive null
					// event arguments.
					DataReceived(this, null);
				}
			}
		}

		public void Close()
		{
			if (IsHandleOpen)
			{
				try
				{
					// The thread field is cleared before Set so that the woken thread sees null
					// and exits; with the order swapped, it could raise DataReceived once more and
					// go back to waiting.
					m_eventThread = null;
					if (m_event != null)
					{
						m_event.Set();
					}
					m_event = null;
					Ftdi.FT_Close(m_handle);
				}
				catch (Exception)
				{
				}
				// Cleared even if closing threw, so IsHandleOpen reports closed and later calls
				// return early.
				m_handle = IntPtr.Zero;
			}
		}

		public void FlushRead()
		{
			if (!IsHandleOpen)
			{
				return;
			}
			try
			{
				Ftdi.FT_Purge(m_handle, 1u);
			}
			catch (Exception)
			{
			}
		}

		public int BytesToRead
		{
			get
			{
				if (!IsHandleOpen)
				{
					return 0;
				}
				uint dwRxBytes = 0u;
				// A failed queue query reports 0 rather than an error, so callers treat it as an
				// empty queue.
				if (Ftdi.FT_GetQueueStatus(m_handle, ref dwRxBytes) != 0)
				{
					return 0;
				}
				return (int)dwRxBytes;
			}
		}

		/// <summary>
		/// Returns the byte count, or -2 when closed, -138 when no data arrives in time, -5 when
		/// the driver read fails and -14 on an exception. Example: with 10 bytes queued and length
		/// 4, it reads 4 at once without waiting.
		/// </summary>
		public int Read(byte[] buffer, int length, int timeout)
		{
			try
			{
				uint bytes_read = 0u;
				if (!IsHandleOpen)
				{
					return -2;
				}
				// A zero timeout means poll only: with nothing queued it returns at once instead
				// of waiting.
				if (timeout == 0 && BytesToRead <= 0)
				{
					return -138;
				}
				if (BytesToRead > 0)
				{
					if (Ftdi.FT_Read(m_handle, buffer, (uint)Math.Min(BytesToRead, length), ref bytes_read) != 0)
					{
						return -5;
					}
					return (int)bytes_read;
				}
				// Waits up to timeout milliseconds on the event the background thread also waits
				// on, then reads what is queued, capped at length.
				if (!m_event.WaitOne(timeout))
				{
					return -138;
				}
				if (Ftdi.FT_Read(m_handle, buffer, (uint)Math.Min(BytesToRead, length), ref bytes_read) != 0)
				{
					return -5;
				}
				return (int)bytes_read;
			}
			catch (Exception)
			{
				return -14;
			}
		}

		public int Write(byte[] buffer, int length)
		{
			try
			{
				uint bytes_written = 0u;
				if (!IsHandleOpen)
				{
					return -2;
				}
				if (Ftdi.FT_Write(m_handle, buffer, length, ref bytes_written) != 0)
				{
					return -5;
				}
				return (int)bytes_written;
			}
			catch (Exception)
			{
				return -14;
			}
		}

		/// <summary>
		/// Only calls FlushRead and swallows any error from it.
		/// </summary>
		public void Flush()
		{
			try
			{
				FlushRead();
			}
			catch (Exception)
			{
			}
		}

		public void Dispose()
		{
			Close();
		}
	}
}
