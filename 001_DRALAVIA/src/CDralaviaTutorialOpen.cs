/*
 * Trigger zone for a tutorial: while a collider tagged Player enters or stays, it shows the arrow,
 * gives the tutorial the arrow's child SpriteRenderer and activates the tutorial; on exit it hides
 * both, disables the GUI buttons, clears InputManager's dialog flag and closes the dialog.
 */
using UnityEngine;
using DRALAVIA;

public class CDralaviaTutorialOpen : MonoBehaviour 
{
	 public GameObject m_Arrow;
	 public CDralaviaTutorial m_Tutorial;
	 void OnTriggerEnter2D(Collider2D collision)
         {
             if(collision.tag == "Player")
             {
				m_Arrow.SetActive(true);
				
				m_Tutorial.m_Arrow = m_Arrow.GetComponentInChildren<SpriteRenderer>();
				m_Tutorial.gameObject.SetActive(true);
             }
         }
         
         void OnTriggerExit2D (Collider2D collision)
         {
             if(collision.tag == "Player")
             {
				m_Arrow.SetActive(false);
				m_Tutorial.gameObject.SetActive(false);
				
				// to deactivate the buttons when the trigger is left
				CDralaviaGUIManager.GetInstance().DisableButtons();
				MoreMountains.CorgiEngine.InputManager.Instance.m_dialogOpen = false;
				
				m_Tutorial.CloseDialog();
             }
         }
         
         /// <summary>
         /// Running this each physics step brings the tutorial back after it deactivates itself on
         /// close while the player is still inside.
         /// </summary>
         void OnTriggerStay2D (Collider2D collision)
         {
             if(collision.tag == "Player")
             {
				m_Arrow.SetActive(true);
             	m_Tutorial.m_Arrow = m_Arrow.GetComponentInChildren<SpriteRenderer>();
				m_Tutorial.gameObject.SetActive(true);
             }
         }
}
