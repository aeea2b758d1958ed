/*
 * Holds the Resources folder paths for audio prefabs and random containers, plus the polyphony
 * limit options that CAudioManager reads from the AudioPrefab resource. Each runtime path is
 * derived on first access by stripping everything up to and including "Resources/".
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[ObfuscationAttribute(Exclude = true)]
public class CAudioManagerSettings : MonoBehaviour 
{
    [SerializeField] private string m_PrefabPath;
    [SerializeField] private string m_RandomContainerPath;

    /// <summary>
    /// Not serialized, so these stay false and 0 unless set through the properties.
    /// </summary>
    private bool m_UsePolyphonyLimit;
    private int  m_PolyphonyLimit;

    private string m_RuntimePrefabPath = String.Empty;
    private string m_RuntimeContainerPath = String.Empty;

    public string PrefabPath
    {
        set { m_PrefabPath = value; }
        get { return m_PrefabPath; }
    }

    /// <summary>
    /// e.g. SFX/Dating -> Assets/Resources/SFX/Dating
    /// </summary>
    public string RandomContainerPath
    {
        set { m_RandomContainerPath = value; }
        get { return m_RandomContainerPath; }
    }


    public string RuntimePrefabPath
    {
        get
        {
            // String.Empty marks the cached path as not yet computed, so a raw path that strips to
            // empty is recomputed on every access.
            if (m_RuntimePrefabPath == String.Empty)
            {
                m_RuntimePrefabPath = CreateRuntimePath(m_PrefabPath);
            }
            return m_RuntimePrefabPath;
        }
    }

    /// <summary>
    /// e.g. SFX/Dating -> SFX/Dating
    /// </summary>
    public string RuntimeRandomContainerPath
    {
        get
        {
            if (m_RuntimeContainerPath == String.Empty)
            {
                m_RuntimeContainerPath = CreateRuntimePath(m_RandomContainerPath);
            }
            return m_RuntimeContainerPath;
        }
    }

    public bool UsePolyphonyLimit
    {
        get { return m_UsePolyphonyLimit; }
        set { m_UsePolyphonyLimit = value; }
    }

    public int PolyphonyLimit
    {
        get
        {
            // Reports -1 while the limit is disabled.
            if ( ! m_UsePolyphonyLimit ) return -1;
            return m_PolyphonyLimit;
        }
        set { m_PolyphonyLimit = value; }
    }


    private string CreateRuntimePath(string _RawPath)
    {
        string l_RuntimePath;
        // Resources.Load takes paths relative to a Resources folder: "Assets/Resources/SFX/Dating"
        // becomes "SFX/Dating", and a path without "Resources/" is returned unchanged.
        int l_nIndex = _RawPath.IndexOf("Resources/");
        if (l_nIndex >= 0)
        {
            l_RuntimePath = _RawPath.Remove(0, l_nIndex + "Resources/".Length);
        }
        else
        {
            l_RuntimePath = _RawPath;
        }

        return l_RuntimePath;
    }
}
