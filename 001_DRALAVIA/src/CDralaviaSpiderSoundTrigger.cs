/*
 * Starts the spider's two on-screen sounds once the camera enters this trigger. While the spider
 * lives, the sounds fade with camera distance, and vibration follows while it walks. Volume and
 * vibration change only while the camera is above the trigger: within 4.5 units they scale with
 * nearness, and beyond that the sounds are silenced.
 */
using UnityEngine;

public class CDralaviaSpiderSoundTrigger : MonoBehaviour
{
    [SerializeField]
    CCategorizedAudio m_spiderOnScreen;
    [SerializeField]
    CCategorizedAudio m_spiderOnScreen2;

    bool m_soundActive;

    CDralaviaEnemySpitefulSpider m_spider;

    void Start()
    {
        m_spider = GetComponentInParent<CDralaviaEnemySpitefulSpider>();
    }

    // Update is called once per frame
    void Update()
    {
        if (m_soundActive && !m_spider.IsDead())
        {
            var cam = DRALAVIA.CDralaviaCameraManager.Instance.CameraStart.transform.position;
            // Z is flattened so the distance is measured in the 2D plane.
            cam.z = 0;

            if (Vector3.Distance(transform.position, cam) < 4.5f)
            {
                if (cam.y > transform.position.y)
                {
                    // Volume is half the distance left inside 4.5 units, scaled by the SFX
                    // category volume: at distance 3.5 it is 0.5, and at 1.5 it is 1.5.
                    var vol = (4.5f - Vector3.Distance(transform.position, cam)) / 2;
                    float catVol = CAudioManager.Instance.GetCategoryVolume(AudioCategory.SFX);

                    if (m_spiderOnScreen)
                    {
                        m_spiderOnScreen.AudioSource.volume = vol * catVol;
                    }
                    if (m_spiderOnScreen2)
                    {
                        m_spiderOnScreen2.AudioSource.volume = vol * catVol;
                    }
                    if (m_spider.IsWalking())
                    {
                        // Vibration runs only above volume 0.6, which means closer than 3.3 units,
                        // with strength vol minus 0.55: at distance 2.5, volume 1.0 gives 0.45.
                        if (vol > 0.6f)
                        {
                            MoreMountains.CorgiEngine.InputManager.Instance.StartVibra(vol - 0.55f);
                        }
                        else
                        {
                            MoreMountains.CorgiEngine.InputManager.Instance.StopVibra();
                        }
                    }
                    return;
                }
            }
            if (cam.y > transform.position.y)
            {
                if (m_spiderOnScreen)
                {
                    m_spiderOnScreen.AudioSource.volume = 0;
                }
                if (m_spiderOnScreen2)
                {
                    m_spiderOnScreen2.AudioSource.volume = 0;
                }
                if (m_spider.IsWalking())
                {
                    MoreMountains.CorgiEngine.InputManager.Instance.StopVibra();
                }
            }
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // The null check starts the sounds once, even if the camera enters again.
        if (other.GetComponent<Camera>() && m_spiderOnScreen == null)
        {
            m_spiderOnScreen = CAudioManager.Instance.PlayAndFadeIn("sfx_boss_spider_onscreen_00", PlayType.NO_STOP);
            m_spiderOnScreen2 = CAudioManager.Instance.PlayAndFadeIn("sfx_boss_spider_onscreen_01", PlayType.NO_STOP);
            m_soundActive = true;
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (m_spider.IsWalking() && other.transform.tag == "Player")
        {
            MoreMountains.CorgiEngine.InputManager.Instance.StopVibra();
        }
    }
}
