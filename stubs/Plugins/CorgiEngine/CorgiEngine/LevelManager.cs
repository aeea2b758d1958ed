// Stands in for the Corgi Engine asset's LevelManager, with the studio's additions to it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MoreMountains.Tools;
using DRALAVIA;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// Brings the player into the level, spawns it at the first checkpoint, kills and respawns it
	/// at the furthest activated checkpoint, and leaves for other levels. The studio added the
	/// input and walk locks, the drop prefabs and the respawn event.
	/// </summary>
	public partial class LevelManager : Singleton<LevelManager>
	{
		/// the player character; without one the scene's CharacterBehavior is the player
		public CharacterBehavior PlayerPrefab;
		public float IntroFadeDuration = 1f;
		public float OutroFadeDuration = 1f;
		public Bounds LevelBounds;

		// DRALAVIA >>>
		public ELevelBuilding m_BuildingTyp;
		public GameObject m_mana_small;
		public GameObject m_mana_big;
		public GameObject m_health_small;
		public GameObject m_health_big;
		public GameObject m_coinPrefabsGold;
		public GameObject m_coinPrefabsSilver;
		public GameObject m_coinPrefabsCopper;
		public bool EnabledInputs = true;
		public bool EnabledWalkAttack = true;
		public bool EnabledWalkHurt = true;
		public bool GetHurt;
		public bool HasKillEnemy;
		public event Action OnPlayerRespawnedAtCheckpoint;
		protected Dictionary<CDralaviaAIWalk, CDralaviaCorgiController> m_enemyScripts = new Dictionary<CDralaviaAIWalk, CDralaviaCorgiController>();
		// DRALAVIA <<<

		protected CharacterBehavior _player;
		protected List<CheckPoint> _checkpoints = new List<CheckPoint>();
		protected int _currentCheckPointIndex = -1;
		protected DateTime _started;
		protected int _savedPoints;
		protected CameraController _cameraController;

		protected override void Awake()
		{
			base.Awake();
			_player = PlayerPrefab != null
				? (CharacterBehavior)Instantiate(PlayerPrefab, Vector3.zero, Quaternion.identity)
				: FindObjectOfType<CharacterBehavior>();
			GameManager.Instance.Player = _player;
			// DRALAVIA >>>
			// the level's working copy of the save's progress, before the level's objects read it
			if (CDralaviaGameManager.GetInstance() != null && CDralaviaGameDataManager.Instance != null)
			{
				CDralaviaGameManager.GetInstance().SetCurrentValue();
			}
			StartCoroutine(NotifyLevelStarted());
			// DRALAVIA <<<
		}

		// DRALAVIA >>>
		/// <summary>
		/// Once every object of the level has started and registered its state, the level state
		/// captures the start, which a respawn before any checkpoint returns to.
		/// </summary>
		protected virtual IEnumerator NotifyLevelStarted()
		{
			yield return null;
			CDralaviaLevelState.Instance.NotifyNewLevelStarted();
		}
		// DRALAVIA <<<

		public virtual void Start()
		{
			_savedPoints = GameManager.Instance.Points;
			_checkpoints = FindObjectsOfType<CheckPoint>().OrderBy(c => c.OrderId).ToList();
			_currentCheckPointIndex = _checkpoints.Count > 0 ? 0 : -1;
			_started = DateTime.UtcNow;
			_cameraController = FindObjectOfType<CameraController>();
			foreach (IPlayerRespawnListener listener in FindObjectsOfType<MonoBehaviour>().OfType<IPlayerRespawnListener>())
			{
				for (int i = _checkpoints.Count - 1; i >= 0; --i)
				{
					if (((MonoBehaviour)listener).transform.position.x >= _checkpoints[i].transform.position.x)
					{
						_checkpoints[i].AssignObjectToCheckPoint(listener);
						break;
					}
				}
			}
			if (GUIManager.Instance != null)
			{
				GUIManager.Instance.RefreshPoints();
				GUIManager.Instance.FaderOn(false, IntroFadeDuration);
			}
			if (_currentCheckPointIndex != -1)
			{
				_checkpoints[_currentCheckPointIndex].SpawnPlayer(_player);
			}
		}

		public virtual void KillPlayer()
		{
			StartCoroutine(KillPlayerCo());
		}

		/// <summary>
		/// Kills the player, waits 2 s, respawns it at the furthest activated checkpoint (or the
		/// current one), restores the points it had at the level start and tells the listeners of
		/// the respawn event.
		/// </summary>
		protected virtual IEnumerator KillPlayerCo()
		{
			_player.Kill();
			if (_cameraController != null)
			{
				_cameraController.FollowsPlayer = false;
			}
			yield return new WaitForSeconds(2f);
			if (_cameraController != null)
			{
				_cameraController.FollowsPlayer = true;
			}
			for (int i = _checkpoints.Count - 1; i > _currentCheckPointIndex; i--)
			{
				if (_checkpoints[i].Activated)
				{
					_currentCheckPointIndex = i;
					break;
				}
			}
			if (_currentCheckPointIndex != -1)
			{
				_checkpoints[_currentCheckPointIndex].SpawnPlayer(_player);
			}
			_started = DateTime.UtcNow;
			GameManager.Instance.SetPoints(_savedPoints);
			if (OnPlayerRespawnedAtCheckpoint != null)
			{
				OnPlayerRespawnedAtCheckpoint();
			}
		}

		public virtual void GotoLevel(string levelName)
		{
			if (GUIManager.Instance != null)
			{
				GUIManager.Instance.FaderOn(true, OutroFadeDuration);
			}
			StartCoroutine(GotoLevelCo(levelName));
		}

		protected virtual IEnumerator GotoLevelCo(string levelName)
		{
			yield return new WaitForSeconds(OutroFadeDuration);
			LoadingSceneManager.LoadScene(levelName);
		}

		// DRALAVIA >>>
		public int GetCheckPointIdx(CheckPoint _checkPoint)
		{
			return _checkpoints.IndexOf(_checkPoint);
		}

		/// <summary>
		/// Keeps the level's walking enemies with their controllers.
		/// </summary>
		public void AddEnemyScript(CDralaviaAIWalk _ai, CDralaviaCorgiController _controller)
		{
			m_enemyScripts[_ai] = _controller;
		}
		// DRALAVIA <<<
	}
}
