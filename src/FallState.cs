/// <summary>
/// Runs the player's fall. Entering turns gravity on and plays the fall animation unless the
/// current sequence is "NoLight". Each update steers horizontally, or zeroes the x and z velocity
/// when movement is locked. A jump pressed within 0.2 seconds of entering, while the player still
/// has a jump, switches to the jump state once per fall. Landing marks the state complete, and exit
/// zeroes the y and z velocity and turns gravity off.
/// </summary>
public class FallState : State
{
    private PlayerMovement player;

    private float CoyoteTime;

    private bool CoyoteJumped;

    public FallState(PlayerMovement _player)
    {
        player = _player;
    }

    protected override void OnEnter()
    {
        if (KL_Script.EntityHasComponent(player.Parent, ComponentType.eAnimation))
        {
            string previousSequence;
            KL_Script.AnimationGetCurrentSequence(player.Parent, out previousSequence);

            // Don't play anything if the player has no light and animation is "NoLight"
            if (previousSequence != "NoLight")
                KL_Script.AnimationPlaySequence(player.Parent, player.fallAnimation);
        }
        KL_Script.PhysicsEnableGravity(player.Parent);
        // Resetting here makes the coyote window count from the start of each new fall.
        CoyoteTime = 0;
        CoyoteJumped = false;
    }

    protected override void OnUpdate(float dt)
    {
        CoyoteTime += dt;

        if (player.canMove) player.MoveHorizontal();
        else 
        {
            Vec3 currVel;
            KL_Script.PhysicsGetVelocity(player.Parent, out currVel);
            currVel.x = 0;
            currVel.z = 0;
            KL_Script.PhysicsSetVelocity(player.Parent, ref currVel);
        }

        // Jump immediately if jump key is pressed during coyote time
        if (CoyoteTime < 0.2f && !CoyoteJumped && KL_Script.InputGetKeyDown(Keys.SPACE) && player.hasJump)
        {
            player.isJumping = true;
            player.jumpTimeCounter = 0.2f;
            CoyoteJumped = true;
            isComplete = true;
            player.stateMachine.SetState(player.jumpState);
            player.hasJump = false;
            player.playJumpSFX();
        }

        if (player.isGrounded) // Grounded: Exit out of Fall State
            isComplete = true;
    }

    protected override void OnExit()
    {
        Vec3 currVel;
        KL_Script.PhysicsGetVelocity(player.Parent, out currVel);
        currVel = new Vec3(currVel.x, 0, 0); // After falling, reset y velocity
        KL_Script.PhysicsSetVelocity(player.Parent, ref currVel);
        KL_Script.PhysicsDisableGravity(player.Parent);
    }
}
