/*
 * Keeps one selected button among the buttons that register themselves from below in the
 * hierarchy. Selecting a button clears the previous one through its Selected setter, so both
 * changes also reach each button's group callback.
 */
using UnityEngine;
using System.Collections.Generic;

/*****************************
 * Class for implementing button groups
 *****************************/
public class CGuiButtonGroup : CGuiElement
{
	public void Select( CGuiButton _Button )
    {
		if ( m_SelectedButton != null )
			m_SelectedButton.Selected = false;
		
		m_SelectedButton = _Button;
		m_SelectedButton.Selected = true;
	}
	
	public CGuiButton GetSelected()
    {
		return m_SelectedButton;
	}
	
	/******************************
	 * CGuiButtonGroup::AddButton
	 ******************************/
	public bool AddButton( CGuiButton _Button, int _iDepth )
	{
		// Depth counts parent steps from the button, 1 being its direct parent. A refused button
		// stops searching and joins no higher group.
		if ( _iDepth > m_iMaxDepth )
			return false;

  		foreach( CGuiButton button in Buttons )
		{
    		if(button == _Button)
      			return false;
   		}

		Buttons.Add( _Button );
		return true;	
	}
	
	public List<CGuiButton> Buttons
	{
		get {
			return m_Buttons;
		}
		
		set {
			m_Buttons = value;
		}
	}

	public int MaxDepth
	{
		get {
			return m_iMaxDepth;
		}

		set {
			m_iMaxDepth = value;
		}
	}
	
	private List<CGuiButton>	    m_Buttons = new List<CGuiButton>(8);
	private CGuiButton			    m_SelectedButton;
	[SerializeField] private int	m_iMaxDepth= 5;
}
