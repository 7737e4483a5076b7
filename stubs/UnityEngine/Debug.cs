// Stand-in for the engine's Debug: each log call writes one line to standard output.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		static readonly object gate = new object();

		/// <summary>
		/// Every level prints alike here, unlike Unity, which marks warnings and errors.
		/// </summary>
		public static void Log(object message) { Write(message); }
		public static void LogWarning(object message) { Write(message); }
		public static void LogError(object message) { Write(message); }
		public static void LogError(object message, Object context) { Write(message); }
		public static void LogException(Exception exception) { Write(exception.ToString().Replace(Environment.NewLine, " | ")); }

		static void Write(object message)
		{
			string line = message == null ? "Null" : message.ToString();
			lock (gate)
			{
				Console.Out.WriteLine(line);
				Console.Out.Flush();
			}
		}
	}
}
