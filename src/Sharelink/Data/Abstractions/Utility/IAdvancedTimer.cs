/*
 * Contract for a disposable timer that raises Elapsed. Start defaults to an interval of 5000 with
 * auto-reset on.
 */
using System;

namespace Sharelink.Data.Abstractions.Utility
{
	public delegate void ElapsedTimeEventHandler(object sender, ElapsedTimeEventArgs e);

	public interface IAdvancedTimer : IDisposable
	{
		void Close();
		void Start(double interval = 5000, bool autoReset = true);
		void Stop();

		double Interval { get; }
		bool AutoReset { get; }
		bool Enabled { get; }

		event ElapsedTimeEventHandler Elapsed;
	}
}
