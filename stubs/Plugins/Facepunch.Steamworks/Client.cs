// Stand-in for Facepunch.Steamworks' Config and Client (outside library): the stand-in is the Steam
// client the game runs under. Its language is a setting, StandInLanguage (default "english").
using System;

namespace Facepunch.Steamworks
{
	public static partial class Config
	{
		/// <summary>Picks the native library for the platform; the stand-in has none to pick.</summary>
		public static void ForUnity(string platform)
		{
		}
	}

	public partial class Client : IDisposable
	{
		/// <summary>The game language the user chose in Steam; tests may set it.</summary>
		public static string StandInLanguage = "english";

		public static Client Instance { get; private set; }

		public readonly uint AppId;
		public readonly Achievements Achievements;
		public readonly Stats Stats = new Stats();

		public Client(uint appId)
		{
			AppId = appId;
			Achievements = new Achievements(this);
			Instance = this;
		}

		/// <summary>True when the game was not started by Steam and must be relaunched through it;
		/// the game runs under the stand-in client, so never.</summary>
		public static bool RestartIfNecessary(uint appId)
		{
			return false;
		}

		public string CurrentLanguage { get { return StandInLanguage; } }

		/// <summary>Runs pending Steam callbacks; the stand-in answers every call at once, so none wait.</summary>
		public void Update()
		{
		}

		public void Dispose()
		{
			if (Instance == this) Instance = null;
		}

		internal static void ResetInternal()
		{
			StandInLanguage = "english";
			Instance = null;
		}
	}
}
