// Stand-in for Unity's Quaternion (UnityEngine): real maths, no engine.
using System;
using System.Globalization;

namespace UnityEngine
{
    // Unit quaternion rotations in Unity's left-handed frame. Euler angles are in degrees
    // and are applied Z first, then X, then Y (rotation = Ry * Rx * Rz).
    [Serializable]
    public struct Quaternion : IEquatable<Quaternion>, IFormattable
    {
        public const float kEpsilon = 0.000001F;

        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public float this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return x;
                    case 1: return y;
                    case 2: return z;
                    case 3: return w;
                    default: throw new IndexOutOfRangeException("Invalid Quaternion index!");
                }
            }
            set
            {
                switch (index)
                {
                    case 0: x = value; break;
                    case 1: y = value; break;
                    case 2: z = value; break;
                    case 3: w = value; break;
                    default: throw new IndexOutOfRangeException("Invalid Quaternion index!");
                }
            }
        }

        public void Set(float newX, float newY, float newZ, float newW) { x = newX; y = newY; z = newZ; w = newW; }

        public static Quaternion identity { get { return new Quaternion(0F, 0F, 0F, 1F); } }

        public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
        {
            return new Quaternion(
                lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
                lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
                lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
                lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
        }

        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            float x = rotation.x * 2F, y = rotation.y * 2F, z = rotation.z * 2F;
            float xx = rotation.x * x, yy = rotation.y * y, zz = rotation.z * z;
            float xy = rotation.x * y, xz = rotation.x * z, yz = rotation.y * z;
            float wx = rotation.w * x, wy = rotation.w * y, wz = rotation.w * z;
            Vector3 res;
            res.x = (1F - (yy + zz)) * point.x + (xy - wz) * point.y + (xz + wy) * point.z;
            res.y = (xy + wz) * point.x + (1F - (xx + zz)) * point.y + (yz - wx) * point.z;
            res.z = (xz - wy) * point.x + (yz + wx) * point.y + (1F - (xx + yy)) * point.z;
            return res;
        }

        static bool IsEqualUsingDot(float dot) { return dot > 1.0f - kEpsilon; }

        public static bool operator ==(Quaternion lhs, Quaternion rhs) { return IsEqualUsingDot(Dot(lhs, rhs)); }
        public static bool operator !=(Quaternion lhs, Quaternion rhs) { return !(lhs == rhs); }

        public static float Dot(Quaternion a, Quaternion b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }

        public static float Angle(Quaternion a, Quaternion b)
        {
            float dot = Mathf.Min(Mathf.Abs(Dot(a, b)), 1.0F);
            return IsEqualUsingDot(dot) ? 0.0f : (float)Math.Acos(dot) * 2.0F * Mathf.Rad2Deg;
        }

        public static Quaternion Normalize(Quaternion q)
        {
            float mag = (float)Math.Sqrt(Dot(q, q));
            if (mag < Mathf.Epsilon) return identity;
            return new Quaternion(q.x / mag, q.y / mag, q.z / mag, q.w / mag);
        }
        public void Normalize() { this = Normalize(this); }
        public Quaternion normalized { get { return Normalize(this); } }

        // Unity's Inverse is the conjugate (rotations are assumed to be unit quaternions).
        public static Quaternion Inverse(Quaternion rotation) { return new Quaternion(-rotation.x, -rotation.y, -rotation.z, rotation.w); }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            float mag = axis.magnitude;
            if (mag <= 0.000001F) return identity;
            float half = angle * Mathf.Deg2Rad * 0.5F;
            float s = (float)Math.Sin(half) / mag;
            return new Quaternion(s * axis.x, s * axis.y, s * axis.z, (float)Math.Cos(half));
        }

        public void ToAngleAxis(out float angle, out Vector3 axis)
        {
            Quaternion q = Normalize(this);
            angle = 2.0F * (float)Math.Acos(Mathf.Clamp(q.w, -1F, 1F));
            float s = (float)Math.Sqrt(Math.Max(0.0, 1.0 - q.w * q.w));
            if (angle < 0.00001F || s < 0.00001F) { angle = 0F; axis = Vector3.right; }
            else axis = new Vector3(q.x / s, q.y / s, q.z / s);
            angle *= Mathf.Rad2Deg;
        }

        public static Quaternion Euler(float x, float y, float z)
        {
            double hx = x * Mathf.Deg2Rad * 0.5, hy = y * Mathf.Deg2Rad * 0.5, hz = z * Mathf.Deg2Rad * 0.5;
            float sx = (float)Math.Sin(hx), cx = (float)Math.Cos(hx);
            float sy = (float)Math.Sin(hy), cy = (float)Math.Cos(hy);
            float sz = (float)Math.Sin(hz), cz = (float)Math.Cos(hz);
            // qy * qx * qz
            return new Quaternion(
                cy * sx * cz + sy * cx * sz,
                sy * cx * cz - cy * sx * sz,
                cy * cx * sz - sy * sx * cz,
                cy * cx * cz + sy * sx * sz);
        }
        public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }

        public Vector3 eulerAngles
        {
            get { return ToEuler(this); }
            set { this = Euler(value); }
        }

        static Vector3 ToEuler(Quaternion q)
        {
            q = Normalize(q);
            // Elements of the rotation matrix Ry * Rx * Rz, computed in double.
            double qx = q.x, qy = q.y, qz = q.z, qw = q.w;
            double m00 = 1.0 - 2.0 * (qy * qy + qz * qz);
            double m01 = 2.0 * (qx * qy - qw * qz);
            double m02 = 2.0 * (qx * qz + qw * qy);
            double m10 = 2.0 * (qx * qy + qw * qz);
            double m11 = 1.0 - 2.0 * (qx * qx + qz * qz);
            double m12 = 2.0 * (qy * qz - qw * qx);
            double m22 = 1.0 - 2.0 * (qx * qx + qy * qy);
            double cosX = Math.Sqrt(m02 * m02 + m22 * m22);
            double ex, ey, ez;
            if (cosX > 1e-6)
            {
                ex = Math.Atan2(-m12, cosX);
                ey = Math.Atan2(m02, m22);
                ez = Math.Atan2(m10, m11);
            }
            else if (m12 < 0.0)
            {
                // x = +90: only y - z is defined, z is set to 0.
                ex = Math.PI * 0.5;
                ey = Math.Atan2(m01, m00);
                ez = 0.0;
            }
            else
            {
                // x = -90: only y + z is defined, z is set to 0.
                ex = -Math.PI * 0.5;
                ey = Math.Atan2(-m01, m00);
                ez = 0.0;
            }
            return new Vector3(MakePositive((float)(ex * (180.0 / Math.PI))), MakePositive((float)(ey * (180.0 / Math.PI))), MakePositive((float)(ez * (180.0 / Math.PI))));
        }

        static float MakePositive(float angle)
        {
            const float negativeFlip = -0.0001F * Mathf.Rad2Deg;
            const float positiveFlip = 360.0F + negativeFlip;
            angle += 0F; // no negative zero
            if (angle < negativeFlip) angle += 360.0F;
            else if (angle > positiveFlip) angle -= 360.0F;
            return angle;
        }

        public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
        {
            float fromMag = fromDirection.magnitude, toMag = toDirection.magnitude;
            if (fromMag < Vector3.kEpsilon || toMag < Vector3.kEpsilon) return identity;
            return MatrixToQuaternion(FromToMatrix(fromDirection / fromMag, toDirection / toMag));
        }

        public void SetFromToRotation(Vector3 fromDirection, Vector3 toDirection) { this = FromToRotation(fromDirection, toDirection); }

        public static Quaternion LookRotation(Vector3 forward) { return LookRotation(forward, Vector3.up); }
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            float mag = forward.magnitude;
            if (mag < Vector3.kEpsilon) return identity; // Unity logs "Look rotation viewing vector is zero"
            Vector3 zAxis = forward / mag;
            Vector3 xAxis = Vector3.Cross(upwards, zAxis);
            float xMag = xAxis.magnitude;
            if (xMag < Vector3.kEpsilon)
            {
                // Up is parallel to forward: the shortest rotation from +Z to forward.
                return MatrixToQuaternion(FromToMatrix(Vector3.forward, zAxis));
            }
            xAxis /= xMag;
            Vector3 yAxis = Vector3.Cross(zAxis, xAxis);
            float[,] m = new float[3, 3];
            m[0, 0] = xAxis.x; m[0, 1] = yAxis.x; m[0, 2] = zAxis.x;
            m[1, 0] = xAxis.y; m[1, 1] = yAxis.y; m[1, 2] = zAxis.y;
            m[2, 0] = xAxis.z; m[2, 1] = yAxis.z; m[2, 2] = zAxis.z;
            return MatrixToQuaternion(m);
        }

        public void SetLookRotation(Vector3 view) { this = LookRotation(view); }
        public void SetLookRotation(Vector3 view, Vector3 up) { this = LookRotation(view, up); }

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t) { return SlerpUnclamped(a, b, Mathf.Clamp01(t)); }
        public static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t)
        {
            double dot = Dot(a, b);
            Quaternion tmp = b;
            // Take the short way round.
            if (dot < 0.0) { dot = -dot; tmp = new Quaternion(-b.x, -b.y, -b.z, -b.w); }
            // Nearly identical rotations: normalised linear interpolation is exact enough.
            if (dot > 0.9999) return LerpUnclamped(a, tmp, t);
            double angle = Math.Acos(dot);
            double sinadiv = 1.0 / Math.Sin(angle);
            double sinat = Math.Sin(angle * t) * sinadiv;
            double sinaomt = Math.Sin(angle * (1.0 - t)) * sinadiv;
            return new Quaternion(
                (float)(a.x * sinaomt + tmp.x * sinat),
                (float)(a.y * sinaomt + tmp.y * sinat),
                (float)(a.z * sinaomt + tmp.z * sinat),
                (float)(a.w * sinaomt + tmp.w * sinat));
        }

        public static Quaternion Lerp(Quaternion a, Quaternion b, float t) { return LerpUnclamped(a, b, Mathf.Clamp01(t)); }
        public static Quaternion LerpUnclamped(Quaternion a, Quaternion b, float t)
        {
            Quaternion r;
            if (Dot(a, b) < 0.0F)
                r = new Quaternion(a.x + t * (-b.x - a.x), a.y + t * (-b.y - a.y), a.z + t * (-b.z - a.z), a.w + t * (-b.w - a.w));
            else
                r = new Quaternion(a.x + t * (b.x - a.x), a.y + t * (b.y - a.y), a.z + t * (b.z - a.z), a.w + t * (b.w - a.w));
            return Normalize(r);
        }

        public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
        {
            float angle = Angle(from, to);
            if (angle == 0.0f) return to;
            return SlerpUnclamped(from, to, Mathf.Min(1.0f, maxDegreesDelta / angle));
        }

        // Rotation matrix taking unit vector 'from' to unit vector 'to' (Moller & Hughes, as Unity does).
        static float[,] FromToMatrix(Vector3 from, Vector3 to)
        {
            float[,] m = new float[3, 3];
            Vector3 v = Vector3.Cross(from, to);
            float e = Vector3.Dot(from, to);
            float f = e < 0 ? -e : e;
            if (f > 1.0f - 0.000001f)
            {
                float ax = Math.Abs(from.x), ay = Math.Abs(from.y), az = Math.Abs(from.z);
                Vector3 x;
                if (ax < ay) x = ax < az ? new Vector3(1, 0, 0) : new Vector3(0, 0, 1);
                else x = ay < az ? new Vector3(0, 1, 0) : new Vector3(0, 0, 1);
                Vector3 u = x - from, w = x - to;
                float c1 = 2.0f / Vector3.Dot(u, u);
                float c2 = 2.0f / Vector3.Dot(w, w);
                float c3 = c1 * c2 * Vector3.Dot(u, w);
                for (int i = 0; i < 3; i++)
                {
                    for (int j = 0; j < 3; j++)
                        m[i, j] = -c1 * u[i] * u[j] - c2 * w[i] * w[j] + c3 * w[i] * u[j];
                    m[i, i] += 1.0f;
                }
            }
            else
            {
                float h = 1.0f / (1.0f + e);
                float hvx = h * v.x, hvz = h * v.z;
                float hvxy = hvx * v.y, hvxz = hvx * v.z, hvyz = hvz * v.y;
                m[0, 0] = e + hvx * v.x; m[0, 1] = hvxy - v.z; m[0, 2] = hvxz + v.y;
                m[1, 0] = hvxy + v.z; m[1, 1] = e + h * v.y * v.y; m[1, 2] = hvyz - v.x;
                m[2, 0] = hvxz - v.y; m[2, 1] = hvyz + v.x; m[2, 2] = e + hvz * v.z;
            }
            return m;
        }

        // Rotation matrix (row, column) to quaternion.
        internal static Quaternion MatrixToQuaternion(float[,] m)
        {
            float trace = m[0, 0] + m[1, 1] + m[2, 2];
            float[] q = new float[4]; // x, y, z, w
            if (trace > 0.0f)
            {
                float root = (float)Math.Sqrt(trace + 1.0f);
                q[3] = 0.5f * root;
                root = 0.5f / root;
                q[0] = (m[2, 1] - m[1, 2]) * root;
                q[1] = (m[0, 2] - m[2, 0]) * root;
                q[2] = (m[1, 0] - m[0, 1]) * root;
            }
            else
            {
                int i = 0;
                if (m[1, 1] > m[0, 0]) i = 1;
                if (m[2, 2] > m[i, i]) i = 2;
                int j = (i + 1) % 3, k = (j + 1) % 3;
                float root = (float)Math.Sqrt(m[i, i] - m[j, j] - m[k, k] + 1.0f);
                q[i] = 0.5f * root;
                root = 0.5f / root;
                q[3] = (m[k, j] - m[j, k]) * root;
                q[j] = (m[j, i] + m[i, j]) * root;
                q[k] = (m[k, i] + m[i, k]) * root;
            }
            return Normalize(new Quaternion(q[0], q[1], q[2], q[3]));
        }

        public override bool Equals(object other) { return other is Quaternion && Equals((Quaternion)other); }
        public bool Equals(Quaternion other) { return x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z) && w.Equals(other.w); }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1); }

        public override string ToString() { return ToString(null, null); }
        public string ToString(string format) { return ToString(format, null); }
        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (string.IsNullOrEmpty(format)) format = "F5";
            if (formatProvider == null) formatProvider = CultureInfo.InvariantCulture.NumberFormat;
            return string.Format("({0}, {1}, {2}, {3})", x.ToString(format, formatProvider), y.ToString(format, formatProvider),
                z.ToString(format, formatProvider), w.ToString(format, formatProvider));
        }
    }
}
