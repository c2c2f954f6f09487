// Stands in for Unity Analytics: each custom event is recorded in Analytics.events and printed.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
	public static class Analytics
	{
		public static readonly List<(string name, IDictionary<string, object> data)> events = new List<(string, IDictionary<string, object>)>();

		static Analytics()
		{
			Engine.Resetting += events.Clear;
		}

		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			events.Add((customEventName, eventData));
			System.Console.WriteLine("analytics: " + customEventName + " {" + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)) + "}");
		}
	}
}
