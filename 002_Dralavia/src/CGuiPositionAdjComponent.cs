/*
 * Remembers an element's original world position and returns it translated by the GUI manager, or
 * unchanged when no manager instance exists. CGuiElement.Start applies the result once, in play
 * mode.
 */
using System.Reflection;
using UnityEngine;

[AddComponentMenu("DRALAVIAGui/GuiPositionAdjustment")]
[Obfuscation(Exclude = true)]
[Obfuscation(Exclude = true)]
public class CGuiPositionAdjComponent : MonoBehaviour
{
	public bool m_bAdjustVertically = true;

	public bool m_bAdjustHorizontally = true;

	private Vector3 m_vOrigPos;

	public Vector3 OrigPos
	{
		get { return m_vOrigPos; }
	}

	public Vector3 Init(Vector3 _vOrigPos)
	{
		m_vOrigPos = _vOrigPos;
		return GetAdjustedPosition();
	}

	public Vector3 GetAdjustedPosition()
	{
		if (CGuiManager.Instance != null)
		{
			return CGuiManager.Instance.GetTranslatedPosition(m_vOrigPos, this);
		}
		return m_vOrigPos;
	}
}
