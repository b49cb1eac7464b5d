// Stand-in for Firebase Analytics (Firebase.Analytics): nothing is sent anywhere; each event is
// written to the log (UnityEngine.Debug.Log) with its parameters, e.g.
// "FirebaseAnalytics: level_up (level=3)".
using System.Globalization;
using System.Text;
using UnityEngine;

namespace Firebase.Analytics
{
	public static class FirebaseAnalytics
	{
		public static void LogEvent(string name) { Write(name, null); }
		public static void LogEvent(string name, string parameterName, string parameterValue) { Write(name, new[] { new Parameter(parameterName, parameterValue) }); }
		public static void LogEvent(string name, string parameterName, int parameterValue) { Write(name, new[] { new Parameter(parameterName, parameterValue) }); }
		public static void LogEvent(string name, string parameterName, long parameterValue) { Write(name, new[] { new Parameter(parameterName, parameterValue) }); }
		public static void LogEvent(string name, string parameterName, double parameterValue) { Write(name, new[] { new Parameter(parameterName, parameterValue) }); }
		public static void LogEvent(string name, params Parameter[] parameters) { Write(name, parameters); }

		static void Write(string name, Parameter[] parameters)
		{
			StringBuilder sb = new StringBuilder("FirebaseAnalytics: ").Append(name);
			if (parameters != null && parameters.Length > 0)
			{
				sb.Append(" (");
				for (int i = 0; i < parameters.Length; i++)
				{
					if (i > 0) sb.Append(", ");
					if (parameters[i] == null) { sb.Append("null"); continue; }
					sb.Append(parameters[i].Name).Append('=').Append(parameters[i].Text);
				}
				sb.Append(')');
			}
			Debug.Log(sb.ToString());
		}
	}

	/// <summary>One named value of an event: text, a whole number or a fraction.</summary>
	public sealed class Parameter
	{
		internal readonly string Name;
		internal readonly string Text;
		public Parameter(string parameterName, string parameterValue) { Name = parameterName; Text = parameterValue ?? ""; }
		public Parameter(string parameterName, long parameterValue) { Name = parameterName; Text = parameterValue.ToString(CultureInfo.InvariantCulture); }
		public Parameter(string parameterName, double parameterValue) { Name = parameterName; Text = parameterValue.ToString("R", CultureInfo.InvariantCulture); }
	}
}
