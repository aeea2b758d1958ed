/*
 * Extension methods for UGUI Text, Button and Selectable, where SetButtonSpecialState drives a
 * button's Animator by firing a single named trigger chosen from its arguments and the button's
 * state.
 */
using UnityEngine;

namespace UnityEngine.UI
{
    public static class UnityGuiExtension
    {
        public static void LocaId(this Text _Text, int _LocaId)
        {
            
        }

        public static void Selected(this Button _Button, bool _Selected)
        {
        }

        public static bool Selected(this Button _Button)
        {
           return false;
        }

        public static void NextState(this Button _Button, CStateObjects.EState _Selected)
        {
        }

        public static CStateObjects.EState NextState(this Button _Button)
        {
            return CStateObjects.EState.STATE_NORMAL;
        }

        /// <summary>
        /// Expects an Animator component on the same GameObject as the selectable.
        /// </summary>
        public static void SetAnimatorTrigger(this Selectable _Selectable, string _TriggerName)
        {
            _Selectable.GetComponent<Animator>().SetTrigger(_TriggerName);
        }

        /// <summary>
        /// Checks in priority order, each match firing one trigger and returning: enabled gives
        /// Special, otherwise Selected() gives Highlighted, otherwise interactable gives Normal,
        /// otherwise Disabled.
        /// </summary>
        public static void SetButtonSpecialState(this Button _Button, bool _Enable)
        {
            if (_Enable)
            {
                _Button.SetAnimatorTrigger("Special");
                return;
            }

            if (_Button.Selected())
            {
                _Button.SetAnimatorTrigger("Highlighted");
                return;
            }
            if (_Button.interactable)
            {
                _Button.SetAnimatorTrigger("Normal");
                return;
            }
            _Button.SetAnimatorTrigger("Disabled");
        }
    }
}
