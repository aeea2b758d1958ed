/*
 * Adds an Animator extension that reports whether its controller defines a parameter with a given
 * name, using a linear scan.
 */
using UnityEngine;

namespace DRALAVIA
{
    public static class AnimatorExtensions
    {
        public static bool HasParameter(this Animator _Anim, string _ParamName)
        {
            foreach (AnimatorControllerParameter param in _Anim.parameters)
            {
                if (param.name == _ParamName)
                    return true;
            }
            return false;
        }
    }
}
