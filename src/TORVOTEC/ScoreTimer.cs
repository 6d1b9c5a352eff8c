// The game's score timer (src/ calls it, the first commit holds no definition): milliseconds on a monotonic clock.
using System.Diagnostics;

namespace TORVOTEC
{
	public static class ScoreTimer
	{
		static long StartupTimestamp = Stopwatch.GetTimestamp();
		/// Milliseconds since start-up (or the last ResetStartupTime).
		public static long GetMsTime() { return (long)Stopwatch.GetElapsedTime(StartupTimestamp).TotalMilliseconds; }
		public static long GetTimeIntervalue(long now, long before) { return now - before; }
		public static void ResetStartupTime() { StartupTimestamp = Stopwatch.GetTimestamp(); }
	}
}
