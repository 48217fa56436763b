// Stand-in for the Unity Analytics service: custom events are printed to the host output instead of being sent.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
	public static class Analytics
	{
		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			string data = eventData == null ? "" : string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value));
			Host.Output.WriteLine("Analytics: " + customEventName + " {" + data + "}");
		}
	}
}
