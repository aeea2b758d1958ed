// Stand-in for InControl's PlayerAction and PlayerTwoAxisAction (outside asset): an action is
// pressed while any of its bindings is held; two-axis actions combine four actions.
using System.Collections.Generic;

namespace InControl
{
	public partial class PlayerAction
	{
		public readonly string Name;
		private readonly List<BindingSource> m_Bindings = new List<BindingSource>();

		public PlayerAction(string name)
		{
			Name = name;
		}

		public void AddDefaultBinding(Key key)
		{
			m_Bindings.Add(new KeyBindingSource(key));
		}

		public void AddDefaultBinding(InputControlType control)
		{
			m_Bindings.Add(new DeviceBindingSource(control));
		}

		/// <summary>The stand-in never listens for bindings, so there is nothing to stop.</summary>
		public void StopListeningForBinding()
		{
		}

		public bool IsPressed
		{
			get
			{
				foreach (BindingSource binding in m_Bindings)
				{
					if (binding.IsHeld) return true;
				}
				return false;
			}
		}

		/// <summary>Pressed this frame and not held through any binding in the frame before.</summary>
		public bool WasPressed
		{
			get
			{
				foreach (BindingSource binding in m_Bindings)
				{
					if (binding.WasHeld) return false;
				}
				return IsPressed;
			}
		}
	}

	public partial class PlayerTwoAxisAction
	{
		public readonly PlayerAction Left;
		public readonly PlayerAction Right;
		public readonly PlayerAction Down;
		public readonly PlayerAction Up;

		public PlayerTwoAxisAction(PlayerAction negativeX, PlayerAction positiveX, PlayerAction negativeY, PlayerAction positiveY)
		{
			Left = negativeX;
			Right = positiveX;
			Down = negativeY;
			Up = positiveY;
		}

		public float X { get { return (Right.IsPressed ? 1f : 0f) - (Left.IsPressed ? 1f : 0f); } }

		public float Y { get { return (Up.IsPressed ? 1f : 0f) - (Down.IsPressed ? 1f : 0f); } }
	}
}
