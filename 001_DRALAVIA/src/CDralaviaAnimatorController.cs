/*
 * Sets animator parameters by name on this object's Animator, or on every Animator beneath it, and
 * acts only when the controller declares a parameter with that exact name. Each call fetches the
 * component again and scans the parameter list, so calls that name an undeclared parameter do
 * nothing.
 */
using UnityEngine;

public class CDralaviaAnimatorController : MonoBehaviour
{
	public void SetTrigger(string _triggerName)
	{
		if (this.ContainsParam(base.GetComponent<Animator>(), _triggerName))
		{
			base.GetComponent<Animator>().SetTrigger(_triggerName);
		}
	}

	public void SetBool(string _paramName)
	{
		if (this.ContainsParam(base.GetComponent<Animator>(), _paramName))
		{
			base.GetComponent<Animator>().SetTrigger(_paramName);
		}
	}

	public void SetChildrenTrigger(string _triggerName)
	{
		Animator[] componentsInChildren = base.GetComponentsInChildren<Animator>();
		foreach (Animator animator in componentsInChildren)
		{
			if (this.ContainsParam(animator, _triggerName))
			{
				animator.GetComponent<Animator>().SetTrigger(_triggerName);
			}
		}
	}

	public void SetChildrenBool(string _paramName)
	{
		Animator[] componentsInChildren = base.GetComponentsInChildren<Animator>();
		foreach (Animator animator in componentsInChildren)
		{
			if (this.ContainsParam(animator, _paramName))
			{
				// Writes the negation of the current value, so two calls on the same child restore
				// its original state.
				animator.GetComponent<Animator>().SetBool(_paramName, !animator.GetComponent<Animator>().GetBool(_paramName));
			}
		}
	}

	/// <summary>
	/// Compares names with ==, which is an exact, case-sensitive match, and returns false for a
	/// controller with no parameters.
	/// </summary>
	private bool ContainsParam(Animator _Anim, string _ParamName)
	{
		AnimatorControllerParameter[] parameters = _Anim.parameters;
		foreach (AnimatorControllerParameter animatorControllerParameter in parameters)
		{
			if (animatorControllerParameter.name == _ParamName)
			{
				return true;
			}
		}
		return false;
	}
}
