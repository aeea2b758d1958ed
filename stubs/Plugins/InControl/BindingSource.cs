// Stand-in for InControl's binding sources, Key and InputControlType (outside asset): key
// bindings read the engine's keyboard; device bindings read a pad, and none is attached.
using UnityEngine;

namespace InControl
{
	public abstract partial class BindingSource
	{
		public abstract string Name { get; }
		public abstract string DeviceName { get; }
		internal abstract bool IsHeld { get; }
		/// <summary>Held in the frame before this one.</summary>
		internal abstract bool WasHeld { get; }

		public static bool operator ==(BindingSource a, BindingSource b)
		{
			if (ReferenceEquals(a, b)) return true;
			if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return false;
			return a.GetType() == b.GetType() && a.Name == b.Name;
		}

		public static bool operator !=(BindingSource a, BindingSource b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return this == obj as BindingSource;
		}

		public override int GetHashCode()
		{
			return Name.GetHashCode();
		}
	}

	public partial class KeyBindingSource : BindingSource
	{
		private readonly Key m_Key;

		public KeyBindingSource(Key key)
		{
			m_Key = key;
		}

		public override string Name { get { return m_Key.ToString(); } }
		public override string DeviceName { get { return "Keyboard"; } }

		// In the order of Key; Shift stands for either shift key.
		private static readonly KeyCode[][] s_Codes =
		{
			new[] { KeyCode.Escape }, new[] { KeyCode.LeftArrow }, new[] { KeyCode.RightArrow },
			new[] { KeyCode.UpArrow }, new[] { KeyCode.DownArrow }, new[] { KeyCode.A }, new[] { KeyCode.D },
			new[] { KeyCode.W }, new[] { KeyCode.S }, new[] { KeyCode.Space }, new[] { KeyCode.J },
			new[] { KeyCode.K }, new[] { KeyCode.L }, new[] { KeyCode.O }, new[] { KeyCode.Q }, new[] { KeyCode.U },
			new[] { KeyCode.I }, new[] { KeyCode.E }, new[] { KeyCode.Return }, new[] { KeyCode.Backspace },
			new[] { KeyCode.LeftShift, KeyCode.RightShift }
		};

		private KeyCode[] Codes { get { return s_Codes[(int)m_Key]; } }

		internal override bool IsHeld
		{
			get
			{
				foreach (KeyCode code in Codes)
				{
					if (Input.GetKey(code)) return true;
				}
				return false;
			}
		}

		internal override bool WasHeld
		{
			get
			{
				foreach (KeyCode code in Codes)
				{
					if ((Input.GetKey(code) && !Input.GetKeyDown(code)) || Input.GetKeyUp(code)) return true;
				}
				return false;
			}
		}
	}

	public partial class DeviceBindingSource : BindingSource
	{
		private readonly InputControlType m_Control;

		public DeviceBindingSource(InputControlType control)
		{
			m_Control = control;
		}

		public override string Name { get { return m_Control.ToString(); } }
		public override string DeviceName { get { return "Controller"; } }
		// No pad is attached to the stand-in (InputManager.Devices is empty).
		internal override bool IsHeld { get { return false; } }
		internal override bool WasHeld { get { return false; } }
	}

	/// <summary>
	/// Holds only these keys, unlike InControl's much larger Key enum, so their numeric values
	/// differ from the library's.
	/// </summary>
	public enum Key
	{
		Escape, LeftArrow, RightArrow, UpArrow, DownArrow, A, D, W, S, Space, J, K, L, O, Q, U, I, E,
		Return, Backspace, Shift
	}

	/// <summary>
	/// InControl's InputControlType has many more controls in another order, so these numeric
	/// values differ from the library's.
	/// </summary>
	public enum InputControlType
	{
		DPadUp, DPadDown, DPadLeft, DPadRight,
		LeftStickUp, LeftStickDown, LeftStickLeft, LeftStickRight,
		Action1, Action2, Action3, Action4,
		LeftBumper, RightBumper, LeftTrigger, RightTrigger,
		Start, Options, System, Menu, TouchPadButton
	}
}
