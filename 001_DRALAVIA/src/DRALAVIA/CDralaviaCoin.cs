/*
 * A collectible coin with a limited lifetime. Update counts LifeTime down, starts a single flicker
 * once LifeTime reaches FlickerTime, and destroys the coin at zero. Coins flagged m_inBubble stay
 * non-dynamic until a SimpleProjectile hits them or DestroyBubble is called; either one hides the
 * first child, makes the body dynamic and turns the collider solid. A CharacterBehavior touching
 * the trigger gets PointsToAdd through the GameManager, and the coin is removed.
 * DisableCollisionUntilUnderHeight keeps the coin a trigger until it drops close to a given
 * height.
 */
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

namespace DRALAVIA
{
    public class CDralaviaCoin : Coin
    {
        public bool m_inBubble;

        public float FlickerTime = 5.0f;
        public float LifeTime = 8.0f;

        private bool m_wasPlayed = false;
        private float TargetHeight;
        private bool m_activeFlicker = false;

        protected virtual void Start()
        {
            // In the fifth season, ordinary coins take their point value from static data; coins
            // that also carry CDralaviaShooterFinalCoin keep their own PointsToAdd.
            if (CDralaviaSeasonManager.Instance.IsCurrentSeason(CDralaviaSeasonManager.Season.FifthSeason))
            {
                if (GetComponent<CDralaviaShooterFinalCoin>() == null)
                {
                    PointsToAdd = CStaticDataManager.Instance.GetInt("BonusStageSmallCoin");
                }
            }
        }

        // Update is called once per frame
        protected virtual void Update()
        {
            // Once LifeTime has run out, this whole block stops. A coin whose LifeTime starts at 0
            // or less therefore never expires, never flickers, never falls from a bubble and never
            // regains solid collision.
            if (LifeTime > 0.0f)
            {
                LifeTime -= Time.deltaTime;
                if (LifeTime <= FlickerTime)
                {
                    // This runs every frame once LifeTime is within FlickerTime. With the defaults
                    // 8 and 5 that starts 3 s after spawning. The flag in ActivateFlicker lets
                    // only the first call start the coroutine.
                    ActivateFlicker(FlickerTime);
                }

                if (LifeTime <= 0.0f)
                {
                    gameObject.SetActive(false);
                    Destroy(gameObject);
                }

                // Lets the coin fall when its bubble child was hidden elsewhere. The coin must
                // have at least one child.
                if (m_inBubble == true && transform.GetChild(0).gameObject.activeSelf == false)
                {
                    GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
                }

                // Coin Collision is disabled while it is in the bubble
                if (TargetHeight != 0)
                {

                    // A TargetHeight of 0 means no check is pending, so exactly 0 cannot be used
                    // as a target. The 0.5 margin restores solid collision a little above the
                    // target: a target of 2 turns the coin solid below y 2.5.
                    if (transform.position.y < TargetHeight + 0.5f)
                    {
                        GetComponent<Collider2D>().isTrigger = false;
                        TargetHeight = 0;
                    }
                }

            }
        }

        /// <summary>
        /// Turns the collider into a trigger so the coin passes through geometry until Update sees
        /// it fall below Height + 0.5. The check only runs while LifeTime is still positive.
        /// </summary>
        public void DisableCollisionUntilUnderHeight(float Height)
        {
            GetComponent<Collider2D>().isTrigger = true;
            TargetHeight = Height;
        }

        public override void OnTriggerEnter2D(Collider2D collider)
        {
            // trigger coins if in bubble coins hits bullet
            if (collider.GetComponent<SimpleProjectile>() != null)
            {
                // A hit from a shot pops the bubble with the same steps as DestroyBubble.
                if (m_inBubble == true)
                {
                    GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
                    transform.GetChild(0).gameObject.SetActive(false);
                    GetComponent<CircleCollider2D>().isTrigger = false;
                }
            }

            // if the object we collide with is the player, we give points to the player and destroy the coin
            if (collider.GetComponent<CharacterBehavior>() == null)
            {
                return;
            }

            // _DRALAVIA: Don't play sound for spawned coins for shooter stages
            if (!GetComponent<CDralaviaShooterFinalCoin>())
            {
                CAudioManager.Instance.PlayAndFadeIn("sfx_ui_pickup_coin_00", PlayType.Flow);
            }

            GameManager.Instance.AddPoints(PointsToAdd);

            if (Effect != null)
            {
                Instantiate(Effect, transform.position, transform.rotation);
            }
            // The coin is deactivated before Destroy so it stops interacting for the rest of the
            // frame, because Unity applies Destroy only at the end of the frame.
            gameObject.SetActive(false);
            Destroy(gameObject);
        }

        // disabled called by events
        public override void onPlayerRespawnInThisCheckpoint(CheckPoint checkpoint, CharacterBehavior player)
        {
        }

        /// <summary>
        /// m_activeFlicker is never reset, so each coin flickers at most once, for _duration
        /// seconds, with 0.05 passed as the flicker speed.
        /// </summary>
        private void ActivateFlicker(float _duration)
        {
            if (m_activeFlicker)
            {
                return;
            }
            m_activeFlicker = true;
            // White with zero alpha, so the flicker alternates the sprite with a fully transparent
            // state.
            Color _flickerColor = new Color32(255, 255, 255, 0);
            StartCoroutine(MMImage.Flicker(GetComponent<Renderer>(), _flickerColor, 0.05f, _duration));
        }

        private void OnCollisionEnter2D(Collision2D collision)
        {
            // Only the first physical collision plays the fall sound; later bounces stay silent.
            if (!m_wasPlayed)
            {
                CAudioManager.Instance.PlayAndFadeIn("sfx_ui_coin_fall_00", PlayType.Flow);
                m_wasPlayed = true;
            }
        }

        public void DestroyBubble()
        {
            if (m_inBubble == true)
            {
                GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
                transform.GetChild(0).gameObject.SetActive(false);
                GetComponent<CircleCollider2D>().isTrigger = false;
            }
        }
    }
}
