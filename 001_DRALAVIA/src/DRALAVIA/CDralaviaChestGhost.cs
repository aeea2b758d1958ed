/*
 * Spawns a projectile from ProjectileTemplate at this object's position and aims it at the
 * player's center. FireProjectile returns early when there is no template or when the game
 * manager's player is not a CDralaviaCharacterBehavior. The shoot sound plays before the new
 * object is checked for a Projectile component.
 */
using MoreMountains.CorgiEngine;
using UnityEngine;

namespace DRALAVIA
{
    public class CDralaviaChestGhost : MonoBehaviour
    {
        public GameObject ProjectileTemplate;

        public void FireProjectile()
        {
            if (ProjectileTemplate == null)
                return;

            CDralaviaCharacterBehavior player = CDralaviaGameManager.GetInstance().Player as CDralaviaCharacterBehavior;
            if (player == null)
                return;

            // Instantiating the projectile prefab.
            GameObject newProjectile = Instantiate(ProjectileTemplate);
            if (newProjectile == null)
                return;

            CAudioManager.Instance.PlayAndFadeIn("sfx_eny_chest_ghost_shoot_00", PlayType.Flow);

            newProjectile.transform.position = transform.position;
            Projectile projectile = newProjectile.GetComponent<Projectile>();
            if (projectile == null)
                return;

            // Normalizing passes only the direction to Initialize, so a player 3 units right and 4
            // up gives (0.6, 0.8).
            Vector2 direction = player.GetCenterWorldSpace() - transform.position;
            direction.Normalize();
            projectile.Initialize(gameObject, direction, Vector2.zero);
        }
    }
}
