using System.Diagnostics;

namespace ZALLETIA.CrimeAnalyst.Core.SMRouting
{
	/// <summary>
	/// Trace messages of the routing wrapper, written to the diagnostics trace.
	/// </summary>
	public static class CommandEvents
	{
		public const string ERROR_MESSAGE = "ERROR_MESSAGE";

		public static void Raise(string eventName, object sender, string message)
		{
			Trace.WriteLine(eventName + ": " + message);
		}
	}
}
