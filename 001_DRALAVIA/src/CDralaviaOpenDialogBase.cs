/*
 * Template for trigger-activated dialogs. Entering or staying in the 2D trigger shows the arrow
 * and stores the player's controller. Update calls OpenDialog when the player is grounded, the
 * dialog is closed, Up was pressed and the game isn't paused. Subclasses supply IsDialogClose,
 * OpenDialog and CloseDialog.
 */
using DRALAVIA;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

public class CDralaviaOpenDialogBase : MonoBehaviour
{
	protected GameObject m_Arrow;
    protected bool m_playerInArea;
    protected CDralaviaCorgiController m_player;

    protected virtual void Start()
    {
		m_Arrow = transform.Find("ArrowCheckpoint").gameObject;
        m_Arrow.SetActive(false);
    }

	/// <summary>get player input and open dialog</summary>
    private void Update()
    {
        if (m_playerInArea && m_player != null && m_player.State.IsGrounded && IsDialogClose() &&
			InputManager.Instance.m_playerActions.Move.Up.WasPressed && !PersistentSingleton<GameManager>.Instance.Paused)
        {
			OpenDialog();
		}
    }

    /// <summary>
    /// Returning false blocks both the arrow and opening, so a subclass must override this for
    /// anything to happen.
    /// </summary>
    protected virtual bool IsDialogClose()
    {
        return false;
    }

    protected virtual void OpenDialog()
    {

    }

    protected virtual void CloseDialog()
    {

    }

    /// <summary> open dialog if player enter the trigger</summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
		if (collision.tag == "Player" && IsDialogClose())
        {
			m_Arrow.SetActive(true);
            // The collider must carry CDralaviaCorgiController; otherwise m_player is null and Update
            // never opens.
            m_player = collision.GetComponent<CDralaviaCorgiController>();
			m_playerInArea = true;
        }
    }

	/// <summary> reset dialog if player exit</summary>
	private void OnTriggerExit2D(Collider2D collision)
    {
		if (collision.tag == "Player")
		{
			m_Arrow.SetActive(false);
			m_playerInArea = false;
            CloseDialog();
            // CloseDialog runs before the player reference is dropped.
            m_player = null;
        }
    }

	protected virtual void OnTriggerStay2D(Collider2D collision)
	{
		if (collision.tag == "Player" && IsDialogClose())
		{
			m_Arrow.SetActive(true);
            m_player = collision.GetComponent<CDralaviaCorgiController>();
			m_playerInArea = true;
		}
	}
}
