/*
 * Builds a scissor rectangle from a GUI element or a given rect, scales it against a 640 by 360
 * reference resolution adjusted by the screen's scaling and correction factors, and pushes it into
 * scissored shader variants. UpdateClipRect fills the stored rect and shader vector and loads the
 * shared shaders on first use. Both constructors call it, and Apply depends on it because Apply
 * swaps shaders on a target's renderers and writes that vector. CheckElementVisible tests an
 * element against the same stored rect.
 */
using System;
using UnityEngine;

public class CClippingSettings
{
    /// <summary>
    /// Shared by all instances and loaded on first use by ConfigureShader; a failed lookup stays
    /// null and is tried again on the next UpdateClipRect.
    /// </summary>
    static Shader s_ShaderBlendVertexColor = null;
    static Shader s_ShaderPremulVertexColor = null;
    static Shader s_ShaderTextShader2Colors = null;
    static Shader s_ShaderTextShaderRemoveOutline = null;
    static Shader s_ShaderPackedTextMeshOutlineRemoved = null;
    static Shader s_ShaderPackedTextMeshOutlined = null;

    /// <summary>
    /// Clip bounds as fractions of the reference, in the order xMin, xMax, yMin, yMax, as written
    /// to _ScissorRect.
    /// </summary>
    Vector4 m_ShaderRect;
    Rect    m_VisibleRect;

    public CClippingSettings( CGuiElement _Element )
    {
        UpdateClipRect( _Element );
    }

    public CClippingSettings( Rect _VisibleRect, CGuiScreen _screen )
    {
        UpdateClipRect( _VisibleRect, _screen );
    }

    /// <summary>
    /// Treats anchor plus world position as the element's center: center (100, 50) with size (40,
    /// 20) gives Rect(80, 40, 40, 20).
    /// </summary>
    static Rect ConstructHelper( CGuiElement _Element )
    {
        Vector3 Pos = _Element.GetRelativeAnchor() + _Element.transform.position;
        Pos.x -= _Element.Size.x * 0.5f;
        Pos.y -= _Element.Size.y * 0.5f;

        return new Rect( Pos.x, Pos.y, _Element.Size.x, _Element.Size.y );
    }

    public void UpdateClipRect( CGuiElement _Element )
    {
        CGuiScreen CurrentScreen = _Element.GetScreen();
        UpdateClipRect( ConstructHelper( _Element ), CurrentScreen );
    }

    public void UpdateClipRect( Rect _VisibleRect, CGuiScreen _screen )
    {
        bool bscreen = _screen.DoCamAdjustment;
        Vector2 Scaling = _screen.GetGuiScalingFactor();
        Vector3 CorrectionFactor = _screen.GetCorrectionFactor();

        m_VisibleRect = _VisibleRect;

        Vector2 RefRes = new Vector2( 640.0f, 360.0f );

        // Without camera adjustment the vertical reference grows with the GUI scale; a scale of 2
        // makes it 720.
        if(!bscreen)
            RefRes.y *= Scaling.y;

        m_ShaderRect = new Vector4();

        // Horizontal bounds become fractions of the reference width: xMin 160 and xMax 480 give
        // 0.25 and 0.75, and a correction factor of 1.25 below turns them into 0.2 and 0.6.
        m_ShaderRect.x = _VisibleRect.xMin / RefRes.x;
        m_ShaderRect.y = _VisibleRect.xMax / RefRes.x;
        if(!bscreen)
        {
            m_ShaderRect.x /= CorrectionFactor.x;
            m_ShaderRect.y /= CorrectionFactor.x;
        }

        m_ShaderRect.z = _VisibleRect.yMin / RefRes.y;
        m_ShaderRect.w = _VisibleRect.yMax / RefRes.y;

        // Runs on every update but only calls Shader.Find for entries that are still null.
        ConfigureShader( ref s_ShaderBlendVertexColor, "dralavia/ScissoredBlendVertexColor" );
        ConfigureShader( ref s_ShaderPremulVertexColor, "dralavia/ScissoredPremulVertexColor" );
        ConfigureShader( ref s_ShaderTextShader2Colors, "dralavia/ScissoredTextShader2Colors" );
        ConfigureShader( ref s_ShaderTextShaderRemoveOutline, "dralavia/ScissoredTextShaderRemoveOutline" );
        ConfigureShader(ref s_ShaderPackedTextMeshOutlineRemoved, "dralavia/ScissoredPackedTextMeshOutlineRemoved" );
        ConfigureShader(ref s_ShaderPackedTextMeshOutlined, "dralavia/ScissoredPackedTextMeshOutlined" );
    }

    public void Apply( GameObject _Target )
    {
        if ( _Target != null )
        {
            Renderer[] Renderers = _Target.GetComponentsInChildren<Renderer>();

            foreach ( Renderer r in Renderers )
            {
                // Matches by substring of the current shader name, and the first branch that fits
                // wins. The scissored vertex-color, packed and remove-outline names still contain
                // the text they were matched on, so applying again only refreshes the rect.
                // Renderer.material gives each renderer its own material instance, so every
                // renderer gets its own rect.
                if( r.sharedMaterial.shader.name.Contains( "BlendVertexColor" ) )
                {
                    r.material.shader = s_ShaderBlendVertexColor;
                    r.material.SetVector("_ScissorRect", m_ShaderRect );
                }
                else if( r.sharedMaterial.shader.name.Contains( "PremulVertexColor" ) )
                {
                    r.material.shader = s_ShaderPremulVertexColor;
                    r.material.SetVector( "_ScissorRect", m_ShaderRect );
                }
                else if( r.sharedMaterial.shader.name.Contains( "BlendShader2Colors" ) )
                {
                    r.material.shader = s_ShaderTextShader2Colors;
                    r.material.SetVector("_ScissorRect", m_ShaderRect );
                }
                else if ( r.sharedMaterial.shader.name.Contains("PackedTextMeshOutlineRemoved") )
                {
                    r.material.shader = s_ShaderPackedTextMeshOutlineRemoved;
                    r.material.SetVector("_ScissorRect", m_ShaderRect);
                }
                else if ( r.sharedMaterial.shader.name.Contains( "PackedTextMeshOutlined" ) )
                {
                    r.material.shader = s_ShaderPackedTextMeshOutlined;
                    r.material.SetVector("_ScissorRect", m_ShaderRect);
                }
                else if( r.sharedMaterial.shader.name.Contains( "TextShaderRemoveOutline" ) )
                {
                    r.material.shader = s_ShaderTextShaderRemoveOutline;
                    r.material.SetVector("_ScissorRect", m_ShaderRect );
                }
            }
        }
    }

    public bool CheckElementVisible( CGuiElement _Element )
    {
        if ( _Element != null )
        {
            Vector3 Pos = _Element.GetRelativeAnchor() + _Element.transform.position;

            float MinBorderX = Pos.x - _Element.Size.x * 0.5f;
            float MinBorderY = Pos.y - _Element.Size.y * 0.5f;
            float MaxBorderX = MinBorderX + _Element.Size.x;
            float MaxBorderY = MinBorderY + _Element.Size.y;

            // Counts as visible when at least one horizontal edge and at least one vertical edge
            // lie inside the stored rect; an element spanning x from -10 to 110 against a rect
            // from 0 to 100 has neither edge inside and returns false.
            if ( ( MinBorderX >= m_VisibleRect.xMin && MinBorderX <= m_VisibleRect.xMax ) ||
                ( MaxBorderX >= m_VisibleRect.xMin && MaxBorderX <= m_VisibleRect.xMax ) )
            {
                if ( ( MinBorderY >= m_VisibleRect.yMin && MinBorderY <= m_VisibleRect.yMax ) ||
                    ( MaxBorderY >= m_VisibleRect.yMin && MaxBorderY <= m_VisibleRect.yMax ) )
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Fills the referenced static only when it is empty, and logs with warning type on every call
    /// that leaves it null.
    /// </summary>
    void ConfigureShader( ref Shader _Shader, string _ShaderName )
    {
        if ( _Shader == null )
        {
            _Shader = Shader.Find( _ShaderName );
        }

        if ( _Shader == null )
        {
            CDralaviaDebug.LogError( "Could not find shader! (" + _ShaderName + ")", CDralaviaLogType.CDralaviaLogType_Warning );
        }
    }
}
