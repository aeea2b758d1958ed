using UnityEngine;
using MoreMountains.Tools;
using MoreMountains.CorgiEngine;

namespace DRALAVIA
{
    /// <summary>
    /// Damages the object tagged Player, and for other colliders damages a CDralaviaHealthEnemy instead.
    /// </summary>
    public class CDralaviaGiveDamage : GiveDamageToPlayer
    {
        protected override void OnTriggerEnter2D(Collider2D collider)
        {
            // if what we're colliding with isn't a MMCharacter, we do nothing and exit
            if (!this.enabled)
            {
                return;
            }

            CharacterBehavior character = collider.GetComponent<CharacterBehavior>();

            if (character != null)
            {
                // Characters without the Player tag are skipped entirely, even though they have
                // CharacterBehavior.
                if (collider.tag != "Player")
                    return;

                // we communicate to the damageable what direction it gets hit from
                CorgiController characterCorgiController = character.GetComponent<CorgiController>();

                // Knockback is only applied while the character is alive, but the damage call
                // below still runs.
                if (character.Health > 0)
                {
                    SetCollisionForce(characterCorgiController);
                }

                // we apply and send the damage
                character.TakeDamage(DamageToGive, this.gameObject, DamageType.Normal);
            }
            else
            {
                CDralaviaHealthEnemy healthEnemy = collider.GetComponent<CDralaviaHealthEnemy>();
                if (healthEnemy == null)
                {
                    return;
                }

                healthEnemy.TakeDamage(DamageToGive, this.gameObject, DamageType.Normal);
            }
        }
    }
}
