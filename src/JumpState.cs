/// <summary>
/// Drives the rising part of a jump. Entering clears hasJump, sets the upward velocity to the jump
/// force while keeping x and z, enables gravity, and plays the jump animation if the entity has
/// one. While space is held and has not been released since entering, each update reapplies the
/// jump force, so a longer hold gives a higher jump. Control passes to the fall state once vertical
/// velocity turns negative, isJumping clears or movement is locked.
/// </summary>
public class JumpState : State
{
    private PlayerMovement player; 

    // Variable jumpheight
    private bool releasedJump;


    public JumpState(PlayerMovement _player)
    {
        player = _player;
    }

    protected override void OnEnter()
    {
        releasedJump = false;
        player.hasJump = false;

        Vec3 Velocity;
        KL_Script.PhysicsGetVelocity(player.Parent, out Velocity);
        Vec3 newVelocity = new Vec3(Velocity.x, player.GetJumpForce(), Velocity.z);
        KL_Script.PhysicsSetVelocity(player.Parent, ref newVelocity);
        KL_Script.PhysicsEnableGravity(player.Parent);

        if (KL_Script.EntityHasComponent(player.Parent, ComponentType.eAnimation))
            KL_Script.AnimationPlaySequence(player.Parent, player.jumpAnimation);
    }

    protected override void OnUpdate(float dt) 
    {
        player.MoveHorizontal();
        Vec3 Velocity;
        KL_Script.PhysicsGetVelocity(player.Parent, out Velocity);

        if (KL_Script.InputGetKeyUp(Keys.SPACE))
        {
            releasedJump = true;
        }

        if (KL_Script.InputGetKey(Keys.SPACE) && !releasedJump)
        {
            Vec3 newVelocity = new Vec3(Velocity.x, player.GetJumpForce(), Velocity.z);
            KL_Script.PhysicsSetVelocity(player.Parent, ref newVelocity);
        }

        if (Velocity.y < 0 || !player.isJumping || !player.canMove) // going down now
        {
            isComplete = true;
            player.stateMachine.SetState(player.fallState);
        }
    }

    protected override void OnExit() { }

}
