// Stand-in for Steamworks.NET (the Steam client API). Not the real Steam: the launch check
// always refuses, as Steam does for a copy that was not started through it, and user stats are
// kept in this process's memory; nothing leaves the machine.
using System.Collections.Generic;

namespace Steamworks
{
	public struct AppId_t
	{
		public uint m_AppId;

		public AppId_t(uint value)
		{
			m_AppId = value;
		}
	}

	public static class SteamAPI
	{
		/// <summary>True means "quit: the game must be started through Steam". Always true here.</summary>
		public static bool RestartAppIfNecessary(AppId_t unOwnAppID)
		{
			return true;
		}
	}

	public static class SteamUserStats
	{
		static readonly Dictionary<string, int> stats = new Dictionary<string, int>();

		public static bool GetStat(string pchName, out int pData)
		{
			return stats.TryGetValue(pchName, out pData) || (pData = 0) == 0;
		}

		public static bool SetStat(string pchName, int nData)
		{
			stats[pchName] = nData;
			return true;
		}

		public static bool StoreStats()
		{
			return true;
		}
	}
}
