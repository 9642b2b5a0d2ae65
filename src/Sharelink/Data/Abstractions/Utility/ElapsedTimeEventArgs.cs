using System;

namespace Sharelink.Data.Abstractions.Utility
{
	/// <summary>
	/// Carries the time at which a timer fired.
	/// </summary>
	public class ElapsedTimeEventArgs : System.EventArgs
	{
		public ElapsedTimeEventArgs(DateTime signalTime)
		{
			SignalTime = signalTime;
		}

		public DateTime SignalTime { get; }
	}
}
