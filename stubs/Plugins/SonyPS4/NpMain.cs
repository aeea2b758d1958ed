// Stand-in for Sony's PS4 NP toolkit setup and shared types (outside code): async requests are
// answered at once, through Main.OnAsyncEvent.
using System;

namespace Sony.NP
{
	public static partial class Main
	{
		public static event Action<NpCallbackEvent> OnAsyncEvent;

		internal static bool s_Initialized;
		private static int s_LastRequestId;

		public static InitResult Initialize(InitToolkit init)
		{
			s_Initialized = true;
			return new InitResult { Initialized = s_Initialized, SceSDKVersion = "stand-in", DllVersion = typeof(Main).Assembly.GetName().Version };
		}

		public static void ShutDown()
		{
			s_Initialized = false;
			Trophies.s_Registered = false;
		}

		/// <summary>Finishes a request: an async one reports through OnAsyncEvent. Returns its id.</summary>
		internal static int Answer(bool async, FunctionTypes function, ResponseBase response)
		{
			int requestId = ++s_LastRequestId;
			if (async && OnAsyncEvent != null)
			{
				OnAsyncEvent(new NpCallbackEvent { Service = ServiceTypes.Trophies, ApiCalled = function, Response = response });
			}
			return requestId;
		}

		internal static void ResetInternal()
		{
			OnAsyncEvent = null;
			s_Initialized = false;
			s_LastRequestId = 0;
			Trophies.s_Registered = false;
			Trophies.StandInUnlocked.Clear();
		}
	}

	public partial class InitToolkit
	{
		public ContentRestriction contentRestrictions = new ContentRestriction();
		private PushNotificationsFlags m_PushNotifications;

		public void SetPushNotificationsFlags(PushNotificationsFlags flags)
		{
			m_PushNotifications = flags;
		}
	}

	public partial class ContentRestriction
	{
		public bool ApplyContentRestriction;
	}

	public enum PushNotificationsFlags
	{
		None
	}

	public partial class InitResult
	{
		public bool Initialized;
		public string SceSDKVersion;
		public Version DllVersion;
	}

	public partial class ResponseBase
	{
		/// <summary>0 on success, negative for an error, as Sony's codes read as int.</summary>
		internal int m_ReturnCode;

		public bool IsErrorCode { get { return m_ReturnCode < 0; } }

		public string ConvertReturnCodeToString(FunctionTypes function)
		{
			return function + ": " + (IsErrorCode ? "error " + m_ReturnCode : "success");
		}
	}

	public static partial class Core
	{
		public partial class EmptyResponse : ResponseBase
		{
		}
	}

	public partial class NpCallbackEvent
	{
		public ServiceTypes Service;
		public FunctionTypes ApiCalled;
		public ResponseBase Response;
	}

	public enum ServiceTypes
	{
		Trophies
	}

	public enum FunctionTypes
	{
		TrophiesRegisterTrophyPack, TrophiesUnlockTrophy, TrophiesForceUnlockTrophy, TrophiesGetTrophyUnlockState,
		TrophiesGetGameInfo, TrophiesGetTrophyGroupInfo, TrophiesGetTrophyInfo
	}
}
