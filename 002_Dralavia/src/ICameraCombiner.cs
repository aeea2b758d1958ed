/*
 * Contract for registering cameras and controlling their rendering and fade value.
 */
using UnityEngine;

public interface ICameraCombiner
{
    void RegisterCamera(Camera _Camera);
    void DeregisterCamera(Camera _Camera);
    void EnableRendering(bool _bEnable);
    void SetFadeValue(float _Fade);
}
