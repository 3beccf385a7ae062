/*
 * Enumerates collider kinds: none, line, box and dynamic, each with a fixed integer value.
 */
namespace KL_Scripts
{
    public enum ColliderType
    {
        eNone = 0,
        eLine = 1,
        eBox = 2,
        eDynamic = 3
    }
}
