// Stand-in for InControl's InputManager and InputDevice (outside asset): the device list stays
// empty, since no pad is attached to the stand-in.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace InControl
{
	public static partial class InputManager
	{
		public static event Action<InputDevice> OnDeviceAttached;
		public static event Action<InputDevice> OnDeviceDetached;
		public static event Action<InputDevice> OnActiveDeviceChanged;

		private static readonly List<InputDevice> s_Devices = new List<InputDevice>();
		public static readonly ReadOnlyCollection<InputDevice> Devices = new ReadOnlyCollection<InputDevice>(s_Devices);

		internal static void ResetInternal()
		{
			OnDeviceAttached = null;
			OnDeviceDetached = null;
			OnActiveDeviceChanged = null;
		}
	}

	public partial class InputDevice
	{
		public static readonly InputDevice Null = new InputDevice();

		public InputDeviceStyle DeviceStyle { get; protected set; }
	}

	public enum InputDeviceStyle
	{
		Unknown, NintendoSwitch, PlayStation4, Xbox360, XboxOne
	}
}
