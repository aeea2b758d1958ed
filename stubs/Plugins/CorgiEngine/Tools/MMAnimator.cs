// Stands in for the Corgi Engine asset's MoreMountains.Tools.MMAnimator.
using UnityEngine;

namespace MoreMountains.Tools
{
	/// <summary>
	/// Animator parameter setters.
	/// </summary>
	public static partial class MMAnimator
	{
		/// <summary>
		/// These setters skip the asset's check that the animator has the parameter.
		/// </summary>
		public static void UpdateAnimatorBool(Animator animator, int parameter, bool value)
		{
			animator.SetBool(parameter, value);
		}

		public static void UpdateAnimatorBool(Animator animator, string parameterName, bool value)
		{
			animator.SetBool(parameterName, value);
		}

		public static void UpdateAnimatorInteger(Animator animator, int parameter, int value)
		{
			animator.SetInteger(parameter, value);
		}

		public static void UpdateAnimatorFloat(Animator animator, int parameter, float value)
		{
			animator.SetFloat(parameter, value);
		}

		public static void UpdateAnimatorFloat(Animator animator, string parameterName, float value)
		{
			animator.SetFloat(parameterName, value);
		}
	}
}
