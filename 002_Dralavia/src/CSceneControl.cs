using System;
using UnityEngine;

/// <summary>
/// Per-scene settings object ("SceneControl"): the effect groups that CSceneManager scales by
/// device performance and the parallax layers that CCamera moves. It hands itself to CSceneManager
/// on Start and takes itself back on destroy.
/// </summary>
public class CSceneControl : MonoBehaviour
{
    [Serializable]
    public class CSceneLayer
    {
        public GameObject LayerObject;
        public float ParallaxRelation;
    }

    public GameObject[] LowPrioEffects;
    public GameObject[] NormalPrioEffects;
    public GameObject[] HighPrioEffects;

    public CSceneLayer[] SceneLayers;

    // Start positions of the layers, the origin of the parallax offset.
    [NonSerialized]
    public Vector3[] SceneLayerOriginalPositions;

    private void Awake()
    {
        SceneLayerOriginalPositions = new Vector3[SceneLayers != null ? SceneLayers.Length : 0];
        for (int i = 0; i < SceneLayerOriginalPositions.Length; ++i)
        {
            if (SceneLayers[i] != null && SceneLayers[i].LayerObject != null)
            {
                SceneLayerOriginalPositions[i] = SceneLayers[i].LayerObject.transform.position;
            }
        }
    }

    private void Start()
    {
        if (CSceneManager.Instance != null)
        {
            CSceneManager.Instance.SceneControl = this;
        }
    }

    private void OnDestroy()
    {
        if (CSceneManager.Instance != null && CSceneManager.Instance.SceneControl == this)
        {
            CSceneManager.Instance.SceneControl = null;
        }
    }
}
