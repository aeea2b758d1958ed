// Stands in for Unity's Vector4, Rect, Bounds, Ray2D and Matrix4x4.
using System;

namespace UnityEngine
{
    public partial struct Vector4
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    }

    // x and y are the lower-left corner (xMin, yMin).
    public partial struct Rect
    {
        float m_XMin, m_YMin, m_Width, m_Height;

        public Rect(float x, float y, float width, float height)
        {
            m_XMin = x; m_YMin = y; m_Width = width; m_Height = height;
        }

        /// <summary>
        /// x and y can only be read here. Unity's Rect also lets code set them, which moves the
        /// rect and keeps its width and height.
        /// </summary>
        public float x => m_XMin;
        public float y => m_YMin;
        public float width { get => m_Width; set => m_Width = value; }
        public float height { get => m_Height; set => m_Height = value; }
        public Vector2 position
        {
            get => new Vector2(m_XMin, m_YMin);
            set { m_XMin = value.x; m_YMin = value.y; }
        }
        /// <summary>
        /// With a negative width or height these give the smaller and the larger edge. In Unity,
        /// xMin is always x and xMax is always x + width. So Rect(10, 0, -4, 1) gives xMin 6 and
        /// xMax 10 here, but 10 and 6 in Unity. As a result, Contains below accepts points inside
        /// an inverted rect that Unity's one-argument Contains rejects.
        /// </summary>
        public float xMin => Math.Min(m_XMin, m_XMin + m_Width);
        public float xMax => Math.Max(m_XMin, m_XMin + m_Width);
        public float yMin => Math.Min(m_YMin, m_YMin + m_Height);
        public float yMax => Math.Max(m_YMin, m_YMin + m_Height);

        public bool Contains(Vector2 point) =>
            point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
    }

    public partial struct Bounds
    {
        Vector3 m_Center;
        Vector3 m_Extents;

        public Bounds(Vector3 center, Vector3 size) { m_Center = center; m_Extents = size * 0.5f; }

        public Vector3 center => m_Center;
        public Vector3 size => m_Extents * 2f;
        public Vector3 extents => m_Extents;
        public Vector3 min => m_Center - m_Extents;
        public Vector3 max => m_Center + m_Extents;

        public void SetMinMax(Vector3 min, Vector3 max)
        {
            m_Extents = (max - min) * 0.5f;
            m_Center = min + m_Extents;
        }
    }

    public partial struct Ray2D
    {
        Vector2 m_Origin;
        Vector2 m_Direction;

        public Ray2D(Vector2 origin, Vector2 direction) { m_Origin = origin; m_Direction = direction.normalized; }

        public Vector2 origin => m_Origin;
        public Vector2 direction => m_Direction;
    }

    // Row-major names (m<row><column>), column vectors, as in the engine.
    public partial struct Matrix4x4
    {
        public float m00, m01, m02, m03;
        public float m10, m11, m12, m13;
        public float m20, m21, m22, m23;
        public float m30, m31, m32, m33;

        public float this[int row, int column]
        {
            get
            {
                switch (row * 4 + column)
                {
                    case 0: return m00; case 1: return m01; case 2: return m02; case 3: return m03;
                    case 4: return m10; case 5: return m11; case 6: return m12; case 7: return m13;
                    case 8: return m20; case 9: return m21; case 10: return m22; case 11: return m23;
                    case 12: return m30; case 13: return m31; case 14: return m32; case 15: return m33;
                    default: throw new IndexOutOfRangeException("Invalid matrix index!");
                }
            }
            set
            {
                switch (row * 4 + column)
                {
                    case 0: m00 = value; break; case 1: m01 = value; break; case 2: m02 = value; break; case 3: m03 = value; break;
                    case 4: m10 = value; break; case 5: m11 = value; break; case 6: m12 = value; break; case 7: m13 = value; break;
                    case 8: m20 = value; break; case 9: m21 = value; break; case 10: m22 = value; break; case 11: m23 = value; break;
                    case 12: m30 = value; break; case 13: m31 = value; break; case 14: m32 = value; break; case 15: m33 = value; break;
                    default: throw new IndexOutOfRangeException("Invalid matrix index!");
                }
            }
        }

        public static Matrix4x4 identity => Scale(new Vector3(1f, 1f, 1f));

        public static Matrix4x4 Scale(Vector3 v)
        {
            Matrix4x4 m = new Matrix4x4();
            m.m00 = v.x; m.m11 = v.y; m.m22 = v.z; m.m33 = 1f;
            return m;
        }

        // Translation, then rotation, then scale applied to a point: T * R * S.
        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            Vector3 r = q * new Vector3(s.x, 0f, 0f), u = q * new Vector3(0f, s.y, 0f), f = q * new Vector3(0f, 0f, s.z);
            Matrix4x4 m = new Matrix4x4();
            m.m00 = r.x; m.m01 = u.x; m.m02 = f.x; m.m03 = pos.x;
            m.m10 = r.y; m.m11 = u.y; m.m12 = f.y; m.m13 = pos.y;
            m.m20 = r.z; m.m21 = u.z; m.m22 = f.z; m.m23 = pos.z;
            m.m33 = 1f;
            return m;
        }

        // Gauss-Jordan with pivoting; a singular matrix gives the zero matrix.
        public Matrix4x4 inverse
        {
            get
            {
                double[,] a = new double[4, 8];
                for (int i = 0; i < 4; i++)
                {
                    for (int j = 0; j < 4; j++) a[i, j] = this[i, j];
                    a[i, i + 4] = 1.0;
                }
                for (int c = 0; c < 4; c++)
                {
                    int p = c;
                    for (int i = c + 1; i < 4; i++) if (Math.Abs(a[i, c]) > Math.Abs(a[p, c])) p = i;
                    if (a[p, c] == 0.0) return new Matrix4x4();
                    for (int j = 0; j < 8; j++) { double t = a[c, j]; a[c, j] = a[p, j]; a[p, j] = t; }
                    double d = a[c, c];
                    for (int j = 0; j < 8; j++) a[c, j] /= d;
                    for (int i = 0; i < 4; i++)
                    {
                        if (i == c || a[i, c] == 0.0) continue;
                        double k = a[i, c];
                        for (int j = 0; j < 8; j++) a[i, j] -= k * a[c, j];
                    }
                }
                Matrix4x4 r = new Matrix4x4();
                for (int i = 0; i < 4; i++) for (int j = 0; j < 4; j++) r[i, j] = (float)a[i, j + 4];
                return r;
            }
        }

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            Matrix4x4 r = new Matrix4x4();
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    r[i, j] = a[i, 0] * b[0, j] + a[i, 1] * b[1, j] + a[i, 2] * b[2, j] + a[i, 3] * b[3, j];
            return r;
        }
    }
}
