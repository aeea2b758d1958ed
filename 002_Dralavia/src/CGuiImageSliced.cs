/// <summary>
/// Image element drawn with a tk2d sliced sprite.
/// </summary>
public class CGuiImageSliced : CGuiImage
{
    protected override void CheckAndAddComponent()
    {
        m_Sprite = gameObject.GetComponent<tk2dSlicedSprite>();
        if (!m_Sprite)
        {
            m_Sprite = gameObject.AddComponent<tk2dSlicedSprite>();
        }
    }
}
