/*
 * Tracks a device performance index and scales particle emission in the current scene control's
 * low, normal and high priority effect groups to match. StartDeviceQualityTest starts a
 * five-second frame count driven by OnUpdateManager; the FPS divided by 30 sets the calculated
 * index, which caps the custom index. Any change to the custom index, or a swap of SceneControl,
 * first undoes the old emission scaling with reciprocal multipliers and then applies the new
 * scaling. AdjustTextureQuality separately picks a Unity quality level from the screen resolution.
 */
using System;

public class CSceneManager : CDralaviaManagerBase
{
	//-------------------------------------------------------------------------------------------------
	private static CSceneManager instance = null;
	//-------------------------------------------------------------------------------------------------

	protected override void OnRemoveManager()
	{
		base.OnRemoveManager();
		instance = null;
	}
	protected override void OnAddManager()
	{
		// Set when the manager is added and cleared when it is removed, so Instance is null
		// outside that span.
		instance = this;
	}
	//-------------------------------------------------------------------------------------------------
	public static CSceneManager Instance
	{
		get{return instance;}
	}
	//-------------------------------------------------------------------------------------------------
	 
	internal float CalcPerformanceIndex
	{
		get{return m_CalcPerformanceIndex;}
		set{
			// Clamps the value into 0 to PerformanceIndexRef; a value below the custom index
			// pushes the custom index down through its setter, which rescales the effects.
			if (value != m_CalcPerformanceIndex){
				if (value > CGameGlobals.PerformanceIndexRef)
					value = CGameGlobals.PerformanceIndexRef;
				if (value < 0.0f)
					value = 0.0f;
				m_CalcPerformanceIndex = value;
				if (CustomPerformanceIndex > m_CalcPerformanceIndex) // always set custom index to new calc index, if calc index is lower!
					CustomPerformanceIndex = m_CalcPerformanceIndex;
			}
		}
	}
	/// <summary>
	/// Starts at the reference, so the custom index can reach the reference until a test lowers
	/// this value.
	/// </summary>
	private float m_CalcPerformanceIndex = CGameGlobals.PerformanceIndexRef;
	
	//-------------------------------------------------------------------------------------------------
	public float CustomPerformanceIndex
	{
		get{return m_CustomPerformanceIndex;}
		set{
			if (value != m_CustomPerformanceIndex){
				// Clamped to 0, to the reference and to the calculated index, in that order. The
				// effect change runs before the field is stored, so it still sees the old value.
				if (value > CGameGlobals.PerformanceIndexRef)
					value = CGameGlobals.PerformanceIndexRef;
				if (value < 0.0f)
					value = 0.0f;
				if (value > CalcPerformanceIndex)
					value = CalcPerformanceIndex;
				EvaluatePerformaceIndex(value, m_CustomPerformanceIndex);
				m_CustomPerformanceIndex = value;
			}
		}
	}
	private float m_CustomPerformanceIndex = CGameGlobals.PerformanceIndexRef;

	//-------------------------------------------------------------------------------------------------
		
	public CSceneControl SceneControl
	{
		get{return m_sceneControl;}
		set{
			// Undoes the scaling on the old control and applies it to the new one with the same
			// index; with no old control the reset does nothing.
			if (m_sceneControl != value){
				ResetSceneEffectQuality(CustomPerformanceIndex);
				m_sceneControl = value;
				SetSceneEffectQuality(CustomPerformanceIndex);
			}
		}	
	}
	private CSceneControl m_sceneControl;
	//-------------------------------------------------------------------------------------------------
	protected override void OnUpdateManager(float aTimeElapsed)
	{
		if (m_bFpsCheckActive){
			FpsUpdate();
		}
	}
	//-------------------------------------------------------------------------------------------------
	public void StartDeviceQualityTest()
	{
		StartFpsCheck();
	}
	//-------------------------------------------------------------------------------------------------
	private void EvaluatePerformaceIndex(float _newPerformanceIdx, float _oldPerforamceIdx)
	{
		// Equal values cause no rescale, so repeated sets do not stack multipliers.
		if (_newPerformanceIdx != _oldPerforamceIdx)
			ChangeSceneEffectQuality(_oldPerforamceIdx, _newPerformanceIdx);
	}
	//-------------------------------------------------------------------------------------------------

	
	//-------------------------------------------------------------------------------------------------
	// adjust rendering quality during quality call outs
	public void AdjustTextureQuality()
	{
		string str = "Full Res";
		// Low is checked first because a screen under the low thresholds also passes the middle
		// check; full resolution changes no quality level.
		if (CheckLowScreenResolution()){
			SetUnityQualityLevel("MobileFast");
			str = "Quarter Res";
		}
		else{
			if (CheckMiddleScreenResolution()){
				SetUnityQualityLevel("MobileSimple");
				str = "Half Res";
			}
		}
		if (CDevManager.Instance != null)
			CDevManager.Instance.ShowOutputText(str);
		CDralaviaDebug.Log("Quality Setting: " + str);
	}
	//-------------------------------------------------------------------------------------------------
	private bool CheckScreenResolution(float _ResX, float _ResY)
	{
		// When height is not above width, height is checked against _ResY and width against _ResX;
		// otherwise the pair is swapped. For 1920x1080 in the middle check, 1080 <= 1100, so the
		// result is true.
		float currentResY = UnityEngine.Screen.currentResolution.height;
		float currentResX = UnityEngine.Screen.currentResolution.width;
		bool portrait = true;
		if (currentResY > currentResX)
			portrait = false;
		if ( (portrait && ((currentResY <= _ResY) || (currentResX <= _ResX)))
			|| (!portrait && ((currentResX <= _ResY) || (currentResY <= _ResX))) )
			return true;
		return false;
	}
	//-------------------------------------------------------------------------------------------------
	private bool CheckMiddleScreenResolution()
	{
		if (CheckScreenResolution(1400, 1100))
			return true;
		return false;
	}
	//-------------------------------------------------------------------------------------------------
	private bool CheckLowScreenResolution()
	{
		if (CheckScreenResolution(480, 320))
			return true;
		return false;
	}
	//-------------------------------------------------------------------------------------------------
	internal void SetUnityQualityLevel(string _level)
	{
		// Searches every name, so an unknown name changes nothing and a repeated name ends on its
		// last index.
		for (int i=0; i<UnityEngine.QualitySettings.names.Length; i++){
			if (UnityEngine.QualitySettings.names[i] == _level)
				UnityEngine.QualitySettings.SetQualityLevel(i);
		}	
	}
	
	//-------------------------------------------------------------------------------------------------
	// quality check by frame rate
	//-------------------------------------------------------------------------------------------------
	
	private void FpsUpdate()
	{
		if (m_bFpsCheckActive ){
			m_FpsTimer += UnityEngine.Time.deltaTime;
			++m_FpsCount;
			// Averages over at least five seconds: 150 frames in 5.0 s give 30 FPS and an index of
			// 1.0.
			if (m_FpsTimer >= 5.0f){
				// Stops after one measurement; another StartDeviceQualityTest is needed for a new
				// one.
				m_bFpsCheckActive = false;
				m_FpsLastTestValue = m_FpsCount / m_FpsTimer;
				EvaluateFps(m_FpsLastTestValue);
			}
		}
	}
	private float m_FpsLastTestValue;
	
	//-------------------------------------------------------------------------------------------------
	private void StartFpsCheck()
	{
		// Starting again resets the timer and frame count and discards any measurement in
		// progress.
		m_bFpsCheckActive = true;
		m_FpsTimer = 0.0f;
		m_FpsCount = 0;
	}
	//-------------------------------------------------------------------------------------------------
	private bool m_bFpsCheckActive = false;
	private float m_FpsTimer = 0.0f;
	private int m_FpsCount = 0;
	//-------------------------------------------------------------------------------------------------
	private void EvaluateFps(float _calcFps)
	{
		CalcPerformanceIndex = _calcFps / 30.0f; // 30 FPS is reference Idx 1
	}
	
	//-------------------------------------------------------------------------------------------------
	// graphic quality
	
	//-------------------------------------------------------------------------------------------------
	private float GetSceneEffectQualityValue(float _performanceIndex, ScenePrioLevel _prioLevel)
	{
		// Maps the index to an emission multiplier, with a floor for each priority: 0 for low,
		// 0.33 for normal and 0.5 for high. Above the reference the multiplier is 1. In between it
		// rises linearly from the floor, for example 0.5 + (0.5 / (Ref - Min)) * (index - Min) for high.
		float qualityValue = 1.0f;
		// Normal at the midpoint between Min and the reference gives 0.33 + 0.67 times 0.5, which
		// is 0.665.
		switch (_prioLevel) {
		case ScenePrioLevel.Low:
			if (_performanceIndex <= CGameGlobals.PerformanceIndexMin)
				qualityValue = 0.0f;
			else {
				if (_performanceIndex > CGameGlobals.PerformanceIndexRef)
					qualityValue = 1.0f;
				else {
					qualityValue = ((1.0f - 0.0f) / (CGameGlobals.PerformanceIndexRef - CGameGlobals.PerformanceIndexMin)) * (_performanceIndex - CGameGlobals.PerformanceIndexMin) + 0.0f;
				}
			}
			break;
		case ScenePrioLevel.Normal:
			if (_performanceIndex <= CGameGlobals.PerformanceIndexMin)
				qualityValue = 0.33F;
			else {
				if (_performanceIndex > CGameGlobals.PerformanceIndexRef)
					qualityValue = 1.0f;
				else {
					qualityValue = ((1.0f - 0.33F) / (CGameGlobals.PerformanceIndexRef - CGameGlobals.PerformanceIndexMin)) * (_performanceIndex - CGameGlobals.PerformanceIndexMin) + 0.33F;
				}
			}
			break;
		case ScenePrioLevel.High:
			if (_performanceIndex <= CGameGlobals.PerformanceIndexMin)
				qualityValue = 0.5f;
			else {
				if (_performanceIndex > CGameGlobals.PerformanceIndexRef)
					qualityValue = 1.0f;
				else {
					qualityValue = ((1.0f - 0.5f) / (CGameGlobals.PerformanceIndexRef - CGameGlobals.PerformanceIndexMin)) * (_performanceIndex - CGameGlobals.PerformanceIndexMin) + 0.5f;
				}
			}
			break;
		}
		CDralaviaDebug.Log(qualityValue.ToString());
		return qualityValue;
	}
	//-------------------------------------------------------------------------------------------------
	private void ChangeSceneEffectQuality(float _oldPerformanceIndex, float _newPerformanceIndex)
	{
		// Order matters: the old multipliers must be undone before the new ones are applied, or
		// the scaling would stack.
		ResetSceneEffectQuality(_oldPerformanceIndex);
		SetSceneEffectQuality(_newPerformanceIndex);
	}
	//-------------------------------------------------------------------------------------------------
	private void SetSceneEffectQuality(float _PerformanceIndex)
	{
		// With no SceneControl nothing is scaled; assigning one later applies the current custom
		// index.
		if (SceneControl != null) {
			// An index of 1.0 leaves emission untouched; ResetSceneEffectQuality skips the same
			// value, so the two stay matched.
			if (_PerformanceIndex != 1.0f) { // skip for standard quality
				float qualityValue = GetSceneEffectQualityValue(_PerformanceIndex, ScenePrioLevel.Low);
				SetScenePrioGroupEffectQuality(SceneControl.LowPrioEffects, qualityValue);	
				qualityValue = GetSceneEffectQualityValue(_PerformanceIndex, ScenePrioLevel.Normal);
				SetScenePrioGroupEffectQuality(SceneControl.NormalPrioEffects, qualityValue);
				qualityValue = GetSceneEffectQualityValue(_PerformanceIndex, ScenePrioLevel.High);
				SetScenePrioGroupEffectQuality(SceneControl.HighPrioEffects, qualityValue);
			}	
		}
	}
	
	//-------------------------------------------------------------------------------------------------
	private void ResetSceneEffectQuality(float _oldPerformanceIndex)
	{
		// reset old
		if (SceneControl != null) {
			if (_oldPerformanceIndex != 1.0f) { // skip for standard quality
				float qualityValue = GetSceneEffectQualityValue(_oldPerformanceIndex, ScenePrioLevel.Low);
				float manVal;
				// A quality of 0 cannot be inverted, so 0 is passed on instead, which makes
				// SetScenePrioGroupEffectQuality toggle the active state back.
				if (qualityValue <= 0.0f)
					manVal = 0.0f;
				else
					manVal = 1.0f / qualityValue;
				SetScenePrioGroupEffectQuality(SceneControl.LowPrioEffects, manVal);
				qualityValue = GetSceneEffectQualityValue(_oldPerformanceIndex, ScenePrioLevel.Normal);
				if (qualityValue <= 0.0f)
					manVal = 0.0f;
				else
					manVal = 1.0f / qualityValue;
				SetScenePrioGroupEffectQuality(SceneControl.NormalPrioEffects, manVal);
				qualityValue = GetSceneEffectQualityValue(_oldPerformanceIndex, ScenePrioLevel.Normal);
				if (qualityValue <= 0.0f)
					manVal = 0.0f;
				else
					manVal = 1.0f / qualityValue;
				// High never falls below 0.5, so its reciprocal stays finite; 0.5 gives a
				// multiplier of 2.
				manVal = 1.0f / GetSceneEffectQualityValue(_oldPerformanceIndex, ScenePrioLevel.High);
				SetScenePrioGroupEffectQuality(SceneControl.HighPrioEffects, manVal);
			}	
		}	
	}
	
	//-------------------------------------------------------------------------------------------------
	private void SetScenePrioGroupEffectQuality(UnityEngine.GameObject[] _group, float _qualityValue)
	{
		// Positive values multiply emission, so a Set by q followed by a Reset by 1/q restores it:
		// 20 times 0.5, then times 2, gives 20. Zero or less flips the object's active state, so a
		// Set and Reset pair at 0 turns the object off and back on. Both ParticleSystem and the
		// legacy ParticleEmitter are handled.
		for (int i=0; i<_group.Length; ++i) {
			UnityEngine.ParticleSystem partEmit = _group[i].GetComponent<UnityEngine.ParticleSystem>();
			if (partEmit != null){
				if (_qualityValue > 0.0f)
					partEmit.emissionRate *=_qualityValue;
				else{
					if (partEmit.gameObject.active)
							partEmit.gameObject.active = false;
						else
							partEmit.gameObject.active = true;
				}
			}
			
			UnityEngine.ParticleEmitter partEmitter = _group[i].GetComponent<UnityEngine.ParticleEmitter>();
			if (partEmitter != null){
				if (_qualityValue > 0.0f) {
					partEmitter.minEmission *=_qualityValue;
					partEmitter.maxEmission *=_qualityValue;
				}
				else{
					if (partEmitter.gameObject.active)
							partEmitter.gameObject.active = false;
						else
							partEmitter.gameObject.active = true;
				}
			}
		}
	}
}
