/// <summary>
/// Two floats in the order the native side reads them.
/// </summary>
public struct Vec2
{
    public float x;
    public float y;

    public Vec2(float x, float y)
    {
        this.x = x;
        this.y = y;
    }
}
