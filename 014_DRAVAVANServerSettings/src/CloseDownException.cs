using System;

namespace DRAVAVAN.ServerSettings
{
	/// <summary>
	/// Reported by a transport's read thread when it ends because the transport closes down.
	/// </summary>
	public class CloseDownException : Exception
	{
		public CloseDownException() : base("Transport closed down")
		{
		}
	}
}
