/*
 * Public one-time entry point that extracts embedded dependencies and starts the App Center
 * crash-report consent flow.
 */
namespace AppTelemetry
{
	using System;
	using System.Diagnostics;
	using System.Threading;
	using System.Threading.Tasks;

	public static class CrashReporter
	{
		private static int _startCount;

		public static Task<bool> Start(string appSecret)
		{
			// The atomic 0-to-1 swap lets exactly one call through; every later or concurrent call
			// throws.
			if (Interlocked.CompareExchange(ref _startCount, 1, 0) != 0)
			{
				throw new InvalidOperationException("Already started.");
			}

			try
			{
				EmbeddedAssemblies.Extract();
				return AppCenterCrashReporter.Start(appSecret);
			}
			catch (Exception e)
			{
				Trace.TraceError("Couldn't start crash reporter: " + e.Message);
				// Setup failures come back as a faulted task, not a throw.
				return Task.FromException<bool>(e);
			}
		}
	}
}
