/// <summary>
/// Free-flight mode: entering zeroes velocity and acceleration and turns the collider off. Each
/// update moves the player on both axes, and the state completes once godMode is cleared. Exit
/// turns the collider back on.
/// </summary>
public class GodState : State
{
    private PlayerMovement player;

    public GodState(PlayerMovement _player)
    {
        player = _player;
    }

    protected override void OnEnter()
    {
        Vec3 zeroVec = Vec3.Zero;
        KL_Script.PhysicsSetVelocity(player.Parent, ref zeroVec);
        KL_Script.PhysicsSetAcceleration(player.Parent, ref zeroVec);

        KL_Script.ColliderSetActiveStatus(player.Parent, false); // disable collisions
    }

    protected override void OnUpdate(float dt)
    {
        player.MoveHorizontal();
        player.MoveVertical();

        if (!player.godMode)
            isComplete = true;
    }

    protected override void OnExit() 
    {
        KL_Script.ColliderSetActiveStatus(player.Parent, true);
    }
}
