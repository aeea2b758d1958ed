using UnityEngine;

/// <summary>
/// Enumeration of possible UGUIEvents
/// </summary>
[System.Flags]
public enum EUGuiEvents
{
    /// <summary>
    /// Each member is its own bit, so values combine with |. For example, PointerEnter |
    /// PointerClick is 1 + 16 = 17. Bit positions follow EventTriggerType's order, so a type's flag
    /// is 1 &lt;&lt; (int)type. Keep that order when adding members.
    /// </summary>
    PointerEnter = 1 << 0,                 // Sent when the pointer enters the object
    PointerExit = 1 << 1,                   // Sent when the pointer exits the object
    PointerDown = 1 << 2,                   // Sent when the pointer is pressed down.
    PointerUp = 1 << 3,                       // Sent when the pointer is lifted.
    PointerClick = 1 << 4,                 // Sent when the pointer is pressed and released on the same object.
    Drag = 1 << 5,                                 // Sent when a drag is occuring.
    Drop = 1 << 6,                                 // Sent when an object is dropped.
    Scroll = 1 << 7,                             // Sent when a mouse wheel scrolls.
    UpdateSelected = 1 << 8,             // Sent for every tick that the object remains selected.
    Select = 1 << 9,                             // Sent when the object becomes selected.
    Deselect = 1 << 10,                         // Sent when the object is deselected.
    Move = 1 << 11,                                 // Sent when a move axis event occurs (Left, right, up, down, etc).
    InitializePotentialDrag = 1 << 12,// Sent when an object is potentially going to be dragged.
    BeginDrag = 1 << 13,                       // Sent when the drag operation is starting.
    EndDrag = 1 << 14,                           // Sent when the drag operation is ending.
    Submit = 1 << 15,                             // Sent when the submit button is struck.
    Cancel = 1 << 16,                              // Sent when the cancel button is struck.
    /// <summary>
    /// Bit 17 lies past the last EventTriggerType value, so no trigger type maps here.
    /// </summary>
    DisableClick = 1 << 17
}
