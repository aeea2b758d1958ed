using UnityEngine;
using Com.LuisPedroFonseca.ProCamera2D;

using MoreMountains.CorgiEngine;
using MoreMountains.Tools;

using UniRx;

namespace DRALAVIA
{
    /// <summary>
    /// Allows the state of a treasure chest to be serialized
    /// </summary>
    public class CTreasureChestState : CDralaviaObjectState
    {
        /// whether or not the chest is open
        public bool Looted { get; set; }

        /// <summary>
        /// Empty constructor. Looted starts out false.
        /// </summary>
        public CTreasureChestState()
        {

        }
    }
}
