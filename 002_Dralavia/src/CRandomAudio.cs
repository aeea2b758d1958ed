using System.Reflection;
using UnityEngine;

/// <summary>
/// Random container: a Resources prefab naming several variants of one sound. CAudioManager
/// loads it by the container's name when no single sound prefab has that name; Play starts one
/// variant through the manager.
/// </summary>
[Obfuscation(Exclude = true)]
public class CRandomAudio : MonoBehaviour
{
    /// Namen der Sound-Prefabs, aus denen gewählt wird
    public string[] m_AudioNames;

    /// <summary>
    /// Plays the variant at _Index, or a random one for a negative index.
    /// </summary>
    public CCategorizedAudio Play(int _Index, PlayType _PlayType, float _DelayInSeconds, bool _Ducking)
    {
        if (_Index < 0)
        {
            _Index = Random.Range(0, m_AudioNames.Length);
        }
        return CAudioManager.Instance.Play(m_AudioNames[_Index], _PlayType, _DelayInSeconds, _Ducking);
    }
}
