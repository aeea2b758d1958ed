/*
 * Resizes a Texture2D in place by nearest-neighbour (Point) or bilinear sampling. ThreadedScale
 * reads the level 0 pixels and stores the sampling ratios and widths in static fields. It runs one
 * ThreadData span covering all target rows through PointScale or BilinearScale on the calling
 * thread, then resizes the texture, writes the new pixels and applies them. The scalers read those
 * static fields, so one scale must finish before another begins, and each one counts its
 * completion in m_FinishCount under m_Mutex.
 */
using System.Threading;
using UnityEngine;
using UnityEngine.Profiling;


public class CTextureScale
{
    #region SubClasses
    /// <summary>
    /// Holds a span of target rows from m_Start up to but not including m_End, with the source and
    /// target pixel arrays, both stored row by row from the bottom.
    /// </summary>
    public class ThreadData
    {
        public int m_Start;
        public int m_End;
        public Color[] m_TexColors;
        public Color[] m_NewColors;

        public ThreadData(int _Start, int _End, Color[] _Src, Color[] _Dst)
        {
            m_Start = _Start;
            m_End = _End;
            m_TexColors = _Src;
            m_NewColors = _Dst;
        }
    }
    #endregion

    #region Static Variables
    /// <summary>
    /// Source width (m_W) and target width (m_W2), used to turn a row and column into an array
    /// index.
    /// </summary>
    private static int m_W;
    private static int m_W2;

    private static float m_RatioX;
    private static float m_RatioY;

    private static int m_FinishCount;

    private static Mutex m_Mutex;
    #endregion

    #region Static Methods
    public static void Point(Texture2D tex, int newWidth, int newHeight)
    {
        ThreadedScale(tex, newWidth, newHeight, false);
    }

    public static void Bilinear(Texture2D tex, int newWidth, int newHeight)
    {
        ThreadedScale(tex, newWidth, newHeight, true);
    }

    /// <summary>
    /// Both Point and Bilinear take this path: the worker scales the level 0 pixels into the new
    /// size, which then replaces them.
    /// </summary>
    private static void ThreadedScale(Texture2D tex, int newWidth, int newHeight, bool useBilinear)
    {
        CDralaviaDebug.LogWarning("ThreadedScale Pre GetPixels");
        // GetPixels needs a texture that is readable from script.
        Color[] texColors = tex.GetPixels();
        Color[] newColors = new Color[newWidth * newHeight];
        // Bilinear spreads the new pixels from the first to the last source pixel, since each one
        // also samples its right and upper neighbour.
        m_RatioX = useBilinear ? (tex.width - 1) / (float)newWidth : tex.width / (float)newWidth;
        m_RatioY = useBilinear ? (tex.height - 1) / (float)newHeight : tex.height / (float)newHeight;
        m_W = tex.width;
        m_W2 = newWidth;
        m_FinishCount = 0;
        if (m_Mutex == null)
        {
            m_Mutex = new Mutex(false);
        }
        ThreadData threadData = new ThreadData(0, newHeight, texColors, newColors);
        if (useBilinear)
        {
            BilinearScale(threadData);
        }
        else
        {
            PointScale(threadData);
        }

        CDralaviaDebug.LogWarning("ThreadedScale pre Resize ");
        tex.Resize(newWidth, newHeight);
        CDralaviaDebug.LogWarning("ThreadedScale pre SetPixels ");
        tex.SetPixels(newColors, mipLevel: 0);
        CDralaviaDebug.LogWarning("ThreadedScale pre Apply ");
        tex.Apply();
    }


    public static void BilinearScale(System.Object obj)
    {
        ThreadData threadData = (ThreadData)obj;
        for (var y = threadData.m_Start; y < threadData.m_End; y++)
        {
            // Each target row takes source rows yFloor and yFloor+1 and blends them by the
            // fraction. With the ratio (height-1)/newHeight, yFloor stays at most height-2, e.g.
            // height 5 and new height 10 give ratio 0.4, and row 9 maps to 3.6, which blends rows
            // 3 and 4 by 0.6.
            int yFloor = (int)Mathf.Floor(y * m_RatioY);
            var y1 = yFloor * m_W;
            var y2 = (yFloor + 1) * m_W;
            var yw = y * m_W2;

            for (var x = 0; x < m_W2; x++)
            {
                int xFloor = (int)Mathf.Floor(x * m_RatioX);
                var xLerp = x * m_RatioX - xFloor;
                threadData.m_NewColors[yw + x] = ColorLerpUnclamped(ColorLerpUnclamped(threadData.m_TexColors[y1 + xFloor], threadData.m_TexColors[y1 + xFloor + 1], xLerp),
                                                               ColorLerpUnclamped(threadData.m_TexColors[y2 + xFloor], threadData.m_TexColors[y2 + xFloor + 1], xLerp),
                                                               y * m_RatioY - yFloor);
            }
        }

        m_Mutex.WaitOne();
        m_FinishCount++;
        m_Mutex.ReleaseMutex();
    }

    public static void PointScale(System.Object obj)
    {
        ThreadData threadData = (ThreadData)obj;
        for (var y = threadData.m_Start; y < threadData.m_End; y++)
        {
            // Nearest neighbour truncates toward the lower source pixel, e.g. width 4 scaled to 8
            // gives ratio 0.5, so target columns 4 and 5 both take source column 2.
            var thisY = (int)(m_RatioY * y) * m_W;
            var yw = y * m_W2;
            for (var x = 0; x < m_W2; x++)
            {
                threadData.m_NewColors[yw + x] = threadData.m_TexColors[(int)(thisY + m_RatioX * x)];
            }
        }

        m_Mutex.WaitOne();
        m_FinishCount++;
        m_Mutex.ReleaseMutex();
    }

    /// <summary>
    /// Unlike Color.Lerp, the weight is not clamped to 0..1.
    /// </summary>
    private static Color ColorLerpUnclamped(Color c1, Color c2, float value)
    {
        return new Color(c1.r + (c2.r - c1.r) * value,
                           c1.g + (c2.g - c1.g) * value,
                           c1.b + (c2.b - c1.b) * value,
                           c1.a + (c2.a - c1.a) * value);
    }
    #endregion
}
