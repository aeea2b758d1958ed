/*
 * Sends integer event ids with an optional data object to a list of IDralaviaEventListener
 * instances. While a dispatch runs, adding or removing a listener only queues the change. The
 * outermost dispatch applies the queued additions and then the removals after its loop, so the
 * list is not changed under the running loop. The source passed to listeners is the dispatcher
 * itself unless the constructor is given one.
 */
using System.Collections.Generic;


public class CDralaviaEventDispatcher
{
	List<IDralaviaEventListener>			m_Listeners = new List<IDralaviaEventListener>();
	bool							m_bLockedForModification = false;
	List<IDralaviaEventListener>			m_AddedListeners;
	List<IDralaviaEventListener>			m_RemovedListeners;
	object							m_source;
	
	public CDralaviaEventDispatcher()
	{
		m_source = this;
	}
	
	public CDralaviaEventDispatcher( object aSource )
	{
		m_source = aSource;
	}

	public void AddDralaviaEventListener(IDralaviaEventListener aEventListener)
	{
		if (m_bLockedForModification)
		{
			if( m_AddedListeners == null )
			{
				m_AddedListeners = new List<IDralaviaEventListener>();
			}
			m_AddedListeners.Add(aEventListener);
		}
		else
		{
			m_Listeners.Add(aEventListener);
		}
	}
	
	public void RemoveDralaviaEventListener(IDralaviaEventListener aEventListener)
	{
		if( m_bLockedForModification )
		{
			if( m_RemovedListeners == null )
			{
				m_RemovedListeners = new List<IDralaviaEventListener>();
			}
			m_RemovedListeners.Add(aEventListener);
		}
		else
		{
			m_Listeners.Remove(aEventListener);
		}
	}
	
	/// <summary>
	/// This replaces the list at once, even during a dispatch. The running loop keeps iterating the
	/// old list, and the queued changes are applied later to the new one.
	/// </summary>
	public void RemoveAllDralaviaEventListeners()
	{
		m_Listeners = new List<IDralaviaEventListener>();
	}
	
	public void DispatchDralaviaEvent(int aEventId)
	{
		DispatchDralaviaEvent(m_source, aEventId, null);
	}

	public void DispatchDralaviaEvent(int aEventId, object aEventData)
	{
		DispatchDralaviaEvent(m_source, aEventId, aEventData);
	}
		
	
	public void DispatchDralaviaEvent(object aSource, int aEventId, object aEventData)
	{
		bool bWasLocked = m_bLockedForModification;
		m_bLockedForModification = true;
		
		foreach (IDralaviaEventListener EventListener in m_Listeners)
		{
			EventListener.OnDralaviaEvent(aSource, aEventId, aEventData);
		}
			
		// A nested dispatch leaves the lock held and the queued changes to the outermost dispatch.
		m_bLockedForModification = bWasLocked;
		if( bWasLocked )
		{
			return;
		}
		
		// Additions are applied before removals, so a listener that is first added during a
		// dispatch and also removed in it ends up absent.
		if( m_AddedListeners != null )
		{
			foreach (IDralaviaEventListener Listener in m_AddedListeners)
			{
				m_Listeners.Add(Listener);
			}
			m_AddedListeners = null;
		}
		
		if(m_RemovedListeners != null)
		{
			foreach (IDralaviaEventListener Listener in m_RemovedListeners)
			{
				m_Listeners.Remove(Listener);
			}	
			
			m_RemovedListeners = null;
		}
	}
}
