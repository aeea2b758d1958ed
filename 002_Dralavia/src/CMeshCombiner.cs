/*
 * Merges the meshes of active children into one mesh per combiner group, disables the original
 * renderers and draws the merged meshes itself each LateUpdate. Start or UpdateMeshes marks the
 * set dirty, and LateUpdate then rebuilds the groups through _UpdateMeshes before drawing. Groups
 * come from an optional component of the type passed to UpdateMeshes, which must implement
 * IMeshCombinerParams; without it every mesh falls into group 0.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class CMeshCombiner : MonoBehaviour
{
    private struct SRenderInfo
    {
        internal Mesh       m_Mesh;
        internal Material   m_Material;
    }

    private class CCombineInfo
    {
        internal List<CombineInstance> m_CombinerList;
        internal Material m_Material;

        internal void Reset()
        {
            m_CombinerList.Clear();
            m_Material = null;
        }
    }

    /// <summary>
    /// Combined mesh and material for each group key; these meshes are created here and destroyed
    /// before each rebuild.
    /// </summary>
    Dictionary<int, SRenderInfo> m_GroupedMeshs = new Dictionary<int, SRenderInfo>(128);
    /// <summary>
    /// Reused between rebuilds: Reset empties the lists but keeps the keys, and the rebuild skips
    /// groups left empty.
    /// </summary>
    Dictionary<int, CCombineInfo> m_CombineInfoGroups = new Dictionary<int, CCombineInfo>(128);
    int m_LastChecksum = int.MinValue;
    bool m_MeshesDirty;
    Type m_ParamHolderType = null;
    /// <summary>
    /// Counter shared by all instances, so every combined mesh name is distinct.
    /// </summary>
    static int s_Id = 0;

    public void Awake()
    {
    }

    public void Start()
    {
        m_MeshesDirty = true;
    }

    public void UpdateMeshes(Type _ParamHolder)
    {
        m_MeshesDirty = true;
        m_ParamHolderType = _ParamHolder;
    }

    private void ClearInfoGroups()
    {
        foreach(KeyValuePair<int, CCombineInfo> CombineInfoPair in m_CombineInfoGroups)
        {
            CombineInfoPair.Value.Reset();
        }
    }

    void _UpdateMeshes()
    {
        MeshFilter[] MeshFilters = GetComponentsInChildren<MeshFilter>(true);
        ClearInfoGroups();

        int _NegativeGroupCountTmp = -1;
        int _TestChecksum = 0;

        for ( int i = 0 ; i < MeshFilters.Length ; i++ )
        {
            Mesh mesh = MeshFilters[i].sharedMesh;
            MeshRenderer renderer = MeshFilters[i].GetComponent<MeshRenderer>();
            if ( renderer.gameObject.activeInHierarchy )
            {
                // The original renderer is hidden because the merged mesh is drawn in its place.
                renderer.enabled = false;

                int CurrentCombinerGroup = 0;

                if(m_ParamHolderType != null)
                {
                    IMeshCombinerParams Params = (IMeshCombinerParams)MeshFilters[i].GetComponent(m_ParamHolderType);
                    if(Params != null)
                    {
                        CurrentCombinerGroup = Params.GetCombinerGroup();
                        // Each negative group gets its own key (-1, -2 and so on), so those meshes
                        // are never merged with others.
                        if(CurrentCombinerGroup < 0)
                            CurrentCombinerGroup = _NegativeGroupCountTmp--;
                    }
                }

                // Depends only on group and index: two filters in group 0 give (0 + 0) plus (0 +
                // 1), a checksum of 1.
                _TestChecksum += CurrentCombinerGroup * i * 1000 * 1000 + i;
                CCombineInfo CombineInfo;

                if(!m_CombineInfoGroups.TryGetValue(CurrentCombinerGroup, out CombineInfo))
                {
                    CombineInfo = new CCombineInfo();
                    CombineInfo.m_CombinerList = new List<CombineInstance>(32);
                    m_CombineInfoGroups.Add(CurrentCombinerGroup, CombineInfo);
                }

                CombineInstance Combine = new CombineInstance();
                Combine.mesh = mesh;
                // World matrices are baked in here, which is why the merged mesh is drawn with the
                // identity matrix.
                Combine.transform = MeshFilters[i].transform.localToWorldMatrix;

                // A group keeps the material of the last mesh added to it; other materials in the
                // same group are dropped.
                CombineInfo.m_Material = renderer.sharedMaterial;
                CombineInfo.m_CombinerList.Add(Combine);
            }
        }

        if(_TestChecksum == m_LastChecksum)
            return;
        

        foreach(SRenderInfo renderInfo in m_GroupedMeshs.Values)
        {
            UnityEngine.Object.Destroy(renderInfo.m_Mesh);
        }
        m_GroupedMeshs.Clear();

        foreach(int Key in m_CombineInfoGroups.Keys)
        {
            CCombineInfo CurrentCombineInfo = m_CombineInfoGroups[Key];
            if(CurrentCombineInfo.m_CombinerList.Count == 0)
                continue;

            SRenderInfo RenderInfo = new SRenderInfo();
            Mesh _mesh = new Mesh();
            _mesh.name = name + (s_Id++) + ":" + Key;

            RenderInfo.m_Mesh = _mesh;
            RenderInfo.m_Material = CurrentCombineInfo.m_Material;

            m_GroupedMeshs[Key] = RenderInfo;
            // mergeSubMeshes true and useMatrices true produce a single submesh in world space.
            _mesh.CombineMeshes(CurrentCombineInfo.m_CombinerList.ToArray(), true, true);
        }
    }

    public void LateUpdate()
    {
        if(m_MeshesDirty)
        {
            _UpdateMeshes();
            m_MeshesDirty = false;
        }

        if(m_GroupedMeshs != null)
        {
            foreach(KeyValuePair<int, SRenderInfo> Grouping in m_GroupedMeshs)
            {
                SRenderInfo RenderInfo = Grouping.Value;
                Graphics.DrawMesh(RenderInfo.m_Mesh, Matrix4x4.identity, RenderInfo.m_Material, gameObject.layer);
            }
        }
    }
}
