/*
 * Internal contract for an item pool that can be cleared.
 */
using UnityEngine;
using UnityEngine.UI;

internal interface IItemPool
{
    void ClearPool();
}
