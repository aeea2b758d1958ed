/*
 * Outro variant of the intro story sequence: Confirm calls ButtonPress and Skip jumps to the outro
 * credits. NextStoryPart steps through the children of m_storyParts and starts the credits after
 * the last one.
 */
using System.Collections;
using System.Collections.Generic;
using DRALAVIA;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

public class CDralaviaOutro : CDralaviaIntro
{
    protected override void NavMenu()
    {
        if (InputManager.Instance.m_playerActions == null)
        {
            InputManager.Instance.ResetPlayerActions();
        }

        if (InputManager.Instance.m_playerActions.Confirm.WasPressed)
        {
            ButtonPress();
        }
        else if (InputManager.Instance.m_playerActions.Skip.WasPressed)
        {
            CDralaviaStoryOutro.Instance.StartOutroCredits();
            m_canNav = true;
        }
    }

    protected override IEnumerator NextStoryPart(float _waitTime)
    {
        yield return new WaitForSeconds(_waitTime);
        m_storyParts.GetChild(m_storyInx).gameObject.SetActive(false);

        // With three parts, leaving part 2 makes the index 3, so nothing more is shown and the
        // credits start after the 0.1 second wait.
        m_storyInx++;
        if (m_storyInx < m_storyParts.childCount)
        {
            m_storyParts.GetChild(m_storyInx).gameObject.SetActive(true);
        }

        yield return new WaitForSeconds(0.1f);

        if (m_storyInx >= m_storyParts.childCount)
        {
            CDralaviaStoryOutro.Instance.StartOutroCredits();
            m_canNav = true;
            yield return null;
        }
        else
        {
            // Text ids use the same index as the story parts, so m_textLocIds needs at least as
            // many entries as m_storyParts has children.
            m_txtBox.text = CDralaviaLocaManager.GetInstance().Get(m_textLocIds[m_storyInx]);
            OpenAnim();
            StartCoroutine(ShowText(true, 1f));
        }
    }
}
