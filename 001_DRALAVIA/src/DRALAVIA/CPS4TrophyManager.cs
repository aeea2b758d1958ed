/*
 * Forwards game achievements to console trophies through the NP toolkit. OnAddManager hooks the
 * toolkit's async event, initializes the toolkit, requests registration of the trophy pack and
 * starts listening to CDralaviaAchievementManager. Each achievement unlock is looked up in
 * AchievementTrophyMapping and sent as an asynchronous unlock request. The outcome of registration
 * and unlock requests arrives later in Main_OnAsyncEvent, which only logs it. OnRemoveManager
 * stops listening and shuts the toolkit down.
 */
using Sony.NP;
using System;
using System.Collections.Generic;
namespace DRALAVIA
{
    class CPS4TrophyManager : CDralaviaManagerBase
    {
        /// <summary>
        /// Maps each achievement to its trophy id. An achievement missing from this map is logged
        /// and never unlocked.
        /// </summary>
        public readonly Dictionary<CDralaviaAchievementManager.Achievements, Int32> AchievementTrophyMapping;
        private Int32 UserId;
        /// <summary>
        /// Service label sent with every unlock request.
        /// </summary>
        private const Int32 TrophyServiceLabel = 0;
        public CPS4TrophyManager()
        {
            AchievementTrophyMapping = new Dictionary<CDralaviaAchievementManager.Achievements, int> {
                { CDralaviaAchievementManager.Achievements.DeathFromAbove, 0 },
                { CDralaviaAchievementManager.Achievements.HaveMercy, 1 },
                { CDralaviaAchievementManager.Achievements.GreedyFox, 2 },
                { CDralaviaAchievementManager.Achievements.MaxedOut, 3 },
                { CDralaviaAchievementManager.Achievements.SmoothMoves, 4 },
                { CDralaviaAchievementManager.Achievements.SharpThinking, 5 },
                { CDralaviaAchievementManager.Achievements.LongLiveTheFox, 6 },
                { CDralaviaAchievementManager.Achievements.TreasureHunter, 7 },
                { CDralaviaAchievementManager.Achievements.DrinkUp, 8 },
                { CDralaviaAchievementManager.Achievements.BonusLevel, 9 },
                { CDralaviaAchievementManager.Achievements.SuperFox, 10 },
                { CDralaviaAchievementManager.Achievements.Victory, 11 },
                { CDralaviaAchievementManager.Achievements.AMadRun, 12 },
                { CDralaviaAchievementManager.Achievements.dontUseDrugs, 13 },
                { CDralaviaAchievementManager.Achievements.FlyingHigh, 14 }
            };
        }

        protected void Log(string Message, params object[] Format)
        {
            // Message is used as the format string for Format, so any braces in it are read as
            // placeholders.
            Console.WriteLine("[CPS4TrophyManager] [Info] " + string.Format(Message, Format));
        }

        protected void LogError(string Message, params object[] Format)
        {
            Console.WriteLine("[CPS4TrophyManager] [Error] " + string.Format(Message, Format));
        }

        protected void LogIfReturnCodeIsError(string Message, ResponseBase response, FunctionTypes functionType)
        {
            // Only error responses are logged here. Callers log success themselves.
            if (response.IsErrorCode)
            {
                LogError("Error during {0}: {1}", Message, response.ConvertReturnCodeToString(functionType));
            }
        }

        protected override void OnAddManager()
        {
            base.OnAddManager();
            // Subscribed before any request is made, so replies to the registration below reach
            // the handler.
            Main.OnAsyncEvent += Main_OnAsyncEvent;
            var initParams = new InitToolkit();
            initParams.SetPushNotificationsFlags(PushNotificationsFlags.None);
            initParams.contentRestrictions.ApplyContentRestriction = false;
            var initToolkitResult = Main.Initialize(initParams);
            if (initToolkitResult.Initialized)
            {
                Log("NPToolkit Initialized ");
                Log("Plugin SDK Version : " + initToolkitResult.SceSDKVersion);
                Log("Plugin DLL Version : " + initToolkitResult.DllVersion);
            }
            else
            {
                LogError("NpToolkit not initialized ");
            }

            // Registration is requested whether or not initialization succeeded. Its result comes
            // back through Main_OnAsyncEvent, and requestId only identifies the request in the
            // log.
            var trophiesRegisterRequest = new Trophies.RegisterTrophyPackRequest
            {
                Async = true,
                UserId = UserId
            };

            var response = new Core.EmptyResponse();
            var requestId = Trophies.RegisterTrophyPack(trophiesRegisterRequest, response);
            Log("Register trophy pack: {0}", requestId);

            // Requires CDralaviaAchievementManager.Instance to exist at this point, because the
            // listener is added without a null check.
            CDralaviaAchievementManager.Instance.AddListener(OnAchievementChanged);
        }

        private void OnAchievementChanged(bool Unlocked, CDralaviaAchievementManager.Achievements Achievement)
        {
            // Calls with Unlocked false are ignored, so trophies are only ever unlocked from here.
            if (Unlocked)
            {
                Int32 TrophyId = -1;
                if (!AchievementTrophyMapping.TryGetValue(Achievement, out TrophyId))
                {
                    LogError("Failed to obtain Trophy ID for {0}", Achievement);
                    return;
                }
                var trophiesUnlockTrophy = new Trophies.UnlockTrophyRequest
                {
                    Async = true,
                    UserId = UserId,
                    ServiceLabel = TrophyServiceLabel,
                    TrophyId = TrophyId
                };
                var response = new Core.EmptyResponse();
                var requestId = Trophies.UnlockTrophy(trophiesUnlockTrophy, response);
                Log("Request to unlock trophy: {0}", requestId);
            }
        }

        void Main_OnAsyncEvent(NpCallbackEvent npEvent)
        {
            // Events from other toolkit services share this handler and are dropped.
            if (npEvent.Service != ServiceTypes.Trophies)
            {
                return;
            }

            switch (npEvent.ApiCalled)
            {
                // For register and unlock replies, success and failure are each logged. The other
                // trophy calls are accepted without action.
                case FunctionTypes.TrophiesRegisterTrophyPack:
                    if (!npEvent.Response.IsErrorCode)
                    {
                        Log("Registered Trophy Pack");
                    }
                    LogIfReturnCodeIsError("Register Trophy Pack", npEvent.Response, FunctionTypes.TrophiesRegisterTrophyPack);
                    break;
                case FunctionTypes.TrophiesUnlockTrophy:
                    if (!npEvent.Response.IsErrorCode)
                    {
                        Log("Trophy Unlocked");
                    }
                    LogIfReturnCodeIsError("Unlocked Trophy", npEvent.Response, FunctionTypes.TrophiesUnlockTrophy);
                    break;
                case FunctionTypes.TrophiesForceUnlockTrophy:
                    break;
                case FunctionTypes.TrophiesGetTrophyUnlockState:
                    break;
                case FunctionTypes.TrophiesGetGameInfo:
                    break;
                case FunctionTypes.TrophiesGetTrophyGroupInfo:
                    break;
                case FunctionTypes.TrophiesGetTrophyInfo:
                    break;

            }
        }

        protected override void OnRemoveManager()
        {
            base.OnRemoveManager();
            // Guarded by a null check, unlike in OnAddManager, so teardown still works when the
            // achievement manager is already gone.
            if (CDralaviaAchievementManager.Instance != null)
            {
                CDralaviaAchievementManager.Instance.RemoveListener(OnAchievementChanged);
            }
            // The toolkit is shut down after the listener is removed, so no further unlock
            // requests are sent to it.
            Main.ShutDown();
        }
    }
}
