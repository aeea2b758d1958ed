/*
 * Receives hits as a CanTakeDamage and passes each one on unchanged to the linked destroy item, so
 * this collider can damage that item. With no link set, hits are ignored.
 */
using UnityEngine;

using MoreMountains.CorgiEngine;

namespace DRALAVIA
{
	public class CDralaviaTakeDamage : MonoBehaviour , CanTakeDamage
	{
        #region Public variables
        public CDralaviaDestroyItem LinkedDamageObject;
        #endregion

        #region Functionality
        /// <summary>
        /// Called whenever the object takes damage.
        /// </summary>
        /// <param name="damage">Damage.</param>
        /// <param name="instigator">Instigator.</param>
        public virtual void TakeDamage(int damage, GameObject instigator , DamageType _damageType)
        {
            if (LinkedDamageObject != null)
            {
                LinkedDamageObject.TakeDamage(damage, instigator, _damageType);
            }
        }
        #endregion
	}
}
