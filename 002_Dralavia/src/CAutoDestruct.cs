/*
 * Ends a short-lived effect object after a lifetime: Awake works out the lifetime when none is
 * set, Update counts it down, and Destruct then destroys, deactivates or hides the object
 * according to DestructType and invokes the listeners added through AddListener. With
 * DestructIfInvisble set, Awake adds a CVisible to each child renderer, so the object also ends as
 * soon as none of them is visible.
 */
using UnityEngine;
using System;
using System.Reflection;

[Obfuscation(Exclude = true)]
public class CAutoDestruct : MonoBehaviour 
{
	public enum EDestructType
	{
		Destroy = 0,
		Deactivate,
		Hide,
		// Older spellings: the bubble goes once its animation is over, the sparkles are shown
		// again by SetActive, the season effects stay under their parent and Unhide again.
		EDDT_Animation = Destroy,
		ParticleCheck = Deactivate,
		EDDT_Parent = Hide
	}

	[SerializeField]
	public EDestructType	DestructType;
	public bool             Reinit = false;
	public float			LifeTime = 0.0f;
	public bool				DestructIfInvisble = false;


	// Sonstiges
	protected Animation[]	Animations;
	/// <summary>
	/// Remaining seconds. Update only decrements it while it is not negative, so once it runs out
	/// it stays below zero until OnEnable with Reinit, or Unhide, resets it.
	/// </summary>
	protected float			m_tmpLifeTime;

	protected Animator m_Animator;
	protected SpriteRenderer m_SpriteRenderer;

	private DestructEvent m_DestructEvent = null;

	/// <summary>
	/// Number of child renderers currently reported visible. It starts at 0, so an invisible report
	/// that arrives before any visible one also ends the object.
	/// </summary>
	private int IsVisible = 0;


	public class DestructEvent : UnityEngine.Events.UnityEvent
	{
	}


	void Awake () 
	{
		float LifeTimeParticles = 0.0f;
		float clipLenth = 0.0f;
		
		// Particle
		LifeTimeParticles = CUnityUtils.ParticleGetTotaLifeTime(gameObject);
	
		// Animator
		m_Animator = gameObject.GetComponent<Animator>();
		if (!m_Animator)
		{
			m_Animator = gameObject.GetComponentInChildren<Animator>();
		}
		if(m_Animator != null)
		{
			clipLenth = m_Animator.GetCurrentAnimatorStateInfo(0).length;
		}
			
		// Lebenszeit
		if (LifeTime <= 0.0f)
		{
			// With no lifetime set, the longer of the particle lifetime and the current animator
			// state length is used, e.g. particles 2.0 s and clip 3.5 s give 3.5 s.
			m_tmpLifeTime = LifeTimeParticles;
			if (m_tmpLifeTime < clipLenth)
            {
                m_tmpLifeTime = clipLenth;
            }
			
			// LifeTime gleichsetzen damit die Initialisierung auch im Editor das Zerstrungsobjekt anpasst
			this.LifeTime = m_tmpLifeTime; 
		}
		else
		{
			m_tmpLifeTime = LifeTime;
		}
		
		if (Animations == null)
		{
			Animations = gameObject.GetComponentsInChildren<Animation>();
		}

		//Listener hinzufügen
		if (DestructIfInvisble)
		{
			Renderer[] LayerChilds = gameObject.GetComponentsInChildren<Renderer>();
			foreach (Renderer Child in LayerChilds)
			{
				Child.gameObject.AddComponent<CVisible>().AddListener(OnBecameVisibleEvent);
			}
		}
		

		m_SpriteRenderer = GetComponent<SpriteRenderer>();
		if (!m_SpriteRenderer)
		{
			m_SpriteRenderer = this.GetComponentInChildren<SpriteRenderer>();
		}
	}
	
	/// <summary>
	/// Without Reinit, a deactivated object comes back with a negative countdown and is ended again
	/// on its first Update in which no Animation is playing.
	/// </summary>
	void OnEnable () 
	{
		if (Reinit)
		{
			m_tmpLifeTime = LifeTime;
		}
	}

	public void Unhide()
	{
		if (DestructType == EDestructType.Hide)
		{
			if (m_Animator)
			{	
				m_Animator.enabled = true;
			}
			
			if (m_SpriteRenderer)
			{
				m_SpriteRenderer.enabled = true;
			}
		}
		
		m_tmpLifeTime = LifeTime;
	}
	
	protected void OnBecameVisibleEvent(bool _visible)
	{
		if (!DestructIfInvisble)
		{
			return;
		}
		if(_visible)
			IsVisible++;
		else
		{
			IsVisible--;
			if(IsVisible <= 0)
			{
				m_tmpLifeTime = 0.0f;
		
				Destruct();
			}
		}
	}
	
	void Update () 
	{
		if (m_tmpLifeTime >= 0.0f)
		{
			m_tmpLifeTime -= Time.deltaTime;
		}
	
		// A finished countdown still waits until no legacy Animation in the children is playing.
		if (m_tmpLifeTime < 0.0f && !IsPlaying())
		{
			Destruct();
		}
	}
	
	
	void Destruct()
	{
		if (DestructType == EDestructType.Destroy)
		{
			UnityEngine.Object.Destroy(gameObject);	
		}
		else if (DestructType == EDestructType.Deactivate)
		{
			gameObject.SetActive(false);
		}
		else
		{
			if (m_SpriteRenderer)
			{
				m_SpriteRenderer.enabled = false;
			}
			
			if (m_Animator)
			{	
				m_Animator.enabled = false;	
			}
		}

		if (m_DestructEvent != null)
		{
			m_DestructEvent.Invoke();
		}
        // A hidden object stays active, so the component disables itself to stop Update from
        // calling Destruct again on every frame.
        if (DestructType == EDestructType.Hide)
        {
            enabled = false;
        }
    }
	
	bool IsPlaying()
	{
		bool isPlaying = false;
		
		if(Animations != null)
		{
			foreach(Animation anim in Animations)
			{
				if(anim.isPlaying == true)
					isPlaying = true;
			}
		}
		
		return isPlaying;
	}
	
	public void AddListener(UnityEngine.Events.UnityAction listener)
	{
		if (m_DestructEvent == null)
		{
			m_DestructEvent = new DestructEvent();
		}
		
		m_DestructEvent.AddListener(listener);
	}
	
	public void RemoveListener(UnityEngine.Events.UnityAction listener)
	{
		if (m_DestructEvent == null)
		{
			return;	
		}
		
		m_DestructEvent.RemoveListener(listener);
	}
}
