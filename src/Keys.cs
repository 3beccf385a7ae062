/// <summary>
/// The keys the scripts read.
/// </summary>
public enum Keys
{
    A, D, S, W, SPACE, ENTER, ESCAPE, DOWN
}

/// <summary>
/// Button1 is zero, so a binding that was never set is the first button.
/// </summary>
public enum MouseButton
{
    Button1 = 0,
    Button2 = 1
}
