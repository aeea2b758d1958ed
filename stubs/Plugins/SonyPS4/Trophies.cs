// Stand-in for Sony's PS4 NP Trophies (outside code): the trophy pack must be registered after the
// toolkit starts; trophies unlocked are kept in StandInUnlocked.
using System.Collections.Generic;

namespace Sony.NP
{
	public static partial class Trophies
	{
		/// <summary>Ids of the trophies unlocked so far.</summary>
		public static List<int> StandInUnlocked = new List<int>();

		internal static bool s_Registered;

		// Error answers, as negative ints like Sony's codes.
		private const int NotInitialized = -1;
		private const int NotRegistered = -2;

		public static int RegisterTrophyPack(RegisterTrophyPackRequest request, Core.EmptyResponse response)
		{
			s_Registered = Main.s_Initialized;
			response.m_ReturnCode = s_Registered ? 0 : NotInitialized;
			return Main.Answer(request.Async, FunctionTypes.TrophiesRegisterTrophyPack, response);
		}

		public static int UnlockTrophy(UnlockTrophyRequest request, Core.EmptyResponse response)
		{
			response.m_ReturnCode = s_Registered ? 0 : NotRegistered;
			if (s_Registered && !StandInUnlocked.Contains(request.TrophyId))
			{
				StandInUnlocked.Add(request.TrophyId);
			}
			return Main.Answer(request.Async, FunctionTypes.TrophiesUnlockTrophy, response);
		}

		public partial class RegisterTrophyPackRequest
		{
			public bool Async;
			public int UserId;
		}

		public partial class UnlockTrophyRequest
		{
			public bool Async;
			public int UserId;
			public int ServiceLabel;
			public int TrophyId;
		}
	}
}
