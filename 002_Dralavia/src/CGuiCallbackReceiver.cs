/*
 * Passes GUI events to an IGuiCallbackReceiver when one has been set through GuiCallbackReceiver.
 * Without one, named GUI events and button events go to the direct parent's receiver component,
 * which runs the same check. They therefore bubble up until an ancestor with a receiver handles
 * them, or until a parent without this component ends the chain.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Reflection;

/*******************************
 * Class for receiving gui callbacks
 *******************************/
[ObfuscationAttribute(Exclude = true)] 
public class CGuiCallbackReceiver : MonoBehaviour
{
	private IGuiCallbackReceiver m_CallbackReceiver;

	/**********************************
	 * CGuiCallbackReceiver::OnUGuiEvent
	 **********************************/
	public void OnUGuiEvent( EventTriggerType _EventType, Selectable _Selectable )
	{
		// uGUI events do not bubble: with no receiver set they are dropped here.
		if (m_CallbackReceiver != null)
		{
			m_CallbackReceiver.OnUGuiEvent(_EventType, _Selectable);
		}
	}

	/**********************************
	 * CGuiCallbackReceiver::OnGuiEvent
	 **********************************/

	public virtual void OnGuiEvent( string _EventName, bool _bEventStart )
	{
		if (m_CallbackReceiver != null)
		{
			m_CallbackReceiver.OnGuiEvent(_EventName, _bEventStart);
		}
		else
		{
			// Only the direct parent is checked, so a parent lacking this component stops the
			// event even if a higher ancestor has one.
			if (gameObject.transform != null && gameObject.transform.parent != null && gameObject.transform.parent.gameObject != null)
			{
				CGuiCallbackReceiver parent = gameObject.transform.parent.gameObject.GetComponent<CGuiCallbackReceiver>();
				if (parent != null)
				{
					parent.OnGuiEvent(_EventName, _bEventStart);
				}
			}
		}
	}
	
 	/**********************************
	 * CGuiCallbackReceiver::OnGuiButtonEvent
	 **********************************/
	public virtual void OnGuiButtonEvent( CGuiButton _Button, CStateObjects.EState _eState, string _EventIdentifier )
	{
		if (m_CallbackReceiver != null)
		{
			m_CallbackReceiver.OnGuiButtonEvent(_Button, _eState, _EventIdentifier);
		}
		else
		{
			// Same one-level lookup as in OnGuiEvent, so button events also bubble through
			// consecutive receiver components only.
			if (gameObject.transform != null && gameObject.transform.parent != null && gameObject.transform.parent.gameObject != null)
			{
				CGuiCallbackReceiver parent = gameObject.transform.parent.gameObject.GetComponent<CGuiCallbackReceiver>();
				if (parent != null)
				{
					parent.OnGuiButtonEvent(_Button, _eState, _EventIdentifier);
				}
			}
		}
	}

	public IGuiCallbackReceiver GuiCallbackReceiver
	{
		get { return m_CallbackReceiver; }
		set { m_CallbackReceiver = value; }
	}
}
