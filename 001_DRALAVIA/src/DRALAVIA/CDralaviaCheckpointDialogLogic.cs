/*
 * Runs the checkpoint purchase dialog as a logic. The caller fills
 * CDralaviaCheckpointDialogParams, and OnParams copies it in. OnStart then prices the checkpoint
 * from static data, using the current world map point and the checkpoint's index in the level,
 * builds a pool of message IDs, and opens either the tutorial dialog or a random message.
 * BuyCheckPoint spends the cost, saves the level state and activates the checkpoint. CloseDialog
 * stops the talk animation and removes the logic once its dialog reports closed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DRALAVIA
{
    public class CDralaviaCheckpointDialogParams : CLogicParams
    {
        public CDralaviaCheckPoint       Checkpoint;
        public Animator             Animator;

        public bool                 TutorialCheckpoint;
        public CDralaviaDialog.DialogInfo[]          TutDialog;
    }
}

public class CDralaviaCheckpointDialogLogic : CLogicUGui
{
    //Param
    DRALAVIA.CDralaviaCheckPoint          m_Checkpoint;
    private bool                m_tutorialCheckpoint;
    public CDralaviaDialog.DialogInfo[]           m_tutDialog;


    CDralaviaCheckpointDialog m_Dialog;
    private int m_cost = 0;
    /// <summary>
    /// Set in the constructor, not in OnStart, and cleared in OnEnd, so each newer construction
    /// replaces it.
    /// </summary>
    private static CDralaviaCheckpointDialogLogic m_instance;

    /// <summary>
    /// Filled in OnStart with 30 IDs running from 20000 to 20290 in steps of 10.
    /// </summary>
    private int[] m_messageIDs;
    /// <summary>
    /// Static-data keys for the checkpoint costs, indexed by the checkpoint's position in the
    /// level.
    /// </summary>
    private string[] m_costsXMLNames;


    public static CDralaviaCheckpointDialogLogic Instance
    {
        get
        {
            return m_instance;
        }
    }

    public CDralaviaCheckpointDialogLogic()
    {
        Scene = "DialogCheckpoint";
        IsPopup = false;
        m_instance = this;
    }

    /// <summary>
    /// The params are cast to CDralaviaCheckpointDialogParams, so any other params type throws
    /// InvalidCastException here. OnStart relies on the m_Checkpoint copied in this method.
    /// </summary>
    public override void OnParams(CLogicParams _Params)
    {
        base.OnParams(_Params);
        m_Checkpoint = ((DRALAVIA.CDralaviaCheckpointDialogParams)_Params).Checkpoint;

        m_tutorialCheckpoint = ((DRALAVIA.CDralaviaCheckpointDialogParams)_Params).TutorialCheckpoint;
        m_tutDialog = ((DRALAVIA.CDralaviaCheckpointDialogParams)_Params).TutDialog;
    }

    public override void OnStart()
    {
        base.OnStart();

        // Only the eight listed world points get a key list. For "3-2" with checkpoint index 1,
        // the key is "3_2Checkpoint_2".
        switch(DRALAVIA.CDralaviaGameManager.GetInstance().m_currentWorldMapPoint)
        {
            case "1-1":
                m_costsXMLNames = new string[] 
                { 
                    "1_1Checkpoint_1", 
                    "1_1Checkpoint_2", 
                    "1_1Checkpoint_3", 
                    "1_1Checkpoint_4", 
                    "1_1Checkpoint_5" 
                };
                break;
            case "1-2":
                m_costsXMLNames = new string[]
                {
                    "1_2Checkpoint_1",
                    "1_2Checkpoint_2",
                    "1_2Checkpoint_3",
                    "1_2Checkpoint_4"
                };
                break;
            case "2-1":
                m_costsXMLNames = new string[]
                {
                    "2_1Checkpoint_1",
                    "2_1Checkpoint_2",
                    "2_1Checkpoint_3",
                    "2_1Checkpoint_4",
                    "2_1Checkpoint_5"
                };
                break;
            case "2-2":
                m_costsXMLNames = new string[]
                {
                    "2_2Checkpoint_1",
                    "2_2Checkpoint_2",
                    "2_2Checkpoint_3",
                    "2_2Checkpoint_4"
                };
                break;
            case "3-1":
                m_costsXMLNames = new string[]
                {
                    "3_1Checkpoint_1",
                    "3_1Checkpoint_2",
                    "3_1Checkpoint_3",
                    "3_1Checkpoint_4",
                    "3_1Checkpoint_5",
                    "3_1Checkpoint_6"
                };
                break;
            case "3-2":
                m_costsXMLNames = new string[]
                {
                    "3_2Checkpoint_1",
                    "3_2Checkpoint_2",
                    "3_2Checkpoint_3"
                };
                break;
            case "4-1":
                m_costsXMLNames = new string[]
                {
                    "4_1Checkpoint_1",
                    "4_1Checkpoint_2",
                    "4_1Checkpoint_3"
                };
                break;
            case "4-2":
                m_costsXMLNames = new string[]
                {
                    "4_2Checkpoint_1",
                    "4_2Checkpoint_2",
                    "4_2Checkpoint_3",
                    "4_2Checkpoint_4",
                    "4_2Checkpoint_5"
                };
                break;
        }

        
        int idx = MoreMountains.Tools.Singleton<MoreMountains.CorgiEngine.LevelManager>.Instance.GetCheckPointIdx(m_Checkpoint);

        // Falls back to the "1_2Checkpoint_1" cost and logs an error when the index is negative,
        // when the world point has no list, or when the index is past the list's end. For "3-2",
        // index 3 is out of range because that list holds three keys.
        if(idx >= 0 && m_costsXMLNames != null && m_costsXMLNames.Length > idx)
        {
            m_cost = CStaticDataManager.Instance.GetInt(m_costsXMLNames[idx]);
        }
        else
        {
            m_cost = CStaticDataManager.Instance.GetInt("1_2Checkpoint_1");
            CDralaviaDebug.LogError("Checkpoint Dialog Cost: default xml value");
        }

        m_messageIDs = new int[30];
        // i = 0 gives 20000 and i = 29 gives 20290.
        for(int i = 0; i < 30; i++)
        {
            m_messageIDs[i] = 20000 + (i * 10);
        }

        m_Dialog = FindElement<CDralaviaCheckpointDialog>("DialogueCheckPoint");
        // The cost is written into the first Text found under the dialog, and that Text is then
        // hidden.
        Text m_ElementText = m_Dialog.GetComponentInChildren<Text>();
        if (m_ElementText)
        {
            m_ElementText.text = m_cost.ToString();
            m_ElementText.gameObject.SetActive(false);
        }

        SetDialog();
    }

    public override void OnEnd()
    {
        m_instance = null;
        base.OnEnd();
    }

    /// <summary>
    /// A tutorial checkpoint shows the dialog passed in the params. Any other checkpoint draws a
    /// message index with Random.Range's integer form, which excludes the upper bound, so the index
    /// runs from 0 to 29. It then sets the talk flag on the checkpoint's animator.
    /// </summary>
    protected void SetDialog()
    {
        if(m_tutorialCheckpoint)
        {
            m_Dialog.SetDialog(m_tutDialog, m_cost);
        }
        else
        {
            int msgID = -1;

            // When the pool is empty, msgID stays -1 and no message opens.
            if (m_messageIDs.Length > 0)
            {
                msgID = UnityEngine.Random.Range(0, m_messageIDs.Length);
            }

            if (msgID >= 0)
            {
                m_Dialog.SetMessageIDAndOpen(m_messageIDs[msgID], m_cost);
            }

            if (m_Checkpoint.CheckpointAnimator)
            {
                m_Checkpoint.CheckpointAnimator.SetBool(CDralaviaAnimationStrings.TalkHash, true);
            }
        }
    }

    /// <summary>
    /// Closes the dialog if it is open and then checks it again. The logic is removed only when
    /// that second check reports closed, so a dialog that is still closing keeps the logic in place
    /// until another call.
    /// </summary>
    public void CloseDialog()
    {
        if (m_Checkpoint && m_Checkpoint.CheckpointAnimator)
        {
            m_Checkpoint.CheckpointAnimator.SetBool(CDralaviaAnimationStrings.TalkHash, false);
        }

        if(m_Dialog != null)
        {
            if (!m_Dialog.IsDialogClose())
            {
                m_Dialog.CloseDialog();
            }
        }

        if(m_Dialog != null)
        {
            if(m_Dialog.IsDialogClose())
            {
                if (CLogicManager.Instance != null)
                {
                    CLogicManager.Instance.RemoveLogic(this);
                }
            }
        }
    }

    /// <summary>
    /// A false result from SubPoints means the cost was not paid, and only the no-cash sound plays.
    /// On success, the level state is captured before the checkpoint is marked active, and then the
    /// dialog moves to its next message.
    /// </summary>
    public void BuyCheckPoint()
    {
        //Check how many coins player has...
        if (!DRALAVIA.CDralaviaGameManager.GetInstance().SubPoints(m_cost))
        {
            //This player cant afford to buy a checkpoint...
            CAudioManager.Instance.PlayAndFadeIn("FX_UI_shop_noCash_00", PlayType.Once, 0.0f);
        }
        else
        {
            //Save current state...
            DRALAVIA.CDralaviaLevelState.Instance.CaptureCurrentState();

            CDralaviaDebug.LogInfo("BUY Checkpoint: CaptureCurrentState");

            m_Checkpoint.Activated = true;
            CAudioManager.Instance.PlayAndFadeIn("sfx_ui_checkpoint_00", PlayType.Once, 0.0f);

            if (m_Checkpoint.CheckpointAnimator)
            {
                m_Checkpoint.CheckpointAnimator.SetTrigger(CDralaviaAnimationStrings.ActivateHash);
            }

            m_Dialog.NextMessage();
        }
    }
}
