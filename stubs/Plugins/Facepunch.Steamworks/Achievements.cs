// Stand-in for Facepunch.Steamworks' Achievements, Achievement and Stats (outside library): the
// client keeps every achievement triggered.
using System.Collections.Generic;

namespace Facepunch.Steamworks
{
	public partial class Achievements
	{
		private readonly Client m_Client;
		private readonly List<Achievement> m_All = new List<Achievement>();

		public Achievements(Client client)
		{
			m_Client = client;
		}

		public Achievement Find(string identifier)
		{
			return m_All.Find(a => a.Id == identifier);
		}

		/// <summary>Unlocks the achievement; apply stores the stats at once.</summary>
		public bool Trigger(string identifier, bool apply = true)
		{
			Achievement achievement = Find(identifier);
			if (achievement == null)
			{
				achievement = new Achievement(identifier);
				m_All.Add(achievement);
			}
			achievement.State = true;
			if (apply)
			{
				m_Client.Stats.StoreStats();
			}
			return true;
		}
	}

	public partial class Achievement
	{
		public readonly string Id;
		public bool State { get; internal set; }

		public Achievement(string id)
		{
			Id = id;
		}
	}

	public partial class Stats
	{
		/// <summary>Sends the stats and achievements to Steam; the stand-in keeps them already.</summary>
		public bool StoreStats()
		{
			return true;
		}
	}
}
