/*
 * Runs the scene-exit trigger: on load it darkens the global lights and mutes the SFX group, then
 * fades the lights back in and restores the saved volume. When the current player touches the
 * trigger, the lights and the "FlyerPart" sprites fade out, and after waitToTransition seconds the
 * scene named by this trigger's own tag loads. In the next scene, the trigger whose tag names the
 * scene just left reads PlayerManager.playerTransitionedFrom and walks that player inward from the
 * trigger. LateInit places the camera according to which scene led here.
 */
using System;

public class SceneTransition : KL_Script
{
    /// <summary>
    /// Static, so every trigger shares one delay, in seconds, between contact and the scene load.
    /// </summary>
    static public float waitToTransition = 0.25f;

    private string prevscene;
    private string currentSceneName;

    private string myTag;
    private string playerTag;

    private Vec3 playerEnteringVel;
    /// <summary>
    /// Either 1 or -1, the sign of the walk-in direction; it also decides which key counts as
    /// pushing forward, D for 1 and A for -1.
    /// </summary>
    private int endDirection;
    private bool holdingA;
    private bool holdingD;
    private float transitionTime;
    private bool movePlayer;
    private Vec3 newPlayerPos;
    private Vec3 playerEndPoint;
    /// <summary>
    /// Walk-in length in units: a trigger at x=1000 with the player starting at x=1200 gives an end
    /// point at x=1150.
    /// </summary>
    private float playerEndPointX = 150;
    private float moveToEndSpeed = 6.5f;

    private float power;
    /// <summary>
    /// Grows by 0.01 every fade-in frame, so the fade-in speeds up, and is reset to 0.2 when it
    /// finishes; lightTransOut is a fixed rate.
    /// </summary>
    private float lightTransIn = 0.2f;
    private float lightTransOut = 12;

    private bool lightTransOff = false;
    private bool lightTransOn  = true;

    private PlayerManager playerManager;
    private nint player = 0;
    private bool doOnce;
    /// <summary>
    /// Filled only on contact, in the same handler that turns lightTransOff on, so LightTransitions
    /// never iterates it before then.
    /// </summary>
    private nint[] signiflyerParts;

    private float currentSigA = 1.0f;
    private float lerpSigA;
    private float sfxVolume;
    nint whiteEndFade;

    private bool fade;
    private float fadeMult = 3;

    public override void Startup(nint parent)
    {
        // The scene starts dark and silent; the saved volume is restored by LightTransitions once
        // power passes 0.1.
        KL_Script.LightSetGlobalPowerPrecent(0.0f);
        sfxVolume = KL_Script.SoundGroupGetVolume("SFX");
        KL_Script.SoundGroupSetVolume("SFX", 0.0f);
        MusicManager.leaving = false;

        // Read back so the fade-in lerps from the engine's actual value.
        KL_Script.LightGetGlobalPowerPrecent(out power);
        Parent = parent;
        KL_Script.EntityGetTag(Parent, out myTag);
        KL_Script.GetCurrentSceneName(out currentSceneName);

        prevscene = KL_Script.GetPrevSceneName();

        // A win-screen trigger turns its own light on and places a 1000x1000 sprite on
        // "finalLayer" at its position; Update later raises that sprite's alpha.
        if (myTag == "WinScreen")
        {
            KL_Script.LightSourceSetIsOn(Parent, true);

            whiteEndFade = KL_Script.CreateEntity("EndTransFade", "finalLayer");
            Vec3 pos; KL_Script.TransformGetPosition(Parent, out pos);
            KL_Script.TransformSetPosition(whiteEndFade, ref pos);
            Vec3 scale = new Vec3(1000, 1000, 1);
            KL_Script.TransformSetScale(whiteEndFade, ref scale);
        }
    }

    public override void LateInit()
    {
        KL_Script playerKL;
        // Expects an entity tagged "PlayerManager" whose script is a PlayerManager, or the cast
        // throws.
        KL_Script.EntityGetKLScript(KL_Script.GetEntityByTag("PlayerManager"), out playerKL);
        playerManager = (PlayerManager)playerKL;

        // The camera's start point depends on the scene pair, so arriving from Level2 starts it
        // somewhere other than the default entry.
        if (currentSceneName == "Level1")
        {
            if (prevscene == "Level2")
            {
                KL_Script.CameraSetPosition(new Vec3(928, 3700, 0.0f));
            }
            else
            {
                KL_Script.CameraSetPosition(new Vec3(4200, 508, 0.0f));
            }
        }
        if (currentSceneName == "Level2")
        {
            if (prevscene == "Level3")
            {
                KL_Script.CameraSetPosition(new Vec3(928, 3285, 0.0f));
            }
            else
            {
                KL_Script.CameraSetPosition(new Vec3(3682, 1728, 0.0f));
            }
        }
        if (currentSceneName == "Level3" && prevscene == "Level2")
        {
            KL_Script.CameraSetPosition(new Vec3(4194, 515, 0.0f));
        }
    }
    public override void Update(float dt)
    {
        // On the first frame, the transition that leads back to the previous scene brings the
        // player in: placed here and walked playerEndPointX units inward, toward where the
        // player starts in this scene.
        if (doOnce == false)
        {
            doOnce = true;
            // The matching trigger is the way back to the scene just left; an empty
            // playerTransitionedFrom means no crossing was recorded, so nobody is walked in.
            if (myTag == prevscene && PlayerManager.playerTransitionedFrom != "")
            {
                playerTag = PlayerManager.playerTransitionedFrom;
                player = KL_Script.GetEntityByTag(playerTag);
                Vec3 playerStart;
                KL_Script.TransformGetPosition(player, out playerStart);
                KL_Script.TransformGetPosition(Parent, out newPlayerPos);
                // Ties go to 1: a player at exactly the trigger's x walks in the positive
                // direction.
                endDirection = playerStart.x >= newPlayerPos.x ? 1 : -1;
                playerEndPoint = new Vec3(newPlayerPos.x + endDirection * playerEndPointX, newPlayerPos.y, newPlayerPos.z);

                // Walked in a straight line: no fall and no momentum from the previous scene.
                Vec3 zero = Vec3.Zero;
                KL_Script.PhysicsSetVelocity(player, ref zero);
                KL_Script.PhysicsDisableGravity(player);
                KL_Script.TransformSetPosition(player, ref newPlayerPos);
                // Off during the walk-in so the player placed on the trigger cannot set it off
                // again; PlayerMoveTransition turns it back on.
                KL_Script.ColliderSetActiveStatus(Parent, false);
                movePlayer = true;
            }
        }

        // Otherwise the player is whoever PlayerManager has in control.
        if (movePlayer == false && transitionTime <= 0)
        {
            player = playerManager.currentPlayer;
            KL_Script.EntityGetTag(player, out playerTag);
        }

        InputChecks();
        LightTransitions(dt);
        // Captured before PlayerMoveTransition so the single frame where the walk-in ends can be
        // detected.
        bool walkingIn = movePlayer;
        PlayerMoveTransition(dt);
        // Once the walk-in ends, the player is under gravity again, in its fall state until it
        // lands.
        if (walkingIn && !movePlayer)
        {
            KL_Script.PhysicsEnableGravity(player);
            KL_Script.EntityGetKLScript(player, out KL_Script script);
            PlayerMovement movement = (PlayerMovement)script;
            movement.stateMachine.SetState(movement.fallState);
        }

        // After contact: the music leaves, the win screen's white sprite fades in, and the next
        // scene loads once waitToTransition has passed.
        if (transitionTime > 0)
        {
            MusicManager.leaving = true;
            fade = myTag == "WinScreen";
            // At 60 fps, 0.25 s runs out after about 15 frames, then the scene named by this
            // trigger's tag loads.
            transitionTime -= dt;
            if (transitionTime <= 0)
            {
                KL_Script.SetSceneByName(myTag);
            }
        }
        if (fade)
        {
            KL_Script.SpriteGetColor(whiteEndFade, out Vec4 white);
            // With fadeMult 3, the alpha climbs from 0 to 1 in about a third of a second and is
            // clamped at 1.
            white.w = Math.Min(1, white.w + dt * fadeMult);
            KL_Script.SpriteSetColor(whiteEndFade, ref white);
        }
    }

    /// <summary>
    /// The holding flags are set only by the key pointing along the walk-in and cleared on its
    /// release; pressing the opposite key during a walk-in zeroes the velocity and turns the
    /// player's script off.
    /// </summary>
    void InputChecks()
    {
        if (KL_Script.InputGetKey(Keys.A) && endDirection == -1)
        {
            holdingA = true;
        }
        if (KL_Script.InputGetKeyUp(Keys.A))
        {
            holdingA = false;
        }
        if (KL_Script.InputGetKey(Keys.D) && endDirection == 1)
        {
            holdingD = true;
        }
        if (KL_Script.InputGetKeyUp(Keys.D))
        {
            holdingD = false;
        }
        if ((KL_Script.InputGetKey(Keys.A) && endDirection == 1) || (KL_Script.InputGetKey(Keys.D) && endDirection == -1))
        {

            if (movePlayer == true)
            {
                Vec3 zero = Vec3.Zero;
                KL_Script.PhysicsSetVelocity(player, ref zero);
                KL_Script.EntityComponentSetEnabled(player, ComponentType.eScript, false);
            }
        }
    }

    /// <summary>
    /// Without the forward key held, the player eases toward the end point; with it held, nothing
    /// moves the player here and the walk-in ends once x passes the end point. Either way the
    /// trigger's collider and the player's script are turned back on.
    /// </summary>
    void PlayerMoveTransition(float dt)
    {
        if (movePlayer == true && doOnce == true)
        {
            if ((endDirection == -1 && holdingA == false) || (endDirection == 1 && holdingD == false))
            {
                // Each frame covers dt*6.5 of the remaining distance: at 60 fps about 10.8%, so
                // 150 units shrink to 25 or less after 16 frames. The easing never lands exactly,
                // hence the 25-unit threshold.
                MoveAnim(player, playerEndPoint, dt * (moveToEndSpeed));
                if (GetDistanceToPoint(player, playerEndPoint) <= 25)
                {
                    KL_Script.ColliderSetActiveStatus(Parent, true);
                    KL_Script.EntityComponentSetEnabled(player, ComponentType.eScript, true);
                    movePlayer = false;
                    return;
                }

                return;
            }
            else
            {
                Vec3 playerPos;
                KL_Script.TransformGetPosition(player, out playerPos);
                if (endDirection == -1 && playerPos.x <= playerEndPoint.x)
                {
                    KL_Script.ColliderSetActiveStatus(Parent, true);
                    KL_Script.EntityComponentSetEnabled(player, ComponentType.eScript, true);
                    movePlayer = false;
                    return;
                }
                if (endDirection == 1 && playerPos.x >= playerEndPoint.x)
                {
                    KL_Script.ColliderSetActiveStatus(Parent, true);
                    KL_Script.EntityComponentSetEnabled(player, ComponentType.eScript, true);
                    movePlayer = false;
                }
            }
        }
    }

    void LightTransitions(float dt)
    {
        // Frames longer than 1/30 s step the fade-in as 1/30 s, so a slow first frame after
        // loading cannot jump the lights up.
        if (lightTransOn == true)
        {
            // On the first frame lightTransIn becomes 0.21, so power rises by at most 1/30*0.21,
            // about 0.007.
            power = Lerp(power, 1, Math.Min(dt, 0.03333333f) * (lightTransIn += 0.010f));
            KL_Script.LightSetGlobalPowerPrecent(power);
            if (power > 0.1f)
            {
                // Checked against 0 so the saved volume is restored just once.
                if (KL_Script.SoundGroupGetVolume("SFX") == 0.0f)
                {
                    KL_Script.SoundGroupSetVolume("SFX", sfxVolume);
                }
            }
            KL_Script.LightGetGlobalPowerPrecent(out float currentPower);
            // The lerp only nears 1, so power is snapped to 1 at 0.95.
            if (currentPower >= 0.95)
            {
                KL_Script.LightSetGlobalPowerPrecent(1);
                lightTransOn = false;
                lightTransIn = 0.2f;
            }
        }
        if (lightTransOff == true)
        {
            // At 60 fps the factor is 0.2, so power goes 1, 0.8, 0.64, and so on, and falls to
            // 0.05 or below on the 14th frame.
            power = Lerp(power, 0, dt * (lightTransOut));
            KL_Script.LightSetGlobalPowerPrecent(power);

            // The alpha is kept in currentSigA rather than read from the sprites, and each part
            // keeps its own RGB.
            lerpSigA = Lerp(currentSigA, 0, dt * (lightTransOut));
            currentSigA = lerpSigA;
            foreach (nint signiflyerPart in signiflyerParts)
            {
                // An exception from one part is discarded and the loop goes on to the rest.
                try
                {
                    KL_Script.SpriteGetColor(signiflyerPart, out Vec4 partColor);
                    Vec4 color = new Vec4(partColor.x, partColor.y, partColor.z, currentSigA);
                    KL_Script.SpriteSetColor(signiflyerPart, ref color);
                }
                catch { }
            }

            KL_Script.LightGetGlobalPowerPrecent(out float currentPower);
            // Ending the fade-out also stops the sprite alpha updates, so the sprites keep their
            // last alpha.
            if (currentPower <= 0.05)
            {
                KL_Script.LightSetGlobalPowerPrecent(0.0f);
                lightTransOff = false;
            }
        }
    }

    public void OnCollisionEnter(nint other)
    {
        KL_Script.EntityGetTag(other, out var tag);
        // Only the player tracked by Update starts a transition; other contacts are ignored.
        if (tag == playerTag)
        {
            KL_Script.ColliderSetActiveStatus(Parent, false);

            signiflyerParts = KL_Script.GetEntitiesByArchetype("FlyerPart");
            // Cancels any fade-in still running so the two fades never fight over the global
            // power.
            lightTransOn = false;
            lightTransOff = true;

            KL_Script.PhysicsGetVelocity(player, out playerEnteringVel);
            KL_Script.EntityComponentSetEnabled(player, ComponentType.eScript, false);
            transitionTime = waitToTransition;
            // Read by the next scene's matching trigger to pick which player to walk in.
            PlayerManager.playerTransitionedFrom = playerTag;
        }
    }

    public void MoveAnim(nint Entity, Vec3 EndPos, float dt)
    {
        KL_Script.TransformGetPosition(Entity, out Vec3 startPos);
        Vec3 newPos = LerpPosition(startPos, EndPos, dt);

        KL_Script.TransformSetPosition(Entity, ref newPos);
    }
    /// <summary>
    /// A t outside 0..1 extrapolates past the end point instead of stopping at it.
    /// </summary>
    public Vec3 LerpPosition(Vec3 startPos, Vec3 endPos, float t)
    {
        float x = Lerp(startPos.x, endPos.x, t);
        float y = Lerp(startPos.y, endPos.y, t);
        float z = Lerp(startPos.z, endPos.z, t);
        return new Vec3(x, y, z);
    }
    public float Lerp(float a, float b, float t)
    {
        return a + (b - a) * t;
    }
    /// <summary>
    /// Measures in the x-y plane only; z is ignored.
    /// </summary>
    public float GetDistanceToPoint(nint entityA, Vec3 pos)
    {
        KL_Script.TransformGetPosition(entityA, out Vec3 posA);
        float xDist = posA.x - pos.x;
        float yDist = posA.y - pos.y;
        return (float)(Math.Sqrt(xDist * xDist + yDist * yDist));
    }
    public override void Exit()
    {
        // Deletes the win-screen fade sprite when the script exits.
        KL_Script.DeleteEntity(whiteEndFade);
    }

}
