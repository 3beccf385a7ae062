/*
 * A mouse press in Light mode first shrinks the player's light radius toward zero and pushes its
 * power toward one. Once the radius is 50 or less, it spawns a "LightStun" entity at the player,
 * restores the starting radius, and ramps power up from zero back to its starting value. A
 * cooldown timer blocks a new stun until it has run down.
 */
using System;

class PlayerLightStun : KL_Script
{
    IntPtr stunLight = IntPtr.Zero;
    IntPtr player;
    bool preStun = false;
    bool stun = false;
    /// <summary>
    /// Radius and power are read from the player in Startup, and the stun restores the light to
    /// these.
    /// </summary>
    float firstStartRad = 0;
    float startPow = 0;
    float secondLerpedRad = 0;
    float lerpedPow = 0;
    float currentRad = 0;
    float currentPow = 0;
    /// <summary>
    /// Multiplier on dt during the shrink phase. At dt 0.016 each frame closes 8% of the gap to
    /// zero.
    /// </summary>
    float firstSpeed = 5f;
    /// <summary>
    /// Set to stunCooldown on a press and counted down each frame; a press is accepted only once it
    /// is zero or below.
    /// </summary>
    float stunTimer = 0;
    float stunCooldown = 2.5f;
    bool stunExists = false;
    PlayerManager playerManager;

    public override void Startup(IntPtr parent)
    {
        Parent = parent;
        player = EntityGetRootParent(parent);
        LightSourceGetLightRadius(player, out firstStartRad);
        LightSourceGetLightPower(player, out startPow);

        currentRad = firstStartRad;
        currentPow = startPow;
    }

    public override void LateInit()
    {
        KL_Script script;
        // Fetched by tag here and read in LightStun for the button and the mode check.
        EntityGetKLScript(GetEntityByTag("PlayerManager"), out script);
        playerManager = (PlayerManager)script;
    }

    public override void Update(float dt)
    {
        LightStun(dt);
    }

    public override void Exit()
    {

    }

    public void LightStun(float dt)
    {
        if (InputGetMouseButtonDown(playerManager.flashbangButton) && playerManager.playerMode == PlayerManager.PlayerMode.Light && stunTimer <= 0)
        {
            SoundPlay("StunPowerUp", "SFX", false, 0.25f);

            stunTimer = stunCooldown;
            preStun = true;
            // A restore still running from the last stun ends, so this stun spawns its own entity.
            stun = false;
            stunExists = false;
        }
        if(stunTimer > 0)
        {
            stunTimer -= dt;
        }

        if (preStun)
        {
            // Example: from radius 300 with t 0.08, the next radius is 276, repeated until it is
            // 50 or less. A start radius already at 50 or less moves to the stun phase in the same
            // update as the press.
            if(currentRad > 50)
            {
                secondLerpedRad = Lerp(currentRad, 0, dt * firstSpeed);
                currentRad = secondLerpedRad;
                lerpedPow = Lerp(currentPow, 1, dt * firstSpeed);
                currentPow = lerpedPow;
                LightSourceSetLightRadius(player, ref secondLerpedRad);
                LightSourceSetLightPower(player, ref lerpedPow);
            }
            else
            {
                // Power restarts at zero so the restore phase ramps up from dark.
                currentRad = firstStartRad;
                currentPow = 0;
                stun = true;
                preStun = false;
                //achievment
                AchievmentSet("Let_there_be_light");
            }
        }

        if (stun)
        {
            if(!stunExists)
            {
                stunLight = CreateEntity("LightStun", "csharpobjects");
                // A second tag is used while an entity tagged "stun" still exists, so two
                // overlapping stuns carry distinct tags.
                if (GetEntityByTag("stun") == IntPtr.Zero )
                {
                    EntitySetTag(stunLight, "stun");
                }
                else
                {
                    EntitySetTag(stunLight, "stun2");
                }
                Vec3 playerPos;
                TransformGetPosition(player, out playerPos);
                TransformSetPosition(stunLight, ref playerPos);
                
                stunExists = true;
            }
            
            LightSourceSetLightRadius(player, ref firstStartRad);
            
            // Power closes a fraction dt of the remaining gap each frame and so never lands
            // exactly on startPow; the 0.001 margin is what ends the phase.
            if(currentPow < (startPow - 0.001f))
            {
                
                lerpedPow = Lerp(currentPow, startPow, dt);
                currentPow = lerpedPow;
                LightSourceSetLightPower(player, ref lerpedPow);
            }
            else
            {
                stunExists = false;
                stun = false;
            }
        }
    }

    public float Lerp(float a, float b, float t)
    {

        // Unclamped, so a t above 1 moves past b.
        return a + (b - a) * t;
    }
}
