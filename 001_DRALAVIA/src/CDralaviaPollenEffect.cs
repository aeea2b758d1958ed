/*
 * Moves a pollen particle upward while it sways sideways. It removes itself from its spawner and
 * from the scene once it leaves the screen vertically or strays farther than m_DestDist from the
 * player horizontally. The spawner sets the amplitude, frequency, speed and distance right after
 * instantiation.
 */
using UnityEngine;

public class CDralaviaPollenEffect : MonoBehaviour
{
	public float m_amplitude;
	public float m_frequency;
	public float m_speed;
	public float m_offsetY = 1;
	
	public float m_DestDist = 2;
	
	Transform m_player;
	
	Vector3 m_size = Vector3.zero;
	void Start()
	{
		if(DRALAVIA.CDralaviaGameManager.GetInstance())
		{
			m_player = DRALAVIA.CDralaviaGameManager.GetInstance().Player.transform;
		}
			
		if(GetComponent<SpriteRenderer>() != null)
		{
			m_size = GetComponent<SpriteRenderer>().sprite.bounds.size;	
		}
		
		m_size.y += m_offsetY;
		
		
	}
   
    void Update()
    {
		// Adds only this frame's change in m_amplitude * sin(2π f t), so the sideways offset
		// oscillates without drifting; amplitude 1 and frequency 0.5 give a sway of ±1 unit with a
		// 2-second period.
		transform.position += m_amplitude * (Mathf.Sin(2f * Mathf.PI * m_frequency * Time.time) - Mathf.Sin(2f * Mathf.PI * m_frequency * (Time.time - Time.deltaTime))) * transform.right;
        transform.Translate(Vector3.up * m_speed * Time.deltaTime);
		
		if(DRALAVIA.CGenerals.IsOutOfVerticalScreen(transform, m_size))
		{
		
			RemovePollen();
			
		}
		else if(Mathf.Abs(m_player.position.x - transform.position.x) > m_DestDist)
		{
			RemovePollen();	
		}
    }
	
	void RemovePollen()
	{
		// Without a spawner the object is neither unregistered nor destroyed.
		if(CDralaviaPollenSpawner.Instance != null)
		{
			CDralaviaPollenSpawner.Instance.RemovePollen(this.gameObject);
			Destroy(this.gameObject);	
		}
		
	}
	
	public void ShowEffect(bool _show)
	{
		GetComponent<SpriteRenderer>().enabled = _show;
	}
}
