// Stands in for the Corgi Engine asset's MoreMountains.Tools.ExtensionMethods.
using UnityEngine;

namespace MoreMountains.Tools
{
	public static partial class ExtensionMethods
	{
		/// <summary>
		/// True when the animator has a parameter of that name and type.
		/// </summary>
		public static bool HasParameterOfType(this Animator self, string name, AnimatorControllerParameterType type)
		{
			if (string.IsNullOrEmpty(name))
			{
				return false;
			}
			foreach (AnimatorControllerParameter parameter in self.parameters)
			{
				if (parameter.type == type && parameter.name == name)
				{
					return true;
				}
			}
			return false;
		}
	}
}
