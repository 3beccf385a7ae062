/// <summary>
/// Holds the current State. SetState leaves a state that is not complete in place and does not
/// enter the current state again.
/// </summary>
public class StateMachine
{
    State currentState = null;

    public void SetState(State newState)
    {
        if (newState == currentState) { return; }
        if (currentState != null && !currentState.IsComplete()) { return; }

        currentState?.Exit();
        currentState = newState;
        currentState.Enter();
    }

    public void Update(float dt)
    {
        currentState?.Update(dt);
    }

    public string GetCurrentStateName()
    {
        return currentState == null ? "" : currentState.GetType().Name;
    }
}
