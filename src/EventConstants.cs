/*
 * Numbers event kinds for dispatch, and names four sides of a rectangle plus a no-side value.
 */
#pragma warning disable 0169

public enum EventType
{
    /// <summary>
    /// Members without a value continue from KeyReleased, so MouseButtonPressed is 4 and
    /// ObjectDeleted is 10.
    /// </summary>
    None = 0,

    // Window
    WindowFocus = 1,

    // Keyboard
    KeyPressed = 2, KeyReleased = 3,

    // Mouse
    MouseButtonPressed, MouseButtonReleased, MouseMoved,

    // Custom
    LampTriggered,
    SceneSwitched,
    DebugCheat,
    ObjectDeleted
}

#pragma warning restore 0169

public enum Section
{
    /// <summary>
    /// Starting at -1 puts eTop at 0 through eRight at 3.
    /// </summary>
    eNone = -1,
    eTop, eLeft, eBottom, eRight
}
