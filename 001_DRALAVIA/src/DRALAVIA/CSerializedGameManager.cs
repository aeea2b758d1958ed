/*
 * Object state with public fields for coins, mana upgrade, one level info and potions.
 */
using UnityEngine;
using DRALAVIA;

namespace DRALAVIA
{
    public class CSerializedGameManager : CDralaviaObjectState
    {
        public int Coins;
        public int ManaUpgrade;
        public CDralaviaLevelInfo LevelInfo;
        public EPotionType[] Potions;
    }
}
