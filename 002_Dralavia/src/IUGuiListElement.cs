/*
 * Contract for list entries that expose their root RectTransform.
 */
using UnityEngine;
using UnityEngine.UI;

public interface IUGuiListElement
{
    RectTransform RootElement
    {
        get;
    }
}
