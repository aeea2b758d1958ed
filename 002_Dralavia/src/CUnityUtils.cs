using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Helpers over the Unity API: input positions, camera hit tests, object searches.
/// </summary>
public class CUnityUtils
{
    public static void ApplicationQuit()
    {
        Application.Quit();
    }

    public static Camera CreateOrthoMainCamera(string _Name, float _OrthoSize, float _PosZ)
    {
        GameObject cameraObject = new GameObject(_Name);
        cameraObject.tag = "MainCamera";
        cameraObject.transform.position = new Vector3(0.0f, 0.0f, _PosZ);
        Camera camera = cameraObject.AddComponent<Camera>();
        camera.orthographic = true;
        camera.orthographicSize = _OrthoSize;
        return camera;
    }

    /// <summary>
    /// Keeps a screen position inside the camera's pixel rect.
    /// </summary>
    public static Vector3 ClampCameraViewRect(Camera _Camera, Vector3 _ScreenPos)
    {
        Rect rect = _Camera.pixelRect;
        _ScreenPos.x = Mathf.Clamp(_ScreenPos.x, rect.xMin, rect.xMax);
        _ScreenPos.y = Mathf.Clamp(_ScreenPos.y, rect.yMin, rect.yMax);
        return _ScreenPos;
    }

    public static Vector2 GetInputPosInWorldspace(Vector2 _ScreenPos)
    {
        return Camera.main.ScreenToWorldPoint(_ScreenPos);
    }

    public static Vector2 GetMousePosInWorldspace()
    {
        return GetInputPosInWorldspace(Input.mousePosition);
    }

    // Normalized positions and deltas are in screen units: 0..1 across the screen.
    public static Vector2 GetMousePosNormalized()
    {
        return Normalize(Input.mousePosition);
    }

    public static Vector2 GetTouchPosNormalized(int _Index)
    {
        return Normalize(Input.GetTouch(_Index).position);
    }

    public static Vector2 GetTouchDeltaNormalized(int _Index)
    {
        return Normalize(Input.GetTouch(_Index).deltaPosition);
    }

    private static Vector2 Normalize(Vector2 _ScreenValue)
    {
        return new Vector2(_ScreenValue.x / Screen.width, _ScreenValue.y / Screen.height);
    }

    /// <summary>
    /// Angle from _From to _To in degrees, counter-clockwise positive (-180..180).
    /// </summary>
    public static float AngleSigned(Vector2 _From, Vector2 _To)
    {
        return Mathf.Atan2(_From.x * _To.y - _From.y * _To.x, _From.x * _To.x + _From.y * _To.y) * Mathf.Rad2Deg;
    }

    /// <summary>
    /// True when the screen position, seen through the camera, lies inside the x/y bounds of the
    /// transform's collider (the views are orthographic 2D).
    /// </summary>
    public static bool HitTest(Transform _Transform, Vector3 _ScreenPos, Camera _Camera)
    {
        Collider collider = _Transform.GetComponent<Collider>();
        if (collider == null || _Camera == null)
        {
            return false;
        }
        Vector3 worldPos = _Camera.ScreenToWorldPoint(_ScreenPos);
        Bounds bounds = collider.bounds;
        return worldPos.x >= bounds.min.x && worldPos.x <= bounds.max.x && worldPos.y >= bounds.min.y && worldPos.y <= bounds.max.y;
    }

    /// <summary>
    /// Depth-first search by name, the root included, inactive objects included.
    /// </summary>
    public static GameObject FindGameObject(GameObject _Root, string _Name)
    {
        if (_Root.name == _Name)
        {
            return _Root;
        }
        for (int i = 0; i < _Root.transform.childCount; ++i)
        {
            GameObject found = FindGameObject(_Root.transform.GetChild(i).gameObject, _Name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    /// <summary>
    /// All T in the object and its children, inactive ones included, appended to _Result (a new list
    /// when null).
    /// </summary>
    public static List<T> FindScripts<T>(GameObject _Root, List<T> _Result) where T : Component
    {
        if (_Result == null)
        {
            _Result = new List<T>();
        }
        _Result.AddRange(_Root.GetComponentsInChildren<T>(true));
        return _Result;
    }

    public static T FindScriptInParent<T>(GameObject _Object) where T : Component
    {
        return _Object.GetComponentInParent<T>();
    }

    /// <summary>
    /// Longest duration plus start lifetime of the particle systems in the object and its children.
    /// </summary>
    public static float ParticleGetTotaLifeTime(GameObject _Object)
    {
        float lifeTime = 0.0f;
        foreach (ParticleSystem particles in _Object.GetComponentsInChildren<ParticleSystem>())
        {
            lifeTime = Mathf.Max(lifeTime, particles.duration + particles.startLifetime);
        }
        return lifeTime;
    }
}
