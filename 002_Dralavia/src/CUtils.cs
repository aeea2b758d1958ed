using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Engine-independent helpers: frame time, clamping, easing and binary stream values.
/// </summary>
public class CUtils
{
    public enum EaseType
    {
        Linear
    }

    /// <summary>
    /// Name of an object the framework creates for itself, e.g. "__MasterManagerUpdater".
    /// </summary>
    public static string GetSystemStringPrefix(string _Name)
    {
        return "__" + _Name;
    }

    // Frame time scaled by Time.timeScale.
    public static float DeltaTime
    {
        get { return Time.deltaTime; }
    }

    // Frame time that ignores Time.timeScale (pauses, slow motion).
    public static float DeltaTimeUnaffected
    {
        get { return Time.unscaledDeltaTime; }
    }

    public static float Clamp(float _Value, float _Min, float _Max)
    {
        if (_Value < _Min)
        {
            return _Min;
        }
        if (_Value > _Max)
        {
            return _Max;
        }
        return _Value;
    }

    public static float GetEaseFactor(EaseType _Type, float _Value, float _Target, float _Range)
    {
        return GetEaseFactor(_Type, _Value, _Target, _Range, 0.0f);
    }

    /// <summary>
    /// 0 at the target growing to 1 at _Range away from it, never below _MinFactor. For example a
    /// distance of 100 with range 500 and minimum 0.2 gives 0.2, a distance of 250 gives 0.5.
    /// </summary>
    public static float GetEaseFactor(EaseType _Type, float _Value, float _Target, float _Range, float _MinFactor)
    {
        float factor = (_Range != 0.0f) ? Math.Abs(_Value - _Target) / _Range : 1.0f;
        return Clamp(factor, _MinFactor, 1.0f);
    }

    public static void WriteToStream(Stream _Stream, int _Value)
    {
        byte[] bytes = BitConverter.GetBytes(_Value);
        _Stream.Write(bytes, 0, bytes.Length);
    }

    public static void WriteToStream(Stream _Stream, float _Value)
    {
        byte[] bytes = BitConverter.GetBytes(_Value);
        _Stream.Write(bytes, 0, bytes.Length);
    }

    public static void WriteToStream(Stream _Stream, bool _Value)
    {
        _Stream.WriteByte(_Value ? (byte)1 : (byte)0);
    }

    public static int ReadFromStreamInt(Stream _Stream)
    {
        return BitConverter.ToInt32(ReadBytes(_Stream, 4), 0);
    }

    public static float ReadFromStreamFloat(Stream _Stream)
    {
        return BitConverter.ToSingle(ReadBytes(_Stream, 4), 0);
    }

    public static bool ReadFromStreamBool(Stream _Stream)
    {
        return ReadBytes(_Stream, 1)[0] != 0;
    }

    private static byte[] ReadBytes(Stream _Stream, int _Count)
    {
        byte[] bytes = new byte[_Count];
        if (_Stream.Read(bytes, 0, _Count) != _Count)
        {
            throw new EndOfStreamException();
        }
        return bytes;
    }
}
