/*
 * Receives animation events and forwards each one to an enemy component found on RootGameobject,
 * so an animation clip can time attacks, jumps, state changes and removal of that enemy. Every
 * forwarding method first returns if RootGameobject is unset. It then looks up its enemy type with
 * GetComponent only while the cached reference is still null, and calls that component only if one
 * was found. Each enemy type has its own cache field, so one instance can serve several enemy
 * types on the same root. DestroyObject removes the whole root rather than only the animated
 * object.
 */
using UnityEngine;
using MoreMountains.Tools;

namespace DRALAVIA
{
    public class CDralaviaAnimationEvents : MonoBehaviour
    {
        /// <summary>
        /// Object that carries the enemy components; it may be a different object from the one this
        /// script sits on, and no method does anything while it is null.
        /// </summary>
        public GameObject           RootGameobject;
        /// <summary>
        /// Caches filled lazily on the first event of each kind; while a lookup finds nothing, the
        /// field stays null and the lookup repeats on every later event.
        /// </summary>
        protected CDralaviaEnemyTreestump treestump;
        protected CDralaviaEnemyPlantfrog plantfrog;
        protected CDralaviaEnemyHornyant hornyant;
        protected CDralaviaEnemyShaman   shaman;
        protected CDralaviaEnemyMiller   miller;
        protected CDralaviaEnemyCaterpillar caterpillar;
        protected CDralaviaEnemyCrowA crowA;
        protected CDralaviaEnemyDeerHunter deerHunter;
        protected CDralaviaEnemyLizard lizard;
        
        /// <summary>
        /// Fires the treestump's projectile; the first call pays for GetComponent, and later calls
        /// reuse the cached reference.
        /// </summary>
        public void TreestumpFireProjectile()
        {
            if (RootGameobject == null)
            {
                return;
            }

            if (treestump == null)
            {
                treestump = RootGameobject.GetComponent<CDralaviaEnemyTreestump>();
            }
            
            if (treestump != null)
            {
                treestump.FireProjectile();
            }
        }

        /// <summary>
        /// Ends the treestump's attack by clearing its AttackMode flag directly instead of calling
        /// a method on it.
        /// </summary>
        public void TreestumpSink()
        {
            if (RootGameobject == null)
            {
                return;
            }

            if (treestump == null)
            {
                treestump = RootGameobject.GetComponent<CDralaviaEnemyTreestump>();
            }

            if (treestump != null)
            {
                treestump.AttackMode = false;
            }
        }

        public void PlantfrogJump()
        {
            if (RootGameobject == null)
            {
                return;
            }

            if (plantfrog == null)
            {
                plantfrog = RootGameobject.GetComponent<CDralaviaEnemyPlantfrog>();
            }

            if (plantfrog != null)
            {
                plantfrog.Jump();
            }
        }

        public void PlantfrogJumpMoveStop()
        {
            if (RootGameobject == null)
            {
                return;
            }

            if (plantfrog == null)
            {
                plantfrog = RootGameobject.GetComponent<CDralaviaEnemyPlantfrog>();
            }

            if (plantfrog != null)
            {
                plantfrog.JumpMoveStop();
            }
        }

        public void PlantfrogJumpEnd()
        {
            if (RootGameobject == null)
            {
                return;
            }

            if (plantfrog == null)
            {
                plantfrog = RootGameobject.GetComponent<CDralaviaEnemyPlantfrog>();
            }

            if (plantfrog != null)
            {
                plantfrog.JumpEnd();
            }
        }

        public void HornyantFireProjectile()
        {
            if (RootGameobject == null)
            {
                return;
            }

            if (hornyant == null)
            {
                hornyant = RootGameobject.GetComponent<CDralaviaEnemyHornyant>();
            }

            if (hornyant != null)
            {
                hornyant.FireProjectile();
            }
        }

        public void ShamanMoveUp()
        {
            if (RootGameobject == null)
            {
                return;
            }

            if (shaman == null)
            {
                shaman = RootGameobject.GetComponent<CDralaviaEnemyShaman>();
            }

            if (shaman != null)
            {
                shaman.MoveUp();
            }
        }

        public void MillerFireProjectile()
        {
            if (RootGameobject == null)
            {
                return;
            }

            if (miller == null)
            {
                miller = RootGameobject.GetComponent<CDralaviaEnemyMiller>();
            }

            if (miller != null)
            {
                miller.FireProjectile();
            }
        }

        public void CaterpillarFireProjectile()
        {
            if (RootGameobject == null)
            {
                return;
            }

            if (caterpillar == null)
            {
                caterpillar = RootGameobject.GetComponent<CDralaviaEnemyCaterpillar>();
            }

            if (caterpillar != null)
            {
                caterpillar.FireProjectile();
            }
        }

        public void CrowAInitBomb()
        {
            if (RootGameobject == null)
            {
                return;
            }

            if (crowA == null)
            {
                crowA = RootGameobject.GetComponent<CDralaviaEnemyCrowA>();
            }

            if (crowA != null)
            {
                crowA.InitBomb();
            }
        }

        public void DeerHunterFireProjectile()
        {
            if (RootGameobject == null)
            {
                return;
            }

            if (deerHunter == null)
            {
                deerHunter = RootGameobject.GetComponent<CDralaviaEnemyDeerHunter>();
            }

            if (deerHunter != null)
            {
                deerHunter.FireProjectile();
            }
        }

        /// <summary>
        /// Takes an int because animation events pass a numeric parameter. Any value above zero
        /// calls SetVulnerable(true), and zero or a negative value calls SetVulnerable(false), so 1
        /// gives true and 0 gives false.
        /// </summary>
        public void LizardSetVulnerable(int _active)
        {
            if (RootGameobject == null)
            {
                return;
            }

            if (lizard == null)
            {
                lizard = RootGameobject.GetComponent<CDralaviaEnemyLizard>();
            }

            if (lizard != null)
            {
                lizard.SetVulnerable(_active <= 0 ? false : true);
            }
        }
        
        /// <summary>
        /// Destroys RootGameobject with everything under it, including this script when it is part
        /// of that hierarchy. Unity performs the destruction after the current update, so the rest
        /// of this frame still runs.
        /// </summary>
        public void DestroyObject()
        {
            if (RootGameobject == null)
            {
                return;
            }

            GameObject.Destroy(RootGameobject);
        }
    }
}
