/*
 * Moves the player between two linked vents. Startup finds the other vent of the pair from the
 * tag, and the collision handlers call EnterVent when the player holds the entry key. Update then
 * pulls the player to this vent's centre, pans the camera, fades the light from player to partner
 * vent, and after a timer places the player at the partner. A push-out toward the partner's open
 * side ends by restoring the colliders, gravity and player script that EnterVent switched off. The
 * venting, move and vented flags carry this state from frame to frame.
 */
using System;
using KL_Scripts;
class Vent : KL_Script
{
    string tag = "";
    /// <summary>
    /// Looked up by tag on the first Update, along with the light values that each trip restores.
    /// </summary>
    nint player;
    nint brotherVent;

    /// <summary>
    /// Held-key state, refreshed by CheckKeys each Update and read by the collision handlers.
    /// </summary>
    bool holdingL;
    bool holdingR;
    bool holdingD;
    bool holdingU;

    /// <summary>
    /// Exit-direction flags, set on arrival from the partner's tag. Each stays true until its Exit
    /// method reaches the end position.
    /// </summary>
    bool moveL;
    bool moveR;
    bool moveD;
    bool moveU;

    /// <summary>
    /// True from EnterVent until the player is placed at the partner vent.
    /// </summary>
    bool venting;

    /// <summary>
    /// Gravity saved by EnterVent and given back when the push-out ends.
    /// </summary>
    float currentGrav;

    /// <summary>
    /// Countdown in seconds that only runs once the player has reached this vent's centre, so a
    /// trip takes the approach time plus 0.75 seconds.
    /// </summary>
    float moveToBro;
    float moveToBroTime = 0.75f;

    /// <summary>
    /// Scales dt into a lerp fraction; at dt 0.016, each step covers 16 percent of the remaining
    /// gap.
    /// </summary>
    float ventingSpeed = 10f;

    float cameraSpeed = 2f;
    float camWait;

    Vec3 offset;
    Vec3 endPos;

    /// <summary>
    /// The partner's light values start at 0 and fade up while the player's fade to 0. The player's
    /// start values are what its light returns to on arrival.
    /// </summary>
    float broLerpedRad;
    float broCurrentRad;
    float broLerpedPow;
    float broCurrentPow;
    float playerStartRad;
    float playerStartPow;
    float playerLerpedRad;
    float playerCurrentRad;
    float playerLerpedPow;
    float playerCurrentPow;

    string brotherTag = "";
    string[] directionLettering = { "L", "R", "D", "U" };

    /// <summary>
    /// Handle of the last sound played. A new sound starts only when this one is done and vented is
    /// false, so each phase plays one sound.
    /// </summary>
    SoundPlayer ventEnter;
    bool vented;

    /// <summary>
    /// The tag is the pair ("V1"), the side (A or B), then the direction letters. The linked vent is
    /// the other side of the same pair, whatever its direction.
    /// </summary>
    public override void Startup(nint parent)
    {
        Parent = parent;
        EntityGetTag(Parent, out tag);

        // Searching from index 1 finds the side letter after the first character. For V1AR the
        // index is 2, the pair is V1 and the other side is B. The tag must contain A or B past its
        // first character.
        int sideIndex = tag.IndexOfAny(new char[] { 'A', 'B' }, 1);
        string pair = tag.Substring(0, sideIndex);
        string otherSide = tag[sideIndex] == 'A' ? "B" : "A";
        // For V1AR this tries V1BL, V1BR, V1BD and V1BU; if more than one exists, the last one
        // found wins.
        foreach (string letter in directionLettering)
        {
            nint brother = GetEntityByTag(pair + otherSide + letter);
            if (brother != IntPtr.Zero)
            {
                brotherVent = brother;
                brotherTag = pair + otherSide + letter;
            }
        }
    }

    public override void Update(float dt)
    {
        // The player lookup waits for the first Update; its starting light radius and power are
        // saved here once.
        if (player == (IntPtr.Zero))
        {
            player = GetEntityByTag("LightPlayer");
            LightSourceGetLightRadius(player, out playerStartRad);
            LightSourceGetLightPower(player, out playerStartPow);
            playerCurrentRad = playerStartRad;
            playerCurrentPow = playerStartPow;

        }

        CheckKeys();

        // The exit sound starts once the entry sound is done; vented then blocks repeats until the
        // push-out ends.
        if (moveL)
        {
            if (ventEnter.isDone() && !vented)
            {
                vented = true;
                ventEnter = SoundPlay("VentExit", "SFX", false, 1.2f);
            }
            ExitLeft(dt);
        }
        if (moveR)
        {
            if (ventEnter.isDone() && !vented)
            {
                vented = true;
                ventEnter = SoundPlay("VentExit", "SFX", false, 1.2f);
            }
            ExitRight(dt);
        }
        if (moveD)
        {
            if (ventEnter.isDone() && !vented)
            {
                vented = true;
                ventEnter = SoundPlay("VentExit", "SFX", false, 1.2f);
            }
            ExitDown(dt);
        }
        if (moveU)
        {
            if (ventEnter.isDone() && !vented)
            {
                vented = true;
                ventEnter = SoundPlay("VentExit", "SFX", false, 1.2f);
            }
            ExitUp(dt);
        }
        if (venting)
        {
            if (ventEnter.isDone() && !vented)
            {
                vented = true;
                ventEnter = SoundPlay("VentEnter", "SFX", false, 1.4f);
            }
            Vec3 ventPos;
            Vec3 brotherPos;

            // First stage: pull the player toward this vent until within 0.1 units of it.
            if (GetDistanceOfEntity(player, Parent) > 0.1)
            {
                TransformGetPosition(Parent, out ventPos);
                MoveAnim(player, ventPos, dt * ventingSpeed);
            }
            else
            {
                // Second stage: the camera stops following the player and pans to the partner
                // vent, whose light is switched on if it is off.
                CameraUnTarget();
                CameraSetFollowMouse(false);
                TransformGetPosition(brotherVent, out brotherPos);
                CameraLerpToPosition(brotherPos, dt * cameraSpeed);
                LightSourceGetIsOn(brotherVent, out bool onState);
                if (!onState)
                {
                    LightSourceSetIsOn(brotherVent, true);
                }

                // With t = dt × 6, the player's light loses about 10 percent of its remaining
                // value per 0.016 step. The partner's light climbs toward radius 350 and power
                // 0.24 at the same rate.
                playerLerpedRad = Lerp(playerCurrentRad, 0, dt * 6);
                playerCurrentRad = playerLerpedRad;
                playerLerpedPow = Lerp(playerCurrentPow, 0, dt * 6);
                playerCurrentPow = playerLerpedPow;

                LightSourceSetLightRadius(player, ref playerCurrentRad);
                LightSourceSetLightPower(player, ref playerCurrentPow);

                broLerpedRad = Lerp(broCurrentRad, 350, dt * 6);
                broCurrentRad = broLerpedRad;
                broLerpedPow = Lerp(broCurrentPow, .24f, dt * 6);
                broCurrentPow = broLerpedPow;

                LightSourceSetLightRadius(brotherVent, ref broCurrentRad);
                LightSourceSetLightPower(brotherVent, ref broCurrentPow);

                moveToBro -= dt;

                // Arrival: restore the player's saved light, set the partner's light to 0 and off
                // for the next trip, place the player on the partner and give the camera back.
                if (moveToBro <= 0)
                {
                    playerCurrentRad = playerStartRad;
                    playerCurrentPow = playerStartPow;
                    LightSourceSetLightRadius(player, ref playerStartRad);
                    LightSourceSetLightPower(player, ref playerStartPow);

                    broCurrentRad = 0;
                    broCurrentPow = 0;
                    LightSourceSetIsOn(brotherVent, false);

                    TransformSetPosition(player, ref brotherPos);
                    ParticleEmitterSetActive(player, "IdleLight", true);
                    EntityComponentSetEnabled(player, ComponentType.eSprite, true);
                    CameraSetTarget(player);
                    CameraSetFollowMouse(true);

                    // The exit direction comes from the partner's direction letter, and the end
                    // point is 75 units out on that side. For example, a partner at (400, 100)
                    // tagged L gives (325, 100).
                    if (brotherTag.Contains("L"))
                    {
                        offset = new Vec3(-75f, 0, 0);
                        endPos = brotherPos + offset;
                        moveL = true;
                    }
                    if (brotherTag.Contains("R"))
                    {
                        offset = new Vec3(75f, 0, 0);
                        endPos = brotherPos + offset;
                        moveR = true;
                    }
                    if (brotherTag.Contains("D"))
                    {
                        offset = new Vec3(0, -75, 0);
                        endPos = brotherPos + offset;
                        moveD = true;
                    }
                    if (brotherTag.Contains("U"))
                    {
                        offset = new Vec3(0, 75, 0);
                        endPos = brotherPos + offset;
                        moveU = true;
                    }
                    // Clearing vented lets the exit sound play at the start of the push-out.
                    venting = false;
                    vented = false;
                }
            }

        }
    }

    void CheckKeys()
    {
        // Space counts as up, A as left, S as down and D as right.
        if (InputGetKey(Keys.SPACE))
        {
            holdingU = true;
        }
        else
        {
            holdingU = false;
        }
        if (InputGetKey(Keys.A))
        {
            holdingL = true;
        }
        else
        {
            holdingL = false;
        }
        if (InputGetKey(Keys.S))
        {
            holdingD = true;
        }
        else
        {
            holdingD = false;
        }
        if (InputGetKey(Keys.D))
        {
            holdingR = true;
        }
        else
        {
            holdingR = false;
        }
    }


    void ExitLeft(float dt)
    {
        // Lerp approaches the end point without reaching it exactly, so the push-out ends once the
        // player is within 5 units.
        MoveAnim(player, endPos, dt * ventingSpeed);
        TransformGetPosition(player, out Vec3 playerPos);

        // Ending the push-out re-enables both colliders, gravity and the player's script that
        // EnterVent turned off.
        if (playerPos.x <= (endPos.x) + 5)
        {
            moveL = false;
            vented = false;
            ColliderSetActiveStatus(Parent, true);
            ColliderSetActiveStatus(brotherVent, true);
            PhysicsSetGravity(player, currentGrav);
            EntityComponentSetEnabled(player, ComponentType.eScript, true);
        }
    }
    void ExitRight(float dt)
    {
        MoveAnim(player, endPos, dt * ventingSpeed);
        TransformGetPosition(player, out Vec3 playerPos);

        // Mirror of ExitLeft toward the right, with the same restore steps.
        if (playerPos.x >= (endPos.x) - 5)
        {
            moveR = false;
            vented = false;
            ColliderSetActiveStatus(Parent, true);
            ColliderSetActiveStatus(brotherVent, true);
            PhysicsSetGravity(player, currentGrav);
            EntityComponentSetEnabled(player, ComponentType.eScript, true);
        }
    }
    void ExitDown(float dt)
    {
        MoveAnim(player, endPos, dt * ventingSpeed);
        TransformGetPosition(player, out Vec3 playerPos);

        if (playerPos.y <= (endPos.y) + 5)
        {
            moveD = false;
            vented = false;
            ColliderSetActiveStatus(Parent, true);
            ColliderSetActiveStatus(brotherVent, true);
            PhysicsSetGravity(player, currentGrav);
            EntityComponentSetEnabled(player, ComponentType.eScript, true);
        }
    }
    void ExitUp(float dt)
    {
        MoveAnim(player, endPos, dt * ventingSpeed);
        TransformGetPosition(player, out Vec3 playerPos);
        if (playerPos.y >= (endPos.y) - 5)
        {
            moveU = false;
            vented = false;
            ColliderSetActiveStatus(Parent, true);
            ColliderSetActiveStatus(brotherVent, true);
            PhysicsSetGravity(player, currentGrav);
            EntityComponentSetEnabled(player, ComponentType.eScript, true);
        }
    }
    /// <summary>
    /// The key that enters is the opposite of the vent's open side, so pressing A enters a vent
    /// tagged R. The !venting check stops a second entry while the player is already travelling.
    /// </summary>
    public void OnCollisionStay(nint other)
    {
        EntityGetTag(other, out string otherTag);
        if (otherTag == "LightPlayer")
        {
            if (tag.Contains("R"))
            {
                if (holdingL && !venting)
                {
                    EnterVent();
                }
            }
            if (tag.Contains("L"))
            {
                if (holdingR && !venting)
                {
                    EnterVent();
                }
            }
            if (tag.Contains("U"))
            {
                if (holdingD && !venting)
                {
                    EnterVent();
                }
            }
            if (tag.Contains("D"))
            {
                if (holdingU && !venting)
                {
                    EnterVent();
                }
            }

        }

    }
    /// <summary>
    /// Covers only the up-key entry into a vent tagged D, so that entry can also start on the first
    /// contact step.
    /// </summary>
    public void OnCollisionEnter(nint other)
    {
        EntityGetTag(other, out string otherTag);
        if (otherTag == "LightPlayer")
        {
            if (tag.Contains("D"))
            {
                if (holdingU && !venting)
                {
                    EnterVent();
                }
            }
        }
    }

    void EnterVent()
    {
        ParticleEmitterSetActive(player, "IdleLight", false);
        EntityComponentSetEnabled(player, ComponentType.eSprite, false);
        // Both vents' colliders stay off for the whole trip and come back on when the push-out
        // ends.
        ColliderSetActiveStatus(Parent, false);
        ColliderSetActiveStatus(brotherVent, false);
        // Gravity is saved before it is zeroed, so the exit methods can put back the player's own
        // value.
        PhysicsGetGravity(player, out currentGrav);
        PhysicsSetGravity(player, 0);
        Vec3 zeroVel = new Vec3(0, 0, 0);
        PhysicsSetVelocity(player, ref zeroVel);
        // With the player's script off, only this vent moves the player until an Exit method turns
        // the script back on.
        EntityComponentSetEnabled(player, ComponentType.eScript, false);
        moveToBro = moveToBroTime;
        venting = true;
        // Entering either of these two vents sets its achievement on every entry.
        if (tag == "V1AR") { AchievmentSet("Its_a_me"); }
        if (tag == "V1AL") { AchievmentSet("That_wasnt_so_hard"); }
    }

    public void MoveAnim(nint Entity, Vec3 EndPos, float dt)
    {

        // Reads the current position on each call, so t is a fraction of the remaining distance
        // and motion slows near the end.
        TransformGetPosition(Entity, out Vec3 StartPos);

        Vec3 updatedPos = LerpPosition(StartPos, EndPos, dt);

        TransformSetPosition(Entity, ref updatedPos);
    }

    public Vec3 LerpPosition(Vec3 startPos, Vec3 endPos, float t)
    {
        // Interpolate x
        float x = Lerp(startPos.x, endPos.x, t);

        // Interpolate y
        float y = Lerp(startPos.y, endPos.y, t);

        // Interpolate z
        float z = Lerp(startPos.z, endPos.z, t);

        return new Vec3(x, y, z);
    }

    /// <summary>
    /// Unclamped: a t above 1 overshoots b, so a 0, b 10 and t 1.2 give 12.
    /// </summary>
    public float Lerp(float a, float b, float t)
    {
        return a + (b - a) * t;
    }

    /// <summary>
    /// Distance on x and y only; z is ignored.
    /// </summary>
    public float GetDistanceOfEntity(nint objectA, nint objectB)
    {
        float x;
        float y;

        TransformGetPosition(objectA, out Vec3 posA);
        TransformGetPosition(objectB, out Vec3 posB);

        x = posA.x - posB.x;
        y = posA.y - posB.y;

        return (float)System.Math.Sqrt(x * x + y * y);
    }

    public override void Exit()
    {

    }
}
