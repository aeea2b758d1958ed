/*
 * Singleton spawner that keeps up to m_maxPollenOnScreen snow effects alive above the camera.
 * Update keeps it at x 0, m_yOffset above the camera start, and LateUpdate shifts the spawn band
 * toward the held direction. The first coroutine fills the count every 0.1 seconds and allows
 * spawns on screen, so snow is visible at once. After that, a per-frame loop replaces removed
 * flakes, placing them off screen. Flakes report their removal through RemoveSnow.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

using DRALAVIA;

public class CDralaviaSnowSpawner : MonoBehaviour 
{
   	public GameObject[] m_snowPrefabs;

	/// <summary>
	/// Defaults to 0, so nothing ever spawns unless it is set in the inspector.
	/// </summary>
	public int m_maxPollenOnScreen;

	[Tooltip("Range between x and y")]	
	public Vector2 m_frequencyRange = new Vector2(0.1f,0.5f);
	
	[Tooltip("Range between x and y")]	
	public Vector2 m_amplitudeRange = new Vector2(0.5f,2f);
	
	[Tooltip("Range between x and y")]	
	public Vector2 m_speedRange = new Vector2(0.3f,1f);
	
    public Transform   m_parent;    

	public Transform m_minSpawn;
	public Transform m_maxSpawn;

	float m_yOffset = 4f;
	
	float m_destDistance = 11f;
	
	List<GameObject> m_SnowOnScreen;	
	
	bool m_close = false;
	
	public static CDralaviaSnowSpawner Instance = null;

	int m_currentMaxOnScreen;
	
	int m_dir;

	void Awake () 
    {
		// A duplicate spawner destroys itself, so only the first one keeps Instance.
		if(Instance)
		{
			DestroyImmediate(gameObject);
			return;
		}
		
		Instance = this;
		
		m_currentMaxOnScreen = m_maxPollenOnScreen;
		
		m_SnowOnScreen = new List<GameObject>();
		StartCoroutine(FirstSpawnPollen());
    }
    
    void Update()
    {
		transform.position = new Vector3(0, CDralaviaCameraManager.Instance.CameraStart.transform.position.y + m_yOffset,0);
		
    }

    void LateUpdate()
    {
        float midScreenX = DRALAVIA.CGenerals.GetMidScreenWorldPos().x;

        m_currentMaxOnScreen = m_maxPollenOnScreen;

        // Holding left puts the 20-unit band left of mid-screen and raises the removal distance to
        // 20; right mirrors this, and with no input the band is centred from -10 to +10 with
        // distance 11.
        if (MoreMountains.CorgiEngine.InputManager.Instance.m_playerActions.Left.IsPressed)
        {
            m_minSpawn.position = new Vector3(midScreenX - 20, transform.position.y, transform.position.z);
            m_maxSpawn.position = new Vector3(midScreenX, transform.position.y, transform.position.z);
            m_destDistance = 20f;
        }
        else if (MoreMountains.CorgiEngine.InputManager.Instance.m_playerActions.Right.IsPressed)
        {
            m_minSpawn.position = new Vector3(midScreenX, transform.position.y, transform.position.z);
            m_maxSpawn.position = new Vector3(midScreenX + 20, transform.position.y, transform.position.z);
            m_destDistance = 20f;
        }
        else
        {
            m_minSpawn.position = new Vector3(midScreenX - 10, transform.position.y, transform.position.z);
            m_maxSpawn.position = new Vector3(midScreenX + 10, transform.position.y, transform.position.z);
            m_destDistance = 11f;
        }
    }
    
	IEnumerator FirstSpawnPollen()
	{
		while(!m_close)
		{
			if(m_SnowOnScreen.Count < m_currentMaxOnScreen)
			{
				SpawnEffect(true);					
				
				yield return new WaitForSeconds(0.1f);
			}
			else
			{
				break;	
			}
		}
		
		StartCoroutine(SpawnSnow());
	}
	
    IEnumerator SpawnSnow()
    {
		while(!m_close)
		{
			if(m_SnowOnScreen.Count < m_currentMaxOnScreen)
			{
				SpawnEffect(false);					
				
			}
			yield return null;
		}	
    }
	
	void SpawnEffect(bool _ignoreScreen)
	{
		Vector3 screenPos = DRALAVIA.CGenerals.GetMidScreenWorldPos();
		
		Vector3 spawnPos = transform.position;
		spawnPos.x = Random.Range(m_minSpawn.position.x,m_maxSpawn.position.x);
		// Y is drawn from 1 below to 3 above mid-screen; a mid-screen y of 2 gives a range from 1
		// to 5.
		spawnPos.y = Random.Range(screenPos.y - 1f, screenPos.y + 3f);
		// During the first fill a visible point is kept; later, an on-screen point is moved to the
		// spawner's height above the camera, so new flakes enter from the top.
		if(!_ignoreScreen && DRALAVIA.CGenerals.IsOnScreen(spawnPos))
		{
			spawnPos.y = transform.position.y;
		}
		
		// Each prefab must carry a CDralaviaSnowEffect, otherwise the next lines throw.
		GameObject snow = (GameObject)Instantiate(m_snowPrefabs[Random.Range(0,m_snowPrefabs.Length)],spawnPos, Quaternion.identity);
		
		CDralaviaSnowEffect snowEffect = snow.GetComponent<CDralaviaSnowEffect>();
		snowEffect.m_amplitude = Random.Range(m_amplitudeRange.x, m_amplitudeRange.y);
		snowEffect.m_frequency = Random.Range(m_frequencyRange.x, m_frequencyRange.y);
		snowEffect.m_speed = Random.Range(m_speedRange.x, m_speedRange.y);
		snowEffect.m_DestDist = m_destDistance;
		
		m_SnowOnScreen.Add(snow);
		
		if(m_parent != null)
		{
			snow.transform.parent = m_parent;
		}
	}
	
	public void RemoveSnow(GameObject _pollen)
	{
		if(m_SnowOnScreen.Contains(_pollen))
		{
			m_SnowOnScreen.Remove(_pollen);	
		}
	}
	
	void OnDestroy()
	{
		// Ends both spawn loops at their next check.
		m_close = true;
	}
}
