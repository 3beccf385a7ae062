/// <summary>
/// Four floats in the order the native side reads them (a colour is r, g, b, a).
/// </summary>
public struct Vec4
{
    public float x;
    public float y;
    public float z;
    public float w;

    public static Vec4 Zero { get { return new Vec4(0, 0, 0, 0); } }

    public Vec4(float x, float y, float z, float w)
    {
        this.x = x;
        this.y = y;
        this.z = z;
        this.w = w;
    }
}
