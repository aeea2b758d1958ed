/*
 * Static access point to one camera combiner, created lazily on first use: it finds the master
 * GameObject by its prefixed name, adds the component whose type name is in CameraCombinerName,
 * and gives the object a camera if it has none. Every public method fetches the combiner and does
 * nothing when it could not be created.
 */
using System;
using UnityEngine;

public class CameraCombinerHandler
{
	private static string m_CameraCombinerName = "CCameraCombiner";

	private static ICameraCombiner m_Combiner = null;

	/// <summary>
	/// Read only when the combiner is created, so a change after the first call has no effect on
	/// the cached combiner.
	/// </summary>
	public static string CameraCombinerName
	{
		get
		{
			return m_CameraCombinerName;
		}
		set
		{
			m_CameraCombinerName = value;
		}
	}

	private static ICameraCombiner Combiner
	{
		get
		{
			// While the master object is missing, the error is logged and m_Combiner stays null,
			// so every later call retries the lookup.
			if (m_Combiner == null)
			{
				GameObject masterObject = GameObject.Find(CUtils.GetSystemStringPrefix("MasterManagerUpdater"));
				if (masterObject != null)
				{
					Behaviour combinerBehaviour = (Behaviour)masterObject.AddComponent(Type.GetType(m_CameraCombinerName));
					if (combinerBehaviour != null)
					{
						m_Combiner = (combinerBehaviour as ICameraCombiner);
					}
					else
					{
						CDralaviaDebug.LogError("Could not create component: " + m_CameraCombinerName);
					}
					// This camera renders no layers and clears to black at depth -100; it gives
					// the combiner a camera GameObject on which Unity invokes OnRenderImage.
					if (masterObject.GetComponent<Camera>() == null)
					{
						Camera camera = masterObject.AddComponent<Camera>();
						camera.clearFlags = CameraClearFlags.SolidColor;
						camera.cullingMask = 0;
						camera.depth = -100f;
						camera.backgroundColor = Color.black;
						masterObject.tag = "MainCamera";
					}
				}
				else
				{
					CDralaviaDebug.LogError("Could not find: " + CUtils.GetSystemStringPrefix("MasterManagerUpdater"));
				}
			}
			return m_Combiner;
		}
	}

	public static void RegisterCamera(Camera _Camera)
	{
		ICameraCombiner combiner = Combiner;
		if (combiner != null)
		{
			combiner.RegisterCamera(_Camera);
		}
	}

	public static void DeregisterCamera(Camera _Camera)
	{
		ICameraCombiner combiner = Combiner;
		if (combiner != null)
		{
			combiner.DeregisterCamera(_Camera);
		}
	}

	public static void EnableRendering(bool _bEnable)
	{
		ICameraCombiner combiner = Combiner;
		if (combiner != null)
		{
			combiner.EnableRendering(_bEnable);
		}
	}

	public static void SetFadeValue(float _Fade)
	{
		ICameraCombiner combiner = Combiner;
		if (combiner != null)
		{
			combiner.SetFadeValue(_Fade);
		}
	}
}
