/*
 * Composites several cameras into one image: LateUpdate disables each registered camera so it no
 * longer renders itself, and OnRenderImage renders them manually in ascending depth into two
 * screen-sized textures, then blits a shader material that reads both. Culling mask bits decide
 * which texture a camera renders into, and m_Fade both skips a group at its extremes and is handed
 * to the material each frame. A platform-specific renderer is chosen once in Awake; the two
 * variants differ in depth buffer bits and texture handling. The render flag and screen size are
 * static and shared by every instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CCameraCombiner : MonoBehaviour, ICameraCombiner
{
	private int m_FrameSkip;

	/// <summary>
	/// Render target for cameras without mask bit 0x200, published to shaders as _CamTex.
	/// </summary>
	private RenderTexture m_LastValidSource;

	/// <summary>
	/// Render target for cameras with mask bit 0x200, published as _CamTex2.
	/// </summary>
	private RenderTexture m_LastValidSource2;

	/// <summary>
	/// Set once a camera passes the filters; the composite is blitted only while it is true, and
	/// creating the first texture clears it.
	/// </summary>
	private bool m_bTargetTextureValid;

	private bool m_bTargetTextureValid2;

	private bool m_bInitialized;

	private System.Action<RenderTexture, RenderTexture> m_Renderer;

	private Shader m_Shader;

	private Material m_Material;

	public float m_Fade;

	private List<Camera> m_CamsToCombine = new List<Camera>();

	/// <summary>
	/// Static, so DeregisterCamera emptying any instance's list stops rendering for all instances
	/// until EnableRendering(true).
	/// </summary>
	private static bool m_bRenderActive = true;

	/// <summary>
	/// Captured at type load; the Android renderer refreshes it when it recreates its first
	/// texture.
	/// </summary>
	private static Vector2 m_ScreenSize = new Vector2(Screen.width, Screen.height);

	public static Vector2 ScreenSize
	{
		get
		{
			return m_ScreenSize;
		}
	}

	public List<Camera> CamsToCombine
	{
		get
		{
			return m_CamsToCombine;
		}
		set
		{
			m_CamsToCombine = value;
		}
	}

	private void OnApplicationQuit()
	{
	}

	private void Awake()
	{
		// The renderer delegate chosen here is not changed anywhere else in this class.
		m_Shader = Shader.Find("dralavia/CameraShader");
		m_Material = new Material(m_Shader);
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			CDralaviaDebug.Log("Camera system set to: iOS renderer");
			m_Renderer = OnRenderImageIOS;
		}
		else
		{
			CDralaviaDebug.Log("Camera system set to: Android renderer");
			m_Renderer = OnRenderImageAndroid;
		}
		m_Fade = 0.5f;
	}

	private void OnEnable()
	{
	}

	private IEnumerator OnFinishedRenderingEverything()
	{
		yield return new WaitForEndOfFrame();
	}

	private void LateUpdate()
	{
		// Registered cameras are disabled each frame so Unity does not render them on its own;
		// OnRenderImage renders them through Camera.Render instead.
		for (int i = 0; i < m_CamsToCombine.Count; i++)
		{
			Camera camera = m_CamsToCombine[i];
			if (camera != null && camera.gameObject.activeInHierarchy)
			{
				camera.enabled = false;
			}
		}
		// On the first LateUpdate only, the component is disabled and re-enabled once.
		if (!m_bInitialized)
		{
			base.enabled = false;
			base.enabled = true;
			m_bInitialized = true;
		}
	}

	private void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		if (m_Renderer != null)
		{
			m_Renderer(source, destination);
		}
	}

	private void OnRenderImageAndroid(RenderTexture source, RenderTexture destination)
	{
		// While m_FrameSkip is positive a frame only decrements it and draws nothing to the
		// destination.
		if (m_FrameSkip > 0)
		{
			m_FrameSkip--;
			return;
		}
		// A texture is recreated whenever the screen size changes; replacing an existing one logs
		// a warning.
		if (m_LastValidSource == null || m_LastValidSource.width != Screen.width || m_LastValidSource.height != Screen.height)
		{
			if (m_LastValidSource != null)
			{
				CDralaviaDebug.LogWarning("Recreated camera target due to resolution change, this should not happen often!");
			}
			m_ScreenSize = new Vector2(Screen.width, Screen.height);
			m_LastValidSource = new RenderTexture(Screen.width, Screen.height, 24);
		}
		if (m_LastValidSource2 == null || m_LastValidSource2.width != Screen.width || m_LastValidSource2.height != Screen.height)
		{
			if (m_LastValidSource2 != null)
			{
				CDralaviaDebug.LogWarning("Recreated camera target due to resolution change, this should not happen often!");
			}
			m_LastValidSource2 = new RenderTexture(Screen.width, Screen.height, 24);
		}
		// A texture not yet created is configured, published to shaders and created; doing so for
		// the first one marks the composite invalid until a camera passes the filters again.
		if (!m_LastValidSource.IsCreated())
		{
			m_LastValidSource.antiAliasing = 1;
			m_LastValidSource.filterMode = FilterMode.Point;
			m_LastValidSource.SetGlobalShaderProperty("_CamTex");
			m_LastValidSource.Create();
			m_LastValidSource.MarkRestoreExpected();
			m_bTargetTextureValid = false;
		}
		if (!m_LastValidSource2.IsCreated())
		{
			m_LastValidSource2.antiAliasing = 1;
			m_LastValidSource2.filterMode = FilterMode.Point;
			m_LastValidSource2.SetGlobalShaderProperty("_CamTex2");
			m_LastValidSource2.Create();
			m_LastValidSource2.MarkRestoreExpected();
			m_bTargetTextureValid2 = false;
		}
		bool contentsDiscarded = false;
		// Contents are discarded once per frame, just before the first accepted camera renders.
		// Cameras with mask bit 0x100 are skipped; those with 0x200 go to the second texture,
		// others to the first.
		if (m_bRenderActive)
		{
			for (int i = 0; i < m_CamsToCombine.Count; i++)
			{
				Camera camera = m_CamsToCombine[i];
				if (camera == null || !camera.gameObject.activeInHierarchy || (camera.cullingMask & 0x100) != 0)
				{
					continue;
				}
				if (!contentsDiscarded)
				{
					m_LastValidSource.DiscardContents();
					m_LastValidSource2.DiscardContents();
				}
				if ((camera.cullingMask & 0x200) == 0)
				{
					// Near the fade extremes one group is skipped: fade at or above 0.999 skips
					// first-texture cameras, at or below 0.001 skips second-texture ones. With
					// fade 1 only the 0x200 cameras render.
					if (m_Fade < 0.999f)
					{
						camera.targetTexture = m_LastValidSource;
						camera.Render();
					}
				}
				else if (m_Fade > 0.001f)
				{
					camera.targetTexture = m_LastValidSource2;
					camera.Render();
				}
				// The target is reset so the camera is not left bound to the combiner's texture.
				camera.targetTexture = null;
				contentsDiscarded = true;
				m_bTargetTextureValid = true;
			}
		}
		if (m_bTargetTextureValid)
		{
			m_Material.SetFloat("_Fade", m_Fade);
			// Blits with a null source, so the material draws from the global _CamTex and _CamTex2
			// textures and the _Fade value.
			Graphics.Blit(null, destination, m_Material);
		}
	}

	/// <summary>
	/// Same flow as the Android renderer but with 16-bit depth, no contents discard or restore
	/// marking, and no ScreenSize update.
	/// </summary>
	private void OnRenderImageIOS(RenderTexture source, RenderTexture destination)
	{
		if (m_FrameSkip > 0)
		{
			m_FrameSkip--;
			return;
		}
		if (m_LastValidSource == null || m_LastValidSource.width != Screen.width || m_LastValidSource.height != Screen.height)
		{
			if (m_LastValidSource != null)
			{
				CDralaviaDebug.LogWarning("Recreated camera target due to resolution change, this should not happen often!");
			}
			m_LastValidSource = new RenderTexture(Screen.width, Screen.height, 16);
		}
		if (m_LastValidSource2 == null || m_LastValidSource2.width != Screen.width || m_LastValidSource2.height != Screen.height)
		{
			if (m_LastValidSource2 != null)
			{
				CDralaviaDebug.LogWarning("Recreated camera target due to resolution change, this should not happen often!");
			}
			m_LastValidSource2 = new RenderTexture(Screen.width, Screen.height, 16);
		}
		if (!m_LastValidSource.IsCreated())
		{
			m_LastValidSource.antiAliasing = 1;
			m_LastValidSource.filterMode = FilterMode.Point;
			m_LastValidSource.SetGlobalShaderProperty("_CamTex");
			m_LastValidSource.Create();
			m_bTargetTextureValid = false;
		}
		if (!m_LastValidSource2.IsCreated())
		{
			m_LastValidSource2.antiAliasing = 1;
			m_LastValidSource2.filterMode = FilterMode.Point;
			m_LastValidSource2.SetGlobalShaderProperty("_CamTex2");
			m_LastValidSource2.Create();
			m_bTargetTextureValid2 = false;
		}
		if (m_bRenderActive)
		{
			for (int i = 0; i < m_CamsToCombine.Count; i++)
			{
				Camera camera = m_CamsToCombine[i];
				if (camera != null && camera.gameObject.activeInHierarchy && (camera.cullingMask & 0x100) == 0)
				{
					if ((camera.cullingMask & 0x200) == 0)
					{
						if (m_Fade < 0.999f)
						{
							camera.targetTexture = m_LastValidSource;
							camera.Render();
						}
					}
					else if (m_Fade > 0.001f)
					{
						camera.targetTexture = m_LastValidSource2;
						camera.Render();
					}
					camera.targetTexture = null;
					m_bTargetTextureValid = true;
				}
			}
		}
		if (m_bTargetTextureValid)
		{
			m_Material.SetFloat("_Fade", m_Fade);
			Graphics.Blit(null, destination, m_Material);
		}
	}

	private static int CompareCameraDepths(Camera lhs, Camera rhs)
	{
		// Comparison for List.Sort: equal references tie, null sorts first, otherwise ascending
		// camera depth, which sets the render order.
		if (lhs == rhs)
		{
			return 0;
		}
		if (lhs == null)
		{
			return -1;
		}
		if (rhs == null)
		{
			return 1;
		}
		return lhs.depth.CompareTo(rhs.depth);
	}

	public void RegisterCamera(Camera camera)
	{
		// Duplicates are ignored, and the list is re-sorted on every call so render order follows
		// current depths.
		if (!m_CamsToCombine.Contains(camera))
		{
			m_CamsToCombine.Add(camera);
		}
		m_CamsToCombine.Sort(CompareCameraDepths);
	}

	public void DeregisterCamera(Camera camera)
	{
		// Removing the last camera turns rendering off globally; registering again does not turn
		// it back on.
		m_CamsToCombine.Remove(camera);
		if (m_CamsToCombine.Count == 0)
		{
			m_bRenderActive = false;
		}
	}

	public void EnableRendering(bool _bEnableRendering)
	{
		if (m_bRenderActive != _bEnableRendering)
		{
			m_bRenderActive = _bEnableRendering;
		}
	}

	public void SetFadeValue(float _Fade)
	{
		m_Fade = _Fade;
	}
}
