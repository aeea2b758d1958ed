/*
 * Empty component marked obsolete and set to run in edit mode; it has no behaviour.
 */
using System;
using UnityEngine;

namespace DRALAVIA
{
    [ExecuteInEditMode]
    [Obsolete("Please use C Object Pixel Perfect Positioning now!")]
    public class CDralaviaPixelSnap : MonoBehaviour
    {

    }
}
