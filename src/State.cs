/// <summary>
/// One state of the player's state machine. A state that is not complete is not replaced.
/// </summary>
public abstract class State
{
    protected bool isComplete = false;

    public bool IsComplete() { return isComplete; }

    public void Enter()
    {
        isComplete = false;
        OnEnter();
    }
    public void Update(float dt) { OnUpdate(dt); }
    public void Exit() { OnExit(); }

    protected abstract void OnEnter();
    protected abstract void OnUpdate(float dt);
    protected abstract void OnExit();
}
