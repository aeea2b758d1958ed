/*
 * Fades every renderer material under the object by setting white with an eased alpha on both
 * _ColorFactor and _Color. OnStart collects the materials once, so renderers added later are not
 * faded.
 */
using UnityEngine;
using System.Collections.Generic;

public class CFadeInComponentAlpha : CFadeInComponentBase
{
    List<Material> m_Materials = new List<Material>();

    public override void OnStart()
    {
        Renderer[] rends = GetComponentsInChildren<Renderer>();
        foreach(Renderer r in rends)
        {
            if(r.material != null)
                m_Materials.Add(r.material);
        }
    }

    public override void FadeDirect(float _fPos)
    {  
        // Eases the linear position along a cosine curve: 0, 0.5 and 1 map to 0, 0.5 and 1, with
        // slow starts and ends.
        float fPos = (float)(Mathf.PI * 0.5) + _fPos * (float)Mathf.PI;
        fPos = Mathf.Sin(fPos) * -0.5f + 0.5f;

        Color col = Color.white;
        col.a = fPos;
        for(int i=0; i<m_Materials.Count; i++)
        {       
            m_Materials[i].SetColor("_ColorFactor", col);
            m_Materials[i].SetColor("_Color", col);
        }
    }
}
