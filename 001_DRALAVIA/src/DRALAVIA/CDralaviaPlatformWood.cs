using UnityEngine;
using MoreMountains.CorgiEngine;
using Com.LuisPedroFonseca.ProCamera2D;
using MoreMountains.Tools;

using SensorToolkit;
using UniRx;

namespace DRALAVIA
{
	/// <summary>
	/// Adds no behaviour of its own and differs from CDralaviaPlatform only by type.
	/// </summary>
	public class CDralaviaPlatformWood : CDralaviaPlatform
	{
	}
}
