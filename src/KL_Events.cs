/// <summary>
/// The events the engine hands to listeners registered with AddEventListener.
/// </summary>
public struct KL_KeyPressedEvent
{
}

public struct KL_MouseButtonPressedEvent
{
    public MouseButton MouseButton;
}

public struct KL_MouseButtonReleasedEvent
{
}

public struct KL_WindowFocusEvent
{
    // 0 when the window lost focus.
    public int Focused;
}
