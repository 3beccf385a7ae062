/*
 * Runs one torch checkpoint. Startup reads the torch's tag and position, collects every other
 * Checkpoint entity and creates a hidden "W" prompt. LateInit fetches the PlayerManager and sets
 * up the lights used by Blackout, so Update depends on LateInit having run. Each frame the prompt
 * shows while the current player is within triggerDistance. Pressing W lights this torch, darkens
 * the others, fires a short flame burst and hands PlayerManager a respawn point beside the torch.
 * The static fields are shared by every Checkpoint instance.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;

public class Checkpoint : KL_Script
{
    //static member to always keep track of where the player gets sent
    static int currentCheckPoint = 0;
    static string nextLevel = "";
    static int failedCount = 0;
    static bool success = false;

    /// <summary>
    /// Static, so all torches share one idle loop, and a new one is started only after the previous
    /// one finishes.
    /// </summary>
    static SoundPlayer idleFire;
    static float maxIdleSound = 0.3f;
    


    private int renderLayer = 100;
    private float triggerDistance = 150.0f;
    List<IntPtr> otherCheckpoints = new List<IntPtr>();
    private float lightOnSpeed = 5.0f;
    private IntPtr prompt;
    private Vec3 playerPos;
    private Vec3 checkPointPos;
    PlayerManager playerManager;
    private bool activate = false;
    private bool lightOn = false;
    private float startingLightPower = 0.0f;
    private float currentLightPower = 0.0f;
    private Vec4 currentLightCol;
    private bool burstOn = false;
    private float burstCooldown = 0.15f;
    private float burstTimer;
    private IntPtr knight;
    private Vec3 knightPos;
    private string checkPointTag= "";
    private bool beginBlackout = false;
    private bool quitFading = false;
    private bool knightHasRecalled = false;

    private Vec4 onColor = new Vec4(0.6862745f, 0.09411765f, 0.8f, 1f);
    private Vec4 offColor = new Vec4(0, 0, 0.39215687f, 1);
    private float fadeOutMult = 10;
    private float fadeInMult = 1;
    private float armorTime = 1;
    private float torchTime = 0.35f;

    /// <summary>
    /// These are the lights that Blackout dims and restores. LateInit adds the LightPlayer entity
    /// and this torch, and AddToList can add more without duplicates.
    /// </summary>
    List<IntPtr> allLights = new List<IntPtr>();
    float fullPow = .35f;

    float waitToArmor = 0;
    float waitToTorch = 0;

    //for sound
    private bool playSounds = false;
    private float walkSoundTime = 0.25f;
    private float soundTimer;
    private float armorSoundTimer;
    //when the knight is moving after the player have a lil pause before the sound starts
    private float waitArmorSound = 0.3f;

    private float armorXoffset = 48;

    public override void Startup(IntPtr parent)
    {
        Parent = parent;
        EntityGetTag(Parent, out checkPointTag);
        TransformGetPosition(Parent, out checkPointPos);
        knight = GetEntityByTag("KnightPlayer");

        // Every other torch of the Checkpoint archetype goes dark when this one is lit.
        foreach (IntPtr checkPoint in GetEntitiesByArchetype("Checkpoint"))
        {
            if (checkPoint != Parent)
            {
                otherCheckpoints.Add(checkPoint);
            }
        }

        // The "W" prompt above the torch, hidden until the player comes near.
        prompt = CreateEntity("PromptText", "PromptMessage");
        Vec3 promptPos = new Vec3(checkPointPos.x, checkPointPos.y + 80, checkPointPos.z + 1);
        TransformSetPosition(prompt, ref promptPos);
        SpriteSetLayer(prompt, ref renderLayer);
        TextSetText(prompt, "W", 20);
        Vec4 hidden = new Vec4(1, 1, 1, 0);
        SpriteSetColor(prompt, ref hidden);
        currentLightPower = fullPow;
    }

    public override void Update(float dt)
    {
        TransformGetPosition(playerManager.currentPlayer, out playerPos);
        // CheckVecDist ignores z, so only the 2D gap counts. A player 100 units to the right and
        // 120 up is about 156 away, just outside the 150 trigger.
        bool playerNear = CheckVecDist(playerPos, checkPointPos) < triggerDistance;

        Vec4 promptColor = new Vec4(1, 1, 1, playerNear ? 1 : 0);
        SpriteSetColor(prompt, ref promptColor);

        if (playerNear)
        {
            // Checking beginBlackout keeps presses during a blackout from calling
            // OnCheckPointClick again.
            if (InputGetKeyDown(Keys.W) && !beginBlackout)
            {
                OnCheckPointClick();
                // Once the knight is unlocked, lighting a torch as the wisp also brings the empty
                // armour to the respawn point beside it, hidden by a blackout.
                if (playerManager.knightUnlocked && playerManager.playerMode == PlayerManager.PlayerMode.Light)
                {
                    beginBlackout = true;
                }
            }

            // One idle fire sound is shared by all torches and kept going while the player is near.
            if (idleFire.isDone())
            {
                idleFire = SoundPlay("Fire, Idle, Torch", "SFX", false, maxIdleSound);
            }
        }

        if (activate)
        {
            ActivateSequence(dt);
        }

        // The flame burst runs while burstTimer counts down.
        if (burstTimer > 0)
        {
            // OnCheckPointClick sets burstTimer to burstCooldown, so the FlameBurst emitter stays
            // on for about 0.15 s. burstOn limits the emitter calls to the on and off edges
            // instead of every frame.
            burstTimer -= dt;
            if (!burstOn)
            {
                burstOn = true;
                ParticleEmitterSetActive(Parent, "FlameBurst", true);
            }
        }
        else if (burstOn)
        {
            burstOn = false;
            ParticleEmitterSetActive(Parent, "FlameBurst", false);
        }

        if (beginBlackout)
        {
            Blackout(dt);
        }
    }

    /// <summary>
    /// The lights in allLights fade out, the armour is moved to the respawn point with a step, and
    /// the lights fade back in to fullPow.
    /// </summary>
    public void Blackout(float dt)
    {
        if (!quitFading)
        {
            // With fadeOutMult 10 the power falls from fullPow 0.35 to 0 in about 0.035 s, and
            // with fadeInMult 1 it climbs back in about 0.35 s. Clamping to 0 and fullPow keeps
            // any overshoot out of the light.
            currentLightPower = Math.Max(0, currentLightPower - dt * fadeOutMult);
            if (currentLightPower <= 0)
            {
                // The armour is moved only once, at the darkest frame, and quitFading then
                // switches the sequence to fading in.
                knightPos = playerManager.respawnPos;
                TransformSetPosition(knight, ref knightPos);
                SoundPlay("back_003", "SFX", false, 0.5f);
                quitFading = true;
            }
        }
        else
        {
            currentLightPower = Math.Min(fullPow, currentLightPower + dt * fadeInMult);
            if (currentLightPower >= fullPow)
            {
                quitFading = false;
                beginBlackout = false;
            }
        }
        foreach (IntPtr lightSource in allLights)
        {
            LightSourceSetLightPower(lightSource, ref currentLightPower);
        }
    }

    public override void LateInit()
    {
        KL_Script pManagerScript;
        EntityGetKLScript(GetEntityByTag("PlayerManager"), out pManagerScript);
        playerManager = (PlayerManager)pManagerScript;

        // Relights this torch on load when PlayerManager's stored checkpoint tag is this torch's
        // tag.
        if (playerManager.checkTag == checkPointTag)
        {
            LightSourceSetLightColor(Parent, ref onColor);
        }
        allLights.Add(GetEntityByTag("LightPlayer"));
        allLights.Add(Parent);
    }

    public void OnCheckPointClick()
    {
        LightSourceGetLightColor(Parent, out currentLightCol);
        SoundPlay("Fire, Ignite, Cinematic, Large Ignition, Quick Drop SND42886 - Pitch 150", "SFX", false, 0.4f);

        // Takes the first run of digits in the tag, so "Checkpoint12" gives 12. A tag with no
        // digits gives an empty match, and int.Parse then throws FormatException.
        currentCheckPoint = int.Parse(Regex.Match(checkPointTag, @"\d+").Value);
        // Only the red channel is compared with onColor. An already-lit torch therefore skips
        // relighting but still bursts and still updates the checkpoint below.
        if (currentLightCol.x != onColor.x)
        {
            activate = true;

            LightSourceSetLightColor(Parent, ref onColor);

            ParticleEmitterSetActive(Parent, "FlameOn", true);
            foreach (IntPtr checkPoint in otherCheckpoints)
            {
                ParticleEmitterSetActive(checkPoint, "FlameOn", false);
                LightSourceSetLightColor(checkPoint, ref offColor);
            }
        }

        burstTimer = burstCooldown;

        KL_Script pManagerScript;
        EntityGetKLScript(GetEntityByTag("PlayerManager"), out pManagerScript);
        playerManager = (PlayerManager)pManagerScript;
        // The respawn point sits 94 below the torch and 48 to the side away from the player. For
        // example, torch x 400 and player x 500 give x 352.
        Vec3 checkPointArmorPos = checkPointPos;
        checkPointArmorPos.y -= 94;
        if (playerPos.x > checkPointPos.x)
        {
            checkPointArmorPos.x -= armorXoffset;
        }
        else
        {
            checkPointArmorPos.x += armorXoffset;
        }

        playerManager.UpdateCheckpoint(checkPointArmorPos, checkPointTag);
    }

    public void ActivateSequence(float dt)
    {
        LightSourceGetLightColor(Parent, out currentLightCol);
        if (currentLightCol.x != onColor.x)
        {
            // LerpVec4 moves a fraction dt * lightOnSpeed of the remaining gap. At 60 fps that is
            // about 0.083 per frame, so the colour eases toward onColor.
            currentLightCol = LerpVec4(currentLightCol, onColor, dt * lightOnSpeed);
            LightSourceSetLightColor(Parent, ref currentLightCol);

            if (currentLightPower >= 0.3495)//needed cause of floating number imperfections
            {
                activate = false;
            }
        }
    }

    public void AddToList(IntPtr lightSource)
    {
        // A light already in the list is ignored, so it is never set twice in one Blackout frame.
        if (!allLights.Contains(lightSource))
        {
            allLights.Add(lightSource);
        }
    }

    /// <summary>
    /// t is not clamped: Lerp(0, 10, 0.25) is 2.5, and a t above 1 goes past b.
    /// </summary>
    public float Lerp(float a, float b, float t)
    {
        return a + (b - a) * t;
    }

    public Vec4 LerpVec4(Vec4 startPos, Vec4 endPos, float t)
    {
        float x = Lerp(startPos.x, endPos.x, t);
        float y = Lerp(startPos.y, endPos.y, t);
        float z = Lerp(startPos.z, endPos.z, t);
        float w = Lerp(startPos.w, endPos.w, t);
        return new Vec4(x, y, z, w);
    }
    public float CheckVecDist(Vec3 posA, Vec3 posB)
    {
        float dx = posA.x - posB.x;
        float dy = posA.y - posB.y;
        return (float)Math.Sqrt((dx * dx) + (dy * dy));
    }

    public override void Exit()
    {
    }
}
