using System;
using UnityEngine;

/// <summary>
/// Loads data files that live in a Resources folder, named by their asset path.
/// </summary>
public class CDralaviaFileLoader
{
    public enum LoadMode
    {
        EDITOR_LOAD_RESOURCES_FOLDER
    }

    /// <summary>
    /// Path of the Resources folder inside an asset folder, e.g. ("", "Data") gives
    /// "Assets/Data/Resources/".
    /// </summary>
    public string GetAbsoluteResourcesPath(string _BasePath, string _Folder)
    {
        return _BasePath + "Assets/" + _Folder + "/Resources/";
    }

    /// <summary>
    /// "Assets/Data/Resources/Data/User0.bytes" loads the resource "Data/User0"; null when missing.
    /// </summary>
    public T LoadFile<T>(LoadMode _Mode, string _Path, Type _Type) where T : UnityEngine.Object
    {
        return Resources.Load(GetResourceName(_Path)) as T;
    }

    public static string GetResourceName(string _Path)
    {
        const string folder = "Resources/";
        int start = _Path.LastIndexOf(folder);
        string name = (start >= 0) ? _Path.Substring(start + folder.Length) : _Path;
        int dot = name.LastIndexOf('.');
        return (dot > name.LastIndexOf('/')) ? name.Substring(0, dot) : name;
    }
}
