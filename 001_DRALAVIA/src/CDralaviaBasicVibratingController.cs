/*
 * Declares an empty class with no fields, methods or state of its own.
 */
using UnityEngine;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;

public class CDralaviaBasicVibratingController
{
}
