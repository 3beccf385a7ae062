/// <summary>
/// Holds the player still: entering marks the state complete at once, turns gravity off and zeroes
/// velocity. It plays the idle animation only for a Knight-mode player who can move, and update and
/// exit do nothing.
/// </summary>
public class IdleState : State
{
    private PlayerMovement player;
    public IdleState(PlayerMovement _player)
    {
        player = _player;
    }

    protected override void OnEnter()
    {
        isComplete = true;
        KL_Script.PhysicsDisableGravity(player.Parent);
        Vec3 zeroVelocity = new Vec3(0, 0, 0);
        KL_Script.PhysicsSetVelocity(player.Parent, ref zeroVelocity);

        if (player.IsPlayerOfMode(PlayerManager.PlayerMode.Knight))
            if (player.canMove)
                KL_Script.AnimationPlaySequence(player.Parent, player.idleAnimation);
    }

    protected override void OnUpdate(float dt)
    {

    }

    protected override void OnExit()
    {

    }
}
