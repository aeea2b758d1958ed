/*
 * Lets the player open a dialog by pressing Up while inside this object's 2D trigger. The trigger
 * callbacks show an arrow child, hand its sprite to the dialog and track whether the player is
 * inside. Update then opens the dialog. For the Checkpoint type, it first passes a random message
 * id and a cost read from static data. Leaving the trigger closes and hides the dialog.
 */
using DRALAVIA;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.UI;

public class CDralaviaOpenDialog : MonoBehaviour
{
	public enum DialogType
    {
		Checkpoint,
		Dialog
	}
	public DialogType m_dialogType = DialogType.Dialog;
	public CDralaviaDialog m_Dialog;
	public string m_xmlCostID;
	public int[] m_messageIDs;

	private GameObject m_Arrow;
    private bool m_playerInArea;

	private int m_cost = 0;
	private Text m_costTxt;

	private void Start()
    {
		// The object needs a child named "ArrowCheckpoint"; otherwise Find returns null and
		// reading gameObject throws.
		m_Arrow = transform.Find("ArrowCheckpoint").gameObject;

		try
        {
			// If the lookup throws, the error is logged and the cost stays 0.
			m_cost = CStaticDataManager.Instance.GetInt(m_xmlCostID);
		}
		catch (System.Exception _exc)
        {
			CDralaviaDebug.LogError("static data manager value invalid. xmlCostID: " + m_xmlCostID + " ErrorMessage: " + _exc.Message);
		}

		m_costTxt = GetComponentInChildren<Text>();
		if (m_costTxt)
        {
			m_costTxt.text = m_cost.ToString();
			// The text receives the cost but starts hidden.
			m_costTxt.gameObject.SetActive(false);
		}

        m_Arrow.SetActive(false);
    }

	/// <summary>get player input and open dialog</summary>
    private void Update()
    {
        if (m_playerInArea && m_Dialog.IsDialogClose() &&
			InputManager.Instance.m_playerActions.Move.Up.WasPressed && !PersistentSingleton<GameManager>.Instance.Paused)
        {
			int _msgIndx = -1;
            if (m_messageIDs.Length > 0)
            {
                // Integer Random.Range excludes its upper bound, so with three ids the index is 0,
                // 1 or 2. An empty array leaves -1, and the dialog opens with no message set.
                _msgIndx = Random.Range(0, m_messageIDs.Length);
            }

            if (_msgIndx >= 0)
            {
                // Only the checkpoint type sets a message; m_Dialog must be a CDralaviaCheckpointDialog
                // then or the cast throws.
                switch (m_dialogType)
                {
					case DialogType.Checkpoint:
						{
							CDralaviaCheckpointDialog _checkDialog = (CDralaviaCheckpointDialog)m_Dialog;
							_checkDialog.SetMessageIDAndOpen(m_messageIDs[_msgIndx], m_cost);
						}
						break;
                }
            }

			m_Dialog.OpenDialog();
		}
    }

	/// <summary> open dialog if player enter the trigger</summary>
	private void OnTriggerEnter2D(Collider2D collision)
    {
		if (collision.tag == "Player" && m_Dialog.IsDialogClose())
        {
			m_Arrow.SetActive(true);
			m_Dialog.m_Arrow = m_Arrow.GetComponentInChildren<SpriteRenderer>();
			m_Dialog.gameObject.SetActive(true);
			m_playerInArea = true;
        }
    }

	/// <summary> reset dialog if player exit</summary>
	private void OnTriggerExit2D(Collider2D collision)
    {
		if (collision.tag == "Player")
		{
			m_Arrow.SetActive(false);
            m_Dialog.CloseDialog();
			m_Dialog.gameObject.SetActive(false);
			m_playerInArea = false;
		}
    }

	/// <summary>
	/// Mirrors OnTriggerEnter2D, re-arming the arrow and flag after the dialog closes while the
	/// player is still inside.
	/// </summary>
	private void OnTriggerStay2D(Collider2D collision)
	{
		if (collision.tag == "Player" && m_Dialog.IsDialogClose())
		{
			m_Arrow.SetActive(true);
			m_Dialog.m_Arrow = m_Arrow.GetComponentInChildren<SpriteRenderer>();
			m_Dialog.gameObject.SetActive(true);
			m_playerInArea = true;
		}
	}
}
