/*
 * Moves the object between a start and an end position along the same eased curve as the alpha
 * fade. When a CGuiPositionAdjComponent is present, the result goes through the GUI manager's
 * position translation.
 */
using UnityEngine;


public class CFadeInComponentPosition : CFadeInComponentBase
{
    public Vector3  m_vStartPos;
    public Vector3  m_vEndPos;

    CGuiPositionAdjComponent m_PosAdj = null;
    
    public override void OnStart()
    {
        m_PosAdj = GetComponent<CGuiPositionAdjComponent>();        
    }

    public override void FadeDirect( float _fPos )
    {
        float fPos = (float)(Mathf.PI * 0.5) + _fPos * (float)Mathf.PI;
        fPos = Mathf.Sin( fPos ) * -0.5f + 0.5f;

        if(m_PosAdj == null)
        {
            transform.localPosition = Vector3.Lerp( m_vStartPos, m_vEndPos, fPos );
        }
        else
        {
            Vector3 vPos = Vector3.Lerp( m_vStartPos, m_vEndPos, fPos );
            // With a parent, the point is treated as parent-local, converted to world space,
            // translated and set as the world position; without a parent it is translated and set
            // as the local position.
            if(this.transform.parent== null)
                transform.localPosition = CGuiManager.Instance.GetTranslatedPosition( vPos, m_PosAdj );
            else
            {                
                Vector3 vParentTransform = transform.parent.TransformPoint(vPos);
                vParentTransform = CGuiManager.Instance.GetTranslatedPosition(vParentTransform, m_PosAdj);
                transform.position = vParentTransform;
            }
        }
    }
}
