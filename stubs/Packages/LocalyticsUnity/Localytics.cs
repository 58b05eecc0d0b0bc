// Stand-in for the Localytics Unity SDK (LocalyticsUnity.Localytics): records tagged events and screens for the host to read.
using System.Collections.Generic;
using UnityEngine;

namespace LocalyticsUnity
{
	public static class Localytics
	{
		public static readonly List<KeyValuePair<string, Dictionary<string, string>>> Events = new List<KeyValuePair<string, Dictionary<string, string>>>();
		public static readonly List<string> Screens = new List<string>();

		static Localytics()
		{
			Host.OnReset += () =>
			{
				Events.Clear();
				Screens.Clear();
			};
		}

		public static void TagEvent(string eventName, Dictionary<string, string> attributes = null)
		{
			Events.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName, attributes == null ? new Dictionary<string, string>() : new Dictionary<string, string>(attributes)));
		}

		public static void TagScreen(string screen) { Screens.Add(screen); }
	}
}
