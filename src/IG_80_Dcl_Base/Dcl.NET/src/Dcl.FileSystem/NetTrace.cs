using System.Diagnostics;

namespace DRAVEVIO.Robotics.Dcl
{
	/// <summary>
	/// Writes trace lines of Dcl to System.Diagnostics trace.
	/// </summary>
	public static class NetTrace
	{
		/// <summary>
		/// Writes a trace line.
		/// </summary>
		/// <param name="message">The text.</param>
		public static void Write(string message)
		{
			Trace.Write(message);
		}

		/// <summary>
		/// Writes a formatted trace line.
		/// </summary>
		/// <param name="format">Format string.</param>
		/// <param name="args">Format arguments.</param>
		public static void Write(string format, params object[] args)
		{
			Trace.Write(string.Format(format, args));
		}
	}
}
