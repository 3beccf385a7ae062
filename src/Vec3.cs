using System;

/// <summary>
/// Three floats in the order the native side reads them.
/// </summary>
public struct Vec3
{
    public float x;
    public float y;
    public float z;

    public static Vec3 Zero { get { return new Vec3(0, 0, 0); } }

    public Vec3(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public static Vec3 operator +(Vec3 a, Vec3 b) { return new Vec3(a.x + b.x, a.y + b.y, a.z + b.z); }
    public static Vec3 operator -(Vec3 a, Vec3 b) { return new Vec3(a.x - b.x, a.y - b.y, a.z - b.z); }
    public static Vec3 operator *(Vec3 a, float s) { return new Vec3(a.x * s, a.y * s, a.z * s); }

    // Scales this vector to length 1 in place; a zero vector stays zero.
    public void normalize()
    {
        float length = MathF.Sqrt(x * x + y * y + z * z);
        if (length == 0) { return; }
        x /= length;
        y /= length;
        z /= length;
    }
}
