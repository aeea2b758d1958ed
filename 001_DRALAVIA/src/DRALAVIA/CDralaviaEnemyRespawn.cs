using UnityEngine;

namespace DRALAVIA
{
    public class CDralaviaEnemyRespawn : MonoBehaviour
    {
		public CDralaviaCorgiController Controller;
		/// <summary>
		/// the enemy ai script object
		/// </summary>
		public CDralaviaAIWalk AIScript;
		/// <summary>
		/// the path movement object
		/// </summary>
		public CDralaviaPathMovement PathMovementScript;
		/// <summary>
		/// the enemy visual object
		/// </summary>
		public GameObject VisualObject;
		/// <summary>
		/// the respawn delay in sec
		/// </summary>
		public float RespawnDelay = 2f;
		private float m_RespawnTimer;

		#region custom
		protected void Update()
		{
			// Zero or below means no respawn pending; a new request restarts the full delay.
			if(m_RespawnTimer>0f)
			{
				m_RespawnTimer -= Time.deltaTime;
				if(m_RespawnTimer <= 0f)
				{
					Respawn ();
				}
			}
		}
		protected void Respawn()
		{
			if(Controller != null)
			{
				Controller.enabled = true;
			}
			if(AIScript != null)
			{
				AIScript.enabled = true;
			}
			if(PathMovementScript != null)
			{
				PathMovementScript.enabled = true;
			}
			if(VisualObject != null)
			{
				VisualObject.SetActive(true);
			}
			// Called even if the AI reference is unset; the other members are null-checked.
			AIScript.Respawn();
		}
		public void RequestRespawn()
		{
			m_RespawnTimer = RespawnDelay;
		}
		#endregion
    }
}
