/*
 * Opens the checkpoint dialog logic for the CDralaviaCheckPoint on the same object, passing its
 * tutorial settings. Reopening is blocked once the checkpoint is activated or while a dialog logic
 * instance exists.
 */
using DRALAVIA;
using UnityEngine;

public class CDralaviaOpenDialogCheckpoint : CDralaviaOpenDialogBase
{
	public bool m_tutorialCheckpoint = false;
	public CDralaviaDialog.DialogInfo[] m_tutDialog;

	/// <summary>
	/// Needs a CDralaviaCheckPoint on the same object, because every override dereferences it.
	/// </summary>
	private CDralaviaCheckPoint m_CheckPoint;

    protected override void Start()
    {
		base.Start();
		m_CheckPoint = GetComponent<CDralaviaCheckPoint>();
    }

    protected override bool IsDialogClose()
    {
		if (m_CheckPoint.Activated)
		{
			return false;
		}
		return (CDralaviaCheckpointDialogLogic.Instance == null);
    }

    protected override void OpenDialog()
    {
		if (m_CheckPoint.Activated)
		{
			return;
		}

		CDralaviaCheckpointDialogParams _dialogParams = new CDralaviaCheckpointDialogParams();
		_dialogParams.Checkpoint = m_CheckPoint;
		_dialogParams.TutorialCheckpoint = m_tutorialCheckpoint;
		_dialogParams.TutDialog = m_tutDialog;

		CLogicManager.Instance.AddLogic<CDralaviaCheckpointDialogLogic>(_dialogParams);
    }

    protected override void CloseDialog()
    {
		if (CDralaviaCheckpointDialogLogic.Instance != null)
        {
			CDralaviaCheckpointDialogLogic.Instance.CloseDialog();
        }
    }

    protected override void OnTriggerStay2D(Collider2D collision)
	{
        base.OnTriggerStay2D(collision);

        // The base OnTriggerStay2D skips an activated checkpoint, so this clears the arrow and
        // flag that an earlier enter may have left on.
        if (collision.tag == "Player" && m_CheckPoint.Activated)
		{
			m_Arrow.SetActive(false);
			m_playerInArea = false;
		}
	}
}
