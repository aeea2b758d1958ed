/*
 * Animates a value toward a target each frame and hands it to the subclass's FadeDirect.
 * Subclasses supply OnStart, which Unity's Start forwards to, and FadeDirect. Callers use FadeTo
 * to set the target, either gliding or jumping, and use the Is methods to query progress.
 */
using UnityEngine;
using System.Reflection;

[Obfuscation( Exclude = true )]
public abstract class CFadeInComponentBase : MonoBehaviour
{
    public float m_fFadeSpeed = 1.0f;

    float m_FadeTo = 0.0f;
    float m_FadeCurrent = 0.0f;   

    public abstract void OnStart();
    public abstract void FadeDirect( float _fPos );

    void Start()
    {        
        OnStart();        
    }

    void Update()
    {
        // Does nothing once current has reached the target, so FadeDirect is not called until a
        // FadeTo changes the target.
        if ( !Mathf.Approximately( m_FadeCurrent, m_FadeTo ) )
        {
            // Moves by at most the remaining distance: with speed 1 and 0.02 s frames, a fade from
            // 0 to 1 takes 50 frames and lands exactly on 1.
            float fStep = CUtils.DeltaTime * m_fFadeSpeed;

            if(m_FadeCurrent < m_FadeTo)
            {
                float fDist = m_FadeTo - m_FadeCurrent;
                m_FadeCurrent += Mathf.Min( fStep, fDist );
            }
            else if(m_FadeCurrent > m_FadeTo)
            {
                float fDist = m_FadeCurrent - m_FadeTo;
                m_FadeCurrent -= Mathf.Min( fStep, fDist );
            } 

            FadeDirect(m_FadeCurrent);

        }
    }

    //---------------------------------------------------------------------------
    public void FadeTo( float _fPos )
    {
        FadeTo( _fPos, false );
    }

    //---------------------------------------------------------------------------
    //bDirect: calls immediate FadeDirect() and prevents slide in
    public void FadeTo( float _fPos, bool bDirect )
    {
        if ( !bDirect )
        {
            m_FadeTo = _fPos;
        }
        else
        {
            m_FadeCurrent = _fPos;
            m_FadeTo = _fPos;
            FadeDirect( _fPos );
        }
    }

    //---------------------------------------------------------------------------
    public bool IsFading()
    {
        return false == Mathf.Approximately( m_FadeTo, m_FadeCurrent );
    }

    //---------------------------------------------------------------------------
    public bool IsFadedIn()
    {
        // True only when resting at 1, not while a fade is passing through it.
        return Mathf.Approximately( 1.0f, m_FadeCurrent ) && false == IsFading();
    }

    //---------------------------------------------------------------------------
    public bool IsFadedOut()
    {
        return Mathf.Approximately( 0.0f, m_FadeCurrent ) && false == IsFading();
    }
}
