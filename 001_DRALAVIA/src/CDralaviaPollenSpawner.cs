/*
 * Singleton spawner that keeps up to m_maxPollenOnScreen pollen effects alive around the camera.
 * Each frame, Update pins it to x 0 at m_yOffset below the camera start, and LateUpdate moves the
 * spawn band toward the player's held direction. A first coroutine fills the count with one spawn
 * every 0.4 seconds and then hands over to a loop that refills one per frame whenever pollen
 * leaves through RemovePollen. SpawnEffect draws each instance's sway, speed and removal distance
 * from the inspector ranges.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

using DRALAVIA;

public class CDralaviaPollenSpawner : MonoBehaviour 
{
   	public GameObject[] m_pollenPrefabs;

	[Tooltip("Range between x and y")]	
	public Vector2 m_frequencyRange = new Vector2(0.1f,0.5f);
	
	[Tooltip("Range between x and y")]	
	public Vector2 m_amplitudeRange = new Vector2(0.5f,2f);
	
	[Tooltip("Range between x and y")]	
	public Vector2 m_speedRange = new Vector2(0.3f,1f);
	
    public Transform   m_parent;    

	public Transform m_minSpawn;
	public Transform m_maxSpawn;
	
	public int m_maxPollenOnScreen = 10;
	
	float m_yOffset = 4f;
	
	float m_destDistance = 11f;
	
	/// <summary>
	/// Live instances; the count gates spawning, and entries leave only through RemovePollen.
	/// </summary>
	List<GameObject> m_PollenOnScreen;	
	
	bool m_close = false;
	
	public static CDralaviaPollenSpawner Instance = null;

	int m_currentMaxOnScreen;
	
	int m_dir;

	void Awake () 
    {
		// A second spawner is destroyed at once, so only the first one keeps Instance.
		if(Instance)
		{
			DestroyImmediate(gameObject);
			return;
		}
		
		Instance = this;
		
		m_currentMaxOnScreen = m_maxPollenOnScreen;
		
		m_PollenOnScreen = new List<GameObject>();
		StartCoroutine(FirstSpawnPollen());
    }
    
    void Update()
    {
		transform.position = new Vector3(0, CDralaviaCameraManager.Instance.CameraStart.transform.position.y - m_yOffset,0);
		
    }
	
	void LateUpdate()
	{
		float midScreenX = DRALAVIA.CGenerals.GetMidScreenWorldPos().x;
		
		m_currentMaxOnScreen = m_maxPollenOnScreen;
		
		if(MoreMountains.CorgiEngine.InputManager.Instance.m_playerActions.Left.IsPressed)
		{
			// Holding left puts the 20-unit band to the left of mid-screen and lets pollen live up
			// to 20 units from the player; mid-screen x 5 gives a band from -15 to 5.
			m_minSpawn.position = new Vector3(midScreenX - 20,transform.position.y,transform.position.z);
			m_maxSpawn.position = new Vector3(midScreenX,transform.position.y,transform.position.z);
			m_destDistance = 20f;
		}
		else if(MoreMountains.CorgiEngine.InputManager.Instance.m_playerActions.Right.IsPressed)
		{
			m_minSpawn.position = new Vector3(midScreenX,transform.position.y,transform.position.z);
			m_maxSpawn.position = new Vector3(midScreenX + 20,transform.position.y,transform.position.z);
			m_destDistance = 20f;
		}
		else
		{
			// With no direction held the band is centred, from 10 left to 10 right, and the
			// removal distance drops back to 11.
			m_minSpawn.position = new Vector3(midScreenX - 10,transform.position.y,transform.position.z);
			m_maxSpawn.position = new Vector3(midScreenX + 10,transform.position.y,transform.position.z);
			m_destDistance = 11f;
		}
		
		
	}
    
	IEnumerator FirstSpawnPollen()
	{
		while(!m_close)
		{
			if(m_PollenOnScreen.Count < m_currentMaxOnScreen)
			{
				SpawnEffect();					
				
				yield return new WaitForSeconds(0.4f);
			}
			else
			{
				// Once the count is full, the timed fill ends and the per-frame refill loop takes
				// over.
				break;	
			}
		}
		
		StartCoroutine(SpawnPollen());
	}
	
    IEnumerator SpawnPollen()
    {
		while(!m_close)
		{
			if(m_PollenOnScreen.Count < m_currentMaxOnScreen)
			{
				SpawnEffect();					
				
			}
			yield return null;
		}	
    }
	
	void SpawnEffect()
	{
		Vector3 screenPos = DRALAVIA.CGenerals.GetMidScreenWorldPos();
		
		Vector3 spawnPos = transform.position;
		spawnPos.x = Random.Range(m_minSpawn.position.x,m_maxSpawn.position.x);
		spawnPos.y = Random.Range(screenPos.y - 3, screenPos.y + 1);
		// A point that would appear on screen is moved down to the spawner's height, so new pollen
		// does not pop into view.
		if(DRALAVIA.CGenerals.IsOnScreen(spawnPos))
		{
			spawnPos.y = transform.position.y;
		}
		
		// Each prefab must carry a CDralaviaPollenEffect, otherwise the next lines throw.
		GameObject pollen = (GameObject)Instantiate(m_pollenPrefabs[Random.Range(0,m_pollenPrefabs.Length)],spawnPos, Quaternion.identity);
		
		CDralaviaPollenEffect pollenEffect = pollen.GetComponent<CDralaviaPollenEffect>();
		pollenEffect.m_amplitude = Random.Range(m_amplitudeRange.x, m_amplitudeRange.y);
		pollenEffect.m_frequency = Random.Range(m_frequencyRange.x, m_frequencyRange.y);
		pollenEffect.m_speed = Random.Range(m_speedRange.x, m_speedRange.y);
		pollenEffect.m_DestDist = m_destDistance;
		
		m_PollenOnScreen.Add(pollen);
		
		if(m_parent != null)
		{
			pollen.transform.parent = m_parent;
		}
	}
	
	public void RemovePollen(GameObject _pollen)
	{
		if(m_PollenOnScreen.Contains(_pollen))
		{
			m_PollenOnScreen.Remove(_pollen);	
		}
	}
	
	void OnDestroy()
	{
		// Stops both spawn loops at their next check.
		m_close = true;
	}
}
