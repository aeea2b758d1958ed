/*
 * Replaces the base level start. It gathers the checkpoints sorted by OrderId, assigns each
 * respawn listener to one checkpoint, refreshes the GUI and spawns the player. The player spawns
 * at m_alternativSpawn when the game manager's m_backToHub flag is set, and that flag is then
 * cleared. Otherwise the player spawns at the first checkpoint, if there is one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

public class CDralaviaLevelManager : LevelManager
{
    // DRALAVIA >>>
    public CheckPoint		m_alternativSpawn	= null;
    // DRALAVIA <<<

    public override void Start()
    {
        _savedPoints = PersistentSingleton<GameManager>.Instance.Points;

        _checkpoints = UnityEngine.Object.FindObjectsOfType<CheckPoint>()
                             .OrderBy(CDralaviaCheckPoint => CDralaviaCheckPoint.OrderId)
                             .ToList();
        // -1 marks a level without checkpoints, and then no spawn happens.
        _currentCheckPointIndex = _checkpoints.Count > 0 ? 0 : -1;
        _started = DateTime.UtcNow;

        _cameraController = UnityEngine.Object.FindObjectOfType<CameraController>();

        IEnumerable<IPlayerRespawnListener> listeners = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().OfType<IPlayerRespawnListener>();
        foreach (IPlayerRespawnListener respawnListener in listeners)
        {
            // Scanning from the last checkpoint, the first one at or to the left of the listener
            // wins. Example: with checkpoints at x 0, 50 and 100, a listener at x 70 gives offsets
            // of -30 and then 20, so it goes to the one at 50. A listener left of all checkpoints
            // is not assigned.
            for (int i = _checkpoints.Count - 1; i >= 0; --i)
            {
                float offset = (((MonoBehaviour)respawnListener).transform.position - _checkpoints[i].transform.position).x;
                if (offset < 0) continue;

                _checkpoints[i].AssignObjectToCheckPoint(respawnListener);
                break;
            }
        }

        // Refresh the visuals in case they were disabled between levels
        if (GUIManager.Instance != null)
        {
            GUIManager.Instance.RefreshPoints();
            GUIManager.Instance.FaderOn(false, IntroFadeDuration);
        }

        // DRALAVIA >>>
        if (DRALAVIA.CDralaviaGameManager.GetInstance() && DRALAVIA.CDralaviaGameManager.GetInstance().m_backToHub == true)
        {
            DRALAVIA.CDralaviaGameManager.GetInstance().m_backToHub = false;

            // Mirrors the player horizontally when returning to the hub.
            _player.transform.localScale = new Vector3(-1, 1, 1);

            m_alternativSpawn.SpawnPlayer(_player);

            CameraController camCtrl = FindObjectOfType<CameraController>();
            if (camCtrl)
            {
                Vector3 newCamPos = camCtrl.transform.position;
                // Only the camera's x moves to the alternative spawn; its y and z stay as they
                // are.
                newCamPos.x = m_alternativSpawn.transform.position.x;

                camCtrl.transform.position = newCamPos;
            }
        }
        else
        {
            if (_currentCheckPointIndex != -1)
            {
                _checkpoints[_currentCheckPointIndex].SpawnPlayer(_player);
            }
        }
        // DRALAVIA <<<

    }
}
