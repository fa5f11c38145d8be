/*
 * The core byte transport: open and close, timed reads and writes on buffer slices, a BeginRead
 * and EndRead pair, and BeforeWrite and AfterRead hooks.
 */
using System;

namespace DRAVAVAN.ServerSettings
{
	public interface IOpcTransport : IDisposable, IEquatable<IOpcTransport>
	{
		bool IsOpen { get; }
		string ConnectionStatus { get; }
		void Open();
		void Close();
		void FlushRead();
		/// <summary>
		/// Because the buffer is passed by ref, an implementation may replace it.
		/// </summary>
		int Read(ref byte[] buffer, int offset, int max_length, int millisecondsTimeout, out DateTime source);
		int Write(byte[] buffer, int offset, int max_length);
		IAsyncResult BeginRead(ref byte[] buffer, int offset, int max_length);
		int EndRead(IAsyncResult result, out DateTime source);
		event DataEventHandler BeforeWrite;
		event DataEventHandler AfterRead;
		void DoSequence(Action<Object> sequence, Object args);

		int WaitingBytes { get; }
	}
}
