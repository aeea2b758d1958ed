/*
 * Stores per-level snapshots for objects that implement IStateSerializer. Serializers register
 * before loading completes. NotifyNewLevelStarted clears old snapshots, captures every registered
 * object and marks loading done; after that, late registrations are logged as errors. On a
 * checkpoint respawn the level manager event triggers ResetToCapturedState, which hands each
 * object its snapshot and skips entries that are still null. NotifyLevelEnded drops all
 * registrations.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using MoreMountains.Tools;
using MoreMountains.CorgiEngine;

namespace DRALAVIA
{
    public class CDralaviaLevelState : MoreMountains.Tools.Singleton<CDralaviaLevelState>
    {
        public Dictionary<IStateSerializer, CDralaviaObjectState> States = new Dictionary<IStateSerializer, CDralaviaObjectState>();
        public Dictionary<IStateSerializer, string> DebugNames = new Dictionary<IStateSerializer, string>();

        bool LevelLoadCompleted;

        protected override void Awake()
        {
            base.Awake();

            // Subscribes in Awake, so LevelManager.Instance must already exist at that point.
            LevelManager.Instance.OnPlayerRespawnedAtCheckpoint += Instance_OnPlayerRespawnedAtCheckpoint;
        }

        void Instance_OnPlayerRespawnedAtCheckpoint()
        {
            ResetToCapturedState();
        }

        void Instance_OnPlayerEnteredCheckpoint()
        {
            CaptureCurrentState();
        }

        public void NotifyNewLevelStarted()
        {
            // Keys are copied to an array first, because assigning through the indexer while
            // enumerating the keys can invalidate the enumerator.
            IStateSerializer[] kvps = States.Keys.ToArray();
            foreach (var kvp in kvps)
            {
                States[kvp] = null;
            }

            CaptureCurrentState();
            LevelLoadCompleted = true;
        }
        public void NotifyLevelEnded()
        {
            States.Clear();
            LevelLoadCompleted = false;
        }

        public void RegisterSerializer(IStateSerializer Serializer)
        {
            // A null value marks a registered object that has no snapshot yet; registering the
            // same object again resets it to null.
            States[Serializer] = null;

            // for debug/support only so we know what this is
            string GameObjectName = "<invalid>";
            // A serializer that is not a MonoBehaviour throws here and keeps the placeholder name.
            try { GameObjectName = (Serializer as MonoBehaviour).gameObject.name; } catch { }
            DebugNames[Serializer] = GameObjectName;

            if (LevelLoadCompleted)
            {
                CDralaviaDebug.LogError(string.Format("'{0}' tried to register as serializer, but the level is already running!", GameObjectName));
            }
        }

        public void RemoveSerializer(IStateSerializer Serializer)
        {
            States.Remove(Serializer);
        }

        public void CaptureCurrentState()
        {
            IStateSerializer[] kvps = States.Keys.ToArray();
            foreach (var kvp in kvps)
            {
                try
                {
                    // A failing capture is logged, leaves that object's previous snapshot in
                    // place, and the loop carries on.
                    States[kvp] = kvp.CaptureState();
                }
                catch (System.Exception e)
                {
                    var mb = kvp as MonoBehaviour;
                    GameObject go = null;
                    if (mb != null && mb.gameObject)
                        go = mb.gameObject;

                    Debug.LogException(e, go);
                }
            }
        }

        public void ResetToCapturedState()
        {
            foreach (var kvp in States)
            {
                if (kvp.Value == null)
                {
                    continue;
                }
                try
                {
                    // An error from one object is logged with its debug name and does not stop the
                    // others.
                    kvp.Key.ResetToState(kvp.Value);
                }
                catch (System.Exception e)
                {
                    string DebugName;
                    if (!DebugNames.TryGetValue(kvp.Key, out DebugName))
                        DebugName = "<invalid>";

                    CDralaviaDebug.LogError(string.Format("Failed to deserialize {0}:\n{1}", DebugName, e.ToString()));
                }
            }
        }
    }

    /// <summary>
    /// Empty base type for captured snapshots.
    /// </summary>
    public class CDralaviaObjectState { }
}
