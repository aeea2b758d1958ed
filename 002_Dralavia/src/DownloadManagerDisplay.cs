/*
 * Shows the download manager's status as localized text on a sibling CGuiTextComponent and
 * refreshes it every frame. Update picks one message in priority order. A pending static error
 * message comes first. Next comes the active downloader's state, with progress counts and a
 * percentage. When no downloader instance exists, it shows an HD-mode summary instead. The
 * component removes itself in Awake if no text component is found.
 */
using System;
using UnityEngine;
using System.Reflection;

[Obfuscation(Exclude = true)]
[RequireComponent (typeof(CGuiTextComponent))]
public class DownloadManagerDisplay : MonoBehaviour {
	
	private CGuiTextComponent cacheText;
	
	public void Awake()
	{
		cacheText = GetComponent<CGuiTextComponent>();
		if (cacheText == null)
		{
			CDralaviaDebug.LogWarning("DownloadManagerDisplay-Component needs CGuiTextComponent!");
			Destroy(this);
			return;
		}
	}
	
	public void Update()
	{
		if (cacheText != null)
		{
            // The error takes precedence over everything else, even while a downloader instance is
            // running.
            if (!String.IsNullOrEmpty(DownloadManager.ErrorMessage))
            {
                cacheText.Text = CDralaviaLocaManager.GetInstance().Get( 1001076, DownloadManager.ErrorMessage);
				return;
            }
			if (null != DownloadManager.instance)
			{
				if (DownloadManager.instance.ActState == DownloadManager.DownloadState.Init)
				{
                    cacheText.Text = CDralaviaLocaManager.GetInstance().Get(1001070);
				}
				else if (DownloadManager.instance.ActState == DownloadManager.DownloadState.CheckFiles)
				{
                    cacheText.Text = CDralaviaLocaManager.GetInstance().Get(1001071);
				}
				else if (DownloadManager.instance.ActState == DownloadManager.DownloadState.WaitForCheckFiles)
				{
					// CheckProgress.Current and Num are passed as format arguments to the
					// localized text.
					cacheText.Text = CDralaviaLocaManager.GetInstance().Get(1001990, DownloadManager.instance.CheckProgress.Current, DownloadManager.instance.CheckProgress.Num);
				}
				else if (DownloadManager.instance.ActState == DownloadManager.DownloadState.DownloadInit || DownloadManager.instance.ActState == DownloadManager.DownloadState.DownloadFile)
				{
                    // The file index is shown one-based. With DownloadedCount 3 and ListLength 5,
                    // the text gets 4 and 8. LastPercent is treated as a 0–1 fraction, so 0.456
                    // becomes 46.
                    cacheText.Text = CDralaviaLocaManager.GetInstance().Get(1001072, (DownloadManager.instance.DownloadedCount+1), (DownloadManager.instance.ListLength+DownloadManager.instance.DownloadedCount), Mathf.Round(DownloadManager.instance.LastPercent*100));
				}
				else if (DownloadManager.instance.ActState == DownloadManager.DownloadState.WaitForUnpacking)
				{
                    // Uses the same counts as the download step, with the unpack percentage
                    // rounded the same way.
                    cacheText.Text = CDralaviaLocaManager.GetInstance().Get(1001073, (DownloadManager.instance.DownloadedCount + 1), (DownloadManager.instance.ListLength + DownloadManager.instance.DownloadedCount), Mathf.Round(DownloadManager.instance.UnpackProgress.Percentage * 100));
				}
				else if (DownloadManager.instance.ActState == DownloadManager.DownloadState.DownloadedAll)
				{
                    cacheText.Text = CDralaviaLocaManager.GetInstance().Get(1001074);
				}
				else
				{
					// Any other state shows placeholder dots.
					cacheText.Text = "...";
				}
			}
			else
			{
                // Without a running instance, the text depends on whether HD mode is on and
                // whether the HD download finished; the non-HD, unfinished case shows "--".
                if (DownloadManager.HDModeIsOn)
                {
                    if (DownloadManager.HDDownloadFinished)
                    {
                        cacheText.Text = CDralaviaLocaManager.GetInstance().Get(1001077);
                    }
                    else
                    {
                        cacheText.Text = CDralaviaLocaManager.GetInstance().Get(1001078);
                    }
                }
                else
                {
                    if (DownloadManager.HDDownloadFinished)
                    {
                        cacheText.Text = CDralaviaLocaManager.GetInstance().Get(1001075);
                    }
                    else
                    {
                        cacheText.Text = "--";
                    }
                }
			}
		}
	}
}
