/*
 * Drives one player character. A state machine switches between god, idle, move, jump and fall
 * states, while this script tracks ground, wall and ceiling contacts, jump timing, death and
 * respawn. Startup builds the states, starts in fall, and records the sprite colour. LateInit
 * finds the PlayerManager that mode checks and respawn rely on. Each Update runs the current
 * state, picks states from input, handles the jump hold, then counts down the death and respawn
 * timers. The collision callbacks set the contact flags that Update and MoveHorizontal read.
 */
using System;
using KL_Scripts;


public class PlayerMovement : KL_Script
{
    public StateMachine stateMachine = new StateMachine();

    /// <summary>
    /// Found by tag in LateInit; used for mode checks, for the intro sequence and for respawning.
    /// </summary>
    public PlayerManager playerManager { get; private set; }

    #region PlayerVariables
    private int moveSpeed;
    private int jumpForce;
    /// <summary>
    /// Seconds a jump may be held; copied into jumpTimeCounter when a jump starts, then counted
    /// down with dt while Space stays down.
    /// </summary>
    private float jumpTime = 0.2f;
    private float coyoteTime = 0.1f;

    public bool isGrounded = false;
    public bool hasJump = false;
    public bool isJumping = false;
    public float jumpTimeCounter = 0;
    private float coyoteTimeCounter = 0;

    /// <summary>
    /// Contact flags set by the collision callbacks and cleared in OnCollisionExit. Left and right
    /// zero the matching x velocity in MoveHorizontal, and ceiling contact blocks starting a jump.
    /// </summary>
    bool collidingWithCeiling = false;
    bool collidingWithLeft = false;
    bool collidingWithRight = false;
    bool collidingWithLine = false;

    /// <summary>
    /// Passed by ref to PhysicsSetVelocity to halt the body while dead or respawning.
    /// </summary>
    private Vec3 emptyVec = Vec3.Zero;

    #region Animations
    public bool godMode = false;
    public string walkAnimation;
    public string jumpAnimation;
    public string fallAnimation;
    public string idleAnimation;
    #endregion

    #region States
    public GodState godState;
    public IdleState idleState;
    public MoveState moveState;
    public JumpState jumpState;
    public FallState fallState;
    #endregion

    #region Death/Respawn
    private Vec3 spawnPoint;
    public bool isDead = false;
    /// <summary>
    /// deadTimer counts down from deadCooldown after PlayerDeath. When it hits zero the respawn
    /// phase starts, and that phase lasts until spawnTimer, counted from spawnCooldown, runs out.
    /// With both at 1.0 a death takes about two seconds in all.
    /// </summary>
    private float deadCooldown = 1.0f;
    private float deadTimer = 0.0f;
    private float spawnCooldown = 1.0f;
    private float spawnTimer = 0.0f;

    /// <summary>
    /// Scales dt into the per-frame factor for CameraLerpToPosition during respawn; at 60 fps, 2.0
    /// gives about 0.033.
    /// </summary>
    private float cameraSpeed = 2.0f;
    #endregion

    private bool respawn = false;

    private ParticleEmitterSetting idleLightParticles;
    #region Color
    /// <summary>
    /// PlayerDeath zeroes the sprite colour, and the respawn phase restores this value.
    /// </summary>
    private Vec4 defaultPlayerCol;
    #endregion

    /// <summary>
    /// While true Update returns at once; OnCollisionEnter clears it on any contact.
    /// </summary>
    public bool inLaunch = false;

    public bool canMove = true;

    #region Sound
    private SoundPlayer walkSound;
    private SoundPlayer walkSpikes;

    public SoundPlayer jumpSound;

    private SoundPlayer respawnSound;
    /// <summary>
    /// Limits the respawn sound and colour restore to one run per respawn; reset when spawnTimer
    /// runs out.
    /// </summary>
    private bool respawnedSoundPlayed = false;
    #endregion

    /// <summary>
    /// Static, so one count is shared by every PlayerMovement instance.
    /// </summary>
    public static int deathCounter = 0;

    //Scene Switcher
    private string scene = "";
    /// <summary>
    /// Holds Update off in Level1 when arriving from Intro, until the first collision starts the
    /// intro sequence.
    /// </summary>
    private bool awaitingIntroLanding = true;

    #endregion

    public override void Startup(IntPtr parent)
    {
        CameraSetFollowMouse(true);

        Parent = parent;

        #region States
        godState = new GodState(this);
        idleState = new IdleState(this);
        moveState = new MoveState(this);
        jumpState = new JumpState(this);
        fallState = new FallState(this);
        #endregion

        // The machine starts in fall until Update or a collision sets another state.
        stateMachine.SetState(fallState);

        //Respawn
        TransformGetPosition(Parent, out spawnPoint);
        // Kept so respawn can undo the zeroed sprite colour.
        SpriteGetColor(Parent, out defaultPlayerCol);

        GetCurrentSceneName(out scene);
    }

    public override void LateInit()
    {
        ParticleEmitterSetActive(Parent, "IdleLight", true);

        KL_Script pManagerScript;
        // playerManager stays null until this runs, so IsPlayerOfMode returns false before
        // LateInit.
        EntityGetKLScript(GetEntityByTag("PlayerManager"), out pManagerScript);
        playerManager = (PlayerManager)pManagerScript;
    }

    public override void Update(float dt)
    {
        if (inLaunch)
            return;

        if (scene == "Level1" && GetPrevSceneName() == "Intro" && awaitingIntroLanding)
            return;

        #region StateMachine
        //STATE SETTER ORDER IN UPDATE DECIDES STATE PRIORITY
        stateMachine.Update(dt);

        if (godMode)
            stateMachine.SetState(godState);

        // The else-if test is the exact opposite of the if, so every frame that gets here sets
        // either idleState or moveState.
        if (InputGetHorizontal() == 0 || canMove == false)
        {
            stateMachine.SetState(idleState);
        }
        else if(InputGetHorizontal() != 0 && canMove == true)
        {
            stateMachine.SetState(moveState);

            #region Sound WALK
            // Steps are Knight only: a new step sound starts as soon as the previous one is done
            // while grounded, so steps play back to back. The spike sound is layered on while
            // Hazard.touchingPlayer is set.
            if (IsPlayerOfMode(PlayerManager.PlayerMode.Knight))
            {
                if (walkSound.isDone() && isGrounded == true && !godMode)
                {
                    walkSound = SoundPlay("back_003", "SFX", false, 0.5f);
                    walkSound.SetPitch(0.9f);
                if(Hazard.touchingPlayer)
                { 
                    walkSpikes.Stop();
                    walkSpikes = SoundPlay("Weapons, Armor, Movement, Chains, Digging Through Armor 02 SND56998", "SFX", false, 0.25f);
                    walkSpikes.SetPitch(RangeFloat(0.7f, 1.0f));
                }
            }
            else if (!walkSound.isDone() && !isGrounded && !godMode)
                {
                    // Leaving the ground cuts the step and spike sounds off mid-play.
                    walkSound.Stop();
                    walkSpikes.Stop();
                }
            }
            #endregion
        }

        // Starting a jump needs a Space press this frame, no ceiling contact, grounding (or
        // coyoteTimeCounter above zero) and canMove. It arms jumpTimeCounter with jumpTime.
        if (InputGetKeyDown(Keys.SPACE) && !collidingWithCeiling)
        {
            if (isGrounded || coyoteTimeCounter > 0)
            {
                if (canMove)
                {
                    #region Sound JUMP
                    if(!godMode)
                    { 
                    playJumpSFX();
                    }
                    #endregion

                    isJumping = true;
                        jumpTimeCounter = jumpTime;                    
                }                
            }
        }

        // Holding Space keeps setting jumpState for up to jumpTime. At 60 fps, 0.2 s is about 12
        // frames, after which isJumping clears and the state set earlier this frame stays.
        if (InputGetKey(Keys.SPACE) && isJumping && canMove)
        {
            if (jumpTimeCounter > 0)
            {
                jumpTimeCounter -= dt;
                stateMachine.SetState(jumpState);
            }
            else
                isJumping = false;
        }
        #endregion

        #region Death/Respawn
        // Death phase: while deadTimer is positive, velocity is pinned to zero and global light
        // power drops by 1.5 × dt each frame.
        if (deadTimer > 0.0f)
        {
            isDead = true;
            PhysicsSetVelocity(Parent, ref emptyVec);
            float globalPower;
            LightGetGlobalPowerPrecent(out globalPower);
            LightSetGlobalPowerPrecent(globalPower - dt * 1.5f);

            deadTimer -= dt;

            // On the frame deadTimer crosses zero, control passes to the respawn phase.
            if (deadTimer <= 0.0f)
                respawn = true;
        }

        if (respawn)
        {
            PhysicsSetVelocity(Parent, ref emptyVec);

            // RespawnPlayer is called on every frame of the respawn phase, not just once.
            playerManager.RespawnPlayer();

            Vec3 playerPos;
            TransformGetPosition(Parent, out playerPos);
            CameraLerpToPosition(playerPos, dt * cameraSpeed);

            float globalPower;
            LightGetGlobalPowerPrecent(out globalPower);
            // Light power rises by dt per frame. Once it passes 0.35 and any earlier respawn sound
            // is done, idle particles, sprite colour and the respawn sound come back together.
            LightSetGlobalPowerPrecent(globalPower + dt);
            if (respawnSound.isDone() && globalPower > 0.35f && !respawnedSoundPlayed)
            {
                ParticleEmitterSetActive(Parent, "IdleLight", true);
                SpriteSetColor(Parent, ref defaultPlayerCol);

                respawnSound = SoundPlay("Respawn", "SFX", false, 0.4f);
                respawnedSoundPlayed = true;
            }

            spawnTimer -= dt;
            // When spawnTimer runs out, the camera follows the player and mouse again, light snaps
            // to full, and the dead flags clear.
            if (spawnTimer <= 0.0f)
            {
                CameraSetTarget(Parent);
                CameraSetFollowMouse(true);

                LightSetGlobalPowerPrecent(1.0f);
                respawn = false;
                respawnedSoundPlayed = false;
                isDead = false;
                                                        
            }
        }

        #endregion

        //OUT OF BOUNDS RESPAWN
        Vec3 pos;
        TransformGetPosition(Parent, out pos);
        // Falling below y = -2000 kills the player. Requiring spawnTimer <= 0 stops this from
        // firing again during a death or respawn, since PlayerDeath sets spawnTimer to
        // spawnCooldown.
        if (pos.y < -2000.0f && spawnTimer <= 0.0f)
        {
            PlayerDeath();
        }
    }

    public override void Exit()
    {

    }

    #region Functions
    public bool IsPlayerOfMode(PlayerManager.PlayerMode playerMode)
    {
        // The ?. operator makes the comparison false while playerManager is still null.
        return Parent == playerManager?.GetPlayer(playerMode);
    }

    /// <summary>
    /// Stops the last jump sound so jumps do not overlap, then picks a new one by mode. If the
    /// entity is in neither mode, the stopped sound only gets a new pitch.
    /// </summary>
    public void playJumpSFX()
    {
        jumpSound.Stop();

        if (IsPlayerOfMode(PlayerManager.PlayerMode.Light))
        {
            jumpSound = SoundPlay("Designed, Synthetic, Bubble Effect 02 SND5642", "SFX", false, 0.9f);
        }
        else if (IsPlayerOfMode(PlayerManager.PlayerMode.Knight))
        {
            jumpSound = SoundPlay("(KnightJump)Weapons, Armor, Weapons, Shield, Movement, Short SND69125", "SFX", false, 1.0f);
        }
        jumpSound.SetPitch(RangeFloat(0.7f, 0.9f));
    }

    public void MoveHorizontal()
    {
        int horizontal = InputGetHorizontal();
        Vec3 velocity;
        PhysicsGetVelocity(Parent, out velocity);

        // Example: input -1 with moveSpeed 300 gives x = -300, or 0 while collidingWithLeft is
        // set. The y velocity is kept, so gravity and jumps carry on.
        float xVelocity = horizontal * moveSpeed;

        if (horizontal < 0 && collidingWithLeft)
        {
            xVelocity = 0;
        }
        else if (horizontal > 0 && collidingWithRight)
        {
            xVelocity = 0;
        }
        
        Vec3 outVelocity = new Vec3(xVelocity, velocity.y, 0);
        PhysicsSetVelocity(Parent, ref outVelocity);

        // The same input value is passed as the flip argument.
        if (EntityHasComponent(Parent, ComponentType.eSprite))
            SpriteSetFlip(Parent, ref horizontal);
    }

    public void MoveVertical()
    {
        int vertical = InputGetVertical();
        Vec3 velocity;
        PhysicsGetVelocity(Parent, out velocity);

        // The y velocity follows vertical input directly; no contact flags are checked here.
        Vec3 outVelocity = new Vec3(velocity.x, vertical * moveSpeed, 1);
        PhysicsSetVelocity(Parent, ref outVelocity);
    }

    public void OnCollisionEnter(IntPtr other)
    {
        //Ground Check
        Section collisionSection;
        DynamicColliderGetCollisionInfo(Parent, other, out collisionSection);

        ColliderType otherColType;
        ColliderGetType(other, out otherColType);
        string entityTag;
        EntityGetTag(other, out entityTag);

        // Any new contact ends a launch and lets Update run again.
        inLaunch = false;
        // Bottom contact grounds the player and plays a landing sound by mode. A Knight landing
        // while Hazard.touchingPlayer is set also starts the spike sound.
        if (collisionSection == Section.eBottom)
        {
            isGrounded = true;
            hasJump = true;
            if (IsPlayerOfMode(PlayerManager.PlayerMode.Light))
            {
                SoundPlayer walk_Land = SoundPlay("Land", "SFX", false, 0.6f);
                walk_Land.SetPitch(RangeFloat(1f, 1.2f));
            }
            else
            {
                SoundPlayer walk_Land = SoundPlay("(KnightLand)Weapons, Armor, Weapons, Shield, Movement, Short SND69125", "SFX", false, 0.3f);
                walk_Land.SetPitch(RangeFloat(1f, 1.2f));

                if (Hazard.touchingPlayer)
                {
                    walkSpikes = SoundPlay("Weapons, Armor, Movement, Chains, Digging Through Armor 02 SND56998", "SFX", false, 0.25f);
                    walkSpikes.SetPitch(RangeFloat(0.7f, 1.0f));
                }

            }
        }
        else if (collisionSection == Section.eTop)
        {
            collidingWithCeiling = true;
            isJumping = false;
        }

        // The first collision after coming from Intro starts the intro sequence once and clears
        // awaitingIntroLanding, which lets Update run.
        if(GetPrevSceneName() == "Intro" && awaitingIntroLanding)
        {
            playerManager.Intro();
            awaitingIntroLanding = false;
        }

        // Dynamic contacts only clear collidingWithLine. Line colliders snap the player onto the
        // line, and box colliders set wall flags or states by section.
        switch (otherColType)
        {
            case ColliderType.eDynamic:

                collidingWithLine = false;
                break;
            case ColliderType.eLine:

                LineCollisionBehavior(other);
                break;
            case ColliderType.eBox:

                BoxCollisionBehavior(collisionSection);
                break;
        }
    }

    /// <summary>
    /// Repeats grounding, ceiling and line or box handling on every frame of contact, so flags
    /// cleared elsewhere are set again while touching. Unlike Enter, it plays no sounds and leaves
    /// hasJump, inLaunch and the intro alone.
    /// </summary>
    public void OnCollisionStay(IntPtr other)
    {
        Section collisionSection;
        DynamicColliderGetCollisionInfo(Parent, other, out collisionSection);

        ColliderType otherColType;
        ColliderGetType(other, out otherColType);

        if (collisionSection == Section.eBottom)
        {
            isGrounded = true;
        }
        else if (collisionSection == Section.eTop)
        {
            collidingWithCeiling = true;
            isJumping = false;
        }

        switch (otherColType)
        {
            case ColliderType.eLine:

                LineCollisionBehavior(other);
                break;
            case ColliderType.eBox:

                BoxCollisionBehavior(collisionSection);
                break;
        }
    }

    public void OnCollisionExit(IntPtr other)
    {
        // Cleared on leaving any contact, even a wall, until a Stay call from a floor sets it
        // again.
        isGrounded = false;

        Section collisionSection;
        DynamicColliderGetCollisionInfo(Parent, other, out collisionSection);
        if (collisionSection == Section.eBottom)
        {
            stateMachine.SetState(fallState);
        }
        else if (collisionSection == Section.eTop)
        {
            collidingWithCeiling = false;
        }

        if (collisionSection == Section.eLeft)
        {
            collidingWithLeft = false;
        }
        else if (collisionSection == Section.eRight)
        {
            collidingWithRight = false;
        }
    }

    private void LineCollisionBehavior(IntPtr lineCollider)
    {
        Vec2[] colPoints;

        LineColliderGetPoints(lineCollider, out colPoints);

        // Only the second point's y is read, so the first point's height plays no part.
        float posY = colPoints[1].y;

        Vec3 pos;
        TransformGetPosition(Parent, out pos);
        
        Vec2 playerColDimensions;
        ColliderGetDimensions(Parent, out playerColDimensions);

        // Puts the centre half a collider height above the line, so the collider bottom rests on
        // it: point y 100 and height 64 give y 132.
        pos.y = posY + playerColDimensions.y / 2.0f;

        TransformSetPosition(Parent, ref pos);
    }

    private void BoxCollisionBehavior(Section section)
    {
        switch (section)
        {
            case Section.eLeft:

                collidingWithLeft = true;

                break;
            case Section.eBottom:

                // Same idle or move choice as Update, made at once on landing on a box.
                if (InputGetHorizontal() == 0 || canMove == false)
                {
                    stateMachine.SetState(idleState);
                }else if (InputGetHorizontal() != 0 && canMove == true)
                {
                    stateMachine.SetState(moveState);
                }
                 break;
            case Section.eRight:
                collidingWithRight = true;

                break;
            case Section.eTop:
                // Hitting a box from below zeroes y and z velocity and keeps x, so the upward
                // motion stops at the ceiling.
                Vec3 velocity;
                PhysicsGetVelocity(Parent, out velocity);
                velocity = new Vec3(velocity.x, 0.0f, 0.0f);
                PhysicsSetVelocity(Parent, ref velocity);

                break;
        }
    }

    public int GetJumpForce()
    {
        return jumpForce;
    }

    public void PlayerDeath()
    {
        // Counts every call, including falls out of bounds.
        deathCounter++;
        KL_Info("Deaths: " + deathCounter.ToString());
        AchievmentSet("Womp_womp");
        // The death sound plays only while the player can move.
        if (canMove)
        {
            SoundPlay("Fire, Ignite, Short, Sparkles, With Tail 01 SND8741", "SFX", false, 1.0f);
        }
        isGrounded = false;
        // These timers drive the dead and respawn blocks in Update; the camera stops following and
        // the sprite goes dark until respawn.
        deadTimer = deadCooldown;
        spawnTimer = spawnCooldown;
        CameraUnTarget();
        CameraSetFollowMouse(false);
        ParticleEmitterSetActive(Parent, "IdleLight", false);
        ParticleEmitterEmitBurst(Parent, "Dead");

        Vec4 col = Vec4.Zero;
        SpriteSetColor(Parent, ref col);
    }
    #endregion

    #region Editor
    public void OnImGuiRender()
    {
        EditorText("State:", stateMachine.GetCurrentStateName());

        EditorCheckbox("Is Grounded:", ref isGrounded);
        EditorCheckbox("Coll ceiling:", ref collidingWithCeiling);
        EditorDragInt("Move Speed", ref moveSpeed);
        EditorDragInt("Jump Force", ref jumpForce);
        EditorCheckbox("Can move: ", ref canMove);
    }

    public void Deserialize(IntPtr readFile)
    {
        // Each key is read only if present, so missing keys keep their current values.
        if (DeserializeContains(readFile, "Move Speed"))
            moveSpeed = DeserializeInt(readFile, "Move Speed");
        if (DeserializeContains(readFile, "Jump Force"))
            jumpForce = DeserializeInt(readFile, "Jump Force");


        //Animations
        if (DeserializeContains(readFile, "WalkAnimation"))
            walkAnimation = DeserializeString(readFile, "WalkAnimation");
        if (DeserializeContains(readFile, "JumpAnimation"))
            jumpAnimation = DeserializeString(readFile, "JumpAnimation");
        if (DeserializeContains(readFile, "FallAnimation"))
            fallAnimation = DeserializeString(readFile, "FallAnimation");
        if (DeserializeContains(readFile, "IdleAnimation"))
            idleAnimation = DeserializeString(readFile, "IdleAnimation");
    }

    public void Save(IntPtr writeFile)
    {
        // Writes the same six names Deserialize reads.
        SaveAddInt(writeFile, "Move Speed", moveSpeed);
        SaveAddInt(writeFile, "Jump Force", jumpForce);

        //Animations
        SaveAddString(writeFile, "WalkAnimation", walkAnimation);
        SaveAddString(writeFile, "JumpAnimation", jumpAnimation);
        SaveAddString(writeFile, "FallAnimation", fallAnimation);
        SaveAddString(writeFile, "IdleAnimation", idleAnimation);
    }
    #endregion
}
