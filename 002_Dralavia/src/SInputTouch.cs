/*
 * Holds a writable copy of a Unity Touch. CopyFrom overwrites all five fields, and ToString prints
 * only position and delta.
 */
using UnityEngine;

public struct SInputTouch
{
	public Vector2		position;
	public Vector2		deltaPosition;
	public TouchPhase	phase;
	public int			tapCount;
	public int			fingerId;
	
	public void CopyFrom( Touch _touch )
	{
		position	= _touch.position;
		deltaPosition = _touch.deltaPosition;
		phase = _touch.phase;
		tapCount = _touch.tapCount;
		fingerId = _touch.fingerId;
	}
	
	public override string ToString () 
	{
		return "p: " + position + " d: " + deltaPosition;
	}
}
