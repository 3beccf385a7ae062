public class MoveState : State
{
    private PlayerMovement player;
    public MoveState(PlayerMovement _player)
    {
        player = _player;
    }

    protected override void OnEnter()
    {
        // Walking completes at once on entry, like idle, so a jump or fall can take over.
        isComplete = true;
        KL_Script.PhysicsDisableGravity(player.Parent);

        // Walk animation plays only for the Knight mode, and only when the player can move.
        if (player.IsPlayerOfMode(PlayerManager.PlayerMode.Knight))
            if (player.canMove)
                KL_Script.AnimationPlaySequence(player.Parent, player.walkAnimation);
    }

    protected override void OnUpdate(float dt)
    {
        player.MoveHorizontal();
    }

    protected override void OnExit()
    {

    }
}
