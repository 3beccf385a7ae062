/*
 * Runs the recall. When triggered, this script's root entity shrinks to a small light, moves to
 * the Knight's position, then grows its light back while control passes to the Knight. Update runs
 * three phases in order, and each ends by setting the next one's flag: fade-out, then movement,
 * then fade-in. Starting a recall, from the mouse button or once from PlayerManager.firstRecall,
 * stores the start position and light radius and disables the root's script, collider and physics.
 * FadeIn ends it by enabling the Knight and disabling the Light player through PlayerManager.
 */
using System;

//This scripts main task is to handle the recall ability

class Recall : KL_Script
{
    //Bools for the various phases.
    bool recalling = false;
    /// <summary>
    /// Update checks these in the order fadeout, movingDuringRecall, fadein, so a phase that ends
    /// hands over to the next one within the same frame.
    /// </summary>
    bool movingDuringRecall = false;
    bool fadein = false;
    bool fadeout = false;

    float fadeouttime = 1;


    //Initialising Editor Values
    float maxFadeOutTime = 0.5f;
    /// <summary>
    /// Scaled by recallSpeedMult: 0.75 s of scaled time takes 0.15 s real time at multiplier 5 and
    /// 0.75 s at 1.
    /// </summary>
    float maxRecallTime = 0.75f;
    float maxFadeInTime = 0.2f;

    //Initializing Float values
    float recalltime;
    float fadeintime;
    /// <summary>
    /// oldrad holds the root's radius from before the recall; FadeIn eases back to it from newrad.
    /// </summary>
    float oldrad;
    float newrad = 100f;

    //Position tracking vars...we need to know starting pos to avoid teleporting
    Vec3 startplayerpos = new Vec3(0f, 0f, 0f);

    //Variable management vars
    float minDistance = 50;
    float maxDistance = 200;
    float recallSpeedMult = 1;
    bool doThis = true;

    //initialize playermanager var
    private PlayerManager playerManager;

    //Initialize Knight Player handle
    private IntPtr knightPlayer;

    public override void Startup(IntPtr parent)
    {
        Parent = parent;
    }

    public override void LateInit()
    {
        KL_Script pManagerScript;
        EntityGetKLScript(GetEntityByTag("PlayerManager"), out pManagerScript);
        playerManager = (PlayerManager)pManagerScript;
        // Used for the distance measure; Recalling looks the Knight up by tag again each frame.
        knightPlayer = GetEntityByTag("KnightPlayer");
    }

    public void FadeOut(float dt) //FadeOutToNothing
    {
        fadeouttime += dt;

        IntPtr target = EntityGetRootParent(Parent);

        // newrad is the shrunk radius. Progress can pass 1 on the last frame, and InOutCubic still
        // gives a value there.
        float radius = InOutCubicInterp(oldrad, newrad, fadeouttime / maxFadeOutTime);

        LightSourceSetLightRadius(target, ref radius);

        // Passing maxFadeOutTime hands over to the move phase.
        if (fadeouttime > maxFadeOutTime)
        {
            fadeout = false;
            movingDuringRecall = true;
        }
    }
    public void FadeIn(float dt) //fadeInToRecalledPlayer
    {
        IntPtr target = EntityGetRootParent(Parent);

        fadeintime += dt;

        float radius = InOutCubicInterp(newrad, oldrad, fadeintime / maxFadeInTime);

        LightSourceSetLightRadius(target, ref radius);

        // After the fade the players swap: Knight on, Light off with its particle emitter
        // disabled, and Knight state updates resumed. Clearing recalling lets the button start
        // another recall.
        if (fadeintime > maxFadeInTime)
        {
            playerManager.EnablePlayer(PlayerManager.PlayerMode.Knight, true, true, true, true);
            playerManager.DisablePlayer(PlayerManager.PlayerMode.Light, true, true, true, true);
            EntityComponentSetEnabled(playerManager.GetPlayer(PlayerManager.PlayerMode.Light), ComponentType.eParticleEmitter, false);
            playerManager.ResumePlayerStateUpdates(PlayerManager.PlayerMode.Knight);
            playerManager.playerLightSourceManager.SetActiveKnightLightValues(playerManager.currentPlayer);
            playerManager.SetPlayerLightSource(PlayerManager.PlayerMode.Light, false);
            fadein = false;
            recalling = false;
        }
    }

    public void Recalling(float dt) //RecallPlayer Movement
    {
        recalltime += dt;

        // Checked before moving, so the last frame still moves with progress above 1 while the
        // fade-in begins.
        if (recalltime > maxRecallTime)
        {
            movingDuringRecall = false;
            fadein = true;
        }

        // The target position is read every frame, so the root follows the Knight if it moves
        // during the recall.
        IntPtr target = GetEntityByTag("KnightPlayer");

        if (target == IntPtr.Zero)
        {
            KL_Info("Recall Taret not found");
            return;
        }

        Vec3 targetpos;

        TransformGetPosition(target, out targetpos);

        Vec3 newPos = InOutCubicInterpPosition(startplayerpos, targetpos, recalltime / maxRecallTime);

        TransformSetPosition(EntityGetRootParent(Parent), ref newPos);
    }

    public override void Update(float dt)
    {
        // A one-shot request from PlayerManager: the recall runs without the button or mode
        // checks, keeping the current recallSpeedMult (1 unless a button recall set it).
        if (playerManager.firstRecall)
        {
            UnlockedRecall();
            playerManager.firstRecall = false;
        }

        // A button recall needs no recall under way, the Knight unlocked, no swap to Light in
        // progress, Light mode active and the Light player alive.
        if (InputGetMouseButtonDown(playerManager.recallButton) && !recalling && playerManager.knightUnlocked && !playerManager.swappingToLight && playerManager.playerMode == PlayerManager.PlayerMode.Light && !playerManager.GetPlayerMovement(PlayerManager.PlayerMode.Light).isDead)
        {
            //Set recalling to true.
            recalling = true;

            // The sound plays before the checks below, so it is heard even when they cancel the
            // recall.
            SoundPlay("Teleport Error by Sound Author Id-000000 (recall)", "SFX", false, 0.4f);

            //Early out if recall cannot be performed

            if (GetEntityByTag("KnightPlayer") == IntPtr.Zero)
            {
                KL_Info("Recall Taret not found");
                recalling = false;
                return;
            }

            IntPtr parentptr = EntityGetRootParent(Parent);
            if (parentptr == IntPtr.Zero)
            {
                KL_Info("Player Root not found");
                recalling = false;
                return;
            }

            //Calculate distance, and set speed multiplier

            float distance = GetDistanceOfEntity(playerManager.currentPlayer, knightPlayer);

            distance = Clamp(distance, minDistance, maxDistance);

            // Example: distance 125 maps to 5 + 75 × (1 - 5) / 150 = 3, so the move phase runs
            // three times faster. Distances of 50 or less give 5, and 200 or more give 1.
            recallSpeedMult = MapNum(distance, minDistance, maxDistance, 5, 1);

            //Sets phase bools
            fadeout = true;
            recalltime = 0;
            fadeintime = 0;
            fadeouttime = 0;

                                             

            //Sets fadein targeted location
            TransformGetPosition(parentptr, out startplayerpos);

            //Sets scripts to disabled while recall is occurring.
            EntityComponentSetEnabled(parentptr, ComponentType.eScript, false);
            EntityComponentSetEnabled(parentptr, ComponentType.eCollider, false);
            EntityComponentSetEnabled(parentptr, ComponentType.ePhysics, false);


            //Sets old light variables, and new light variables. (Old light variables are stored in this script)
            LightSourceGetLightRadius(parentptr, out oldrad);
            LightSourceSetLightRadius(parentptr, ref newrad);

        }


        if (fadeout)
        {
            // At 1.5 × dt, 0.5 s of fade time takes about 0.33 s.
            FadeOut(dt * 1.5f);
        }

        if (movingDuringRecall)
        {
            Recalling(dt * recallSpeedMult);
        }
        
        if (fadein)
        {
            FadeIn(dt);
        }

    }


    public static float InCubic(float t) => t * t * t;
    /// <summary>
    /// Eases 0 to 1: t = 0.25 gives 0.0625, 0.5 gives 0.5, 0.75 gives 0.9375. Above 1, (1 - t) is
    /// negative, so t = 1.1 gives 1.004.
    /// </summary>
    public static float InOutCubic(float t) => t < 0.5 ? InCubic(t * 2) / 2 : 1 - InCubic((1 - t) * 2) / 2;

    public Vec3 InOutCubicInterpPosition(Vec3 startPos, Vec3 endPos, float t)
    {

        // Each axis is eased separately with the same progress t.
        float x = InOutCubicInterp(startPos.x, endPos.x, t);
        float y = InOutCubicInterp(startPos.y, endPos.y, t);
        float z = InOutCubicInterp(startPos.z, endPos.z, t);

        return new Vec3(x, y, z);
    }
    /// <summary>
    /// Linear blend of a and b weighted by the eased progress; with t = 0 it returns a.
    /// </summary>
    public float InOutCubicInterp(float a, float b, float t) => (a + (b - a) * InOutCubic(t));


    //Early Recall (Get her back to the party)
    public void UnlockedRecall()
    {
        //Set recalling to true.
        recalling = true;

        // Same start-up as the button path in Update, without the distance measure.
        SoundPlay("Teleport Error by Sound Author Id-000000 (recall)", "SFX", false, 0.4f);

        //Early out if recall cannot be performed

        if (GetEntityByTag("KnightPlayer") == IntPtr.Zero)
        {
            KL_Info("Recall Taret not found");
            recalling = false;
            return;
        }

        IntPtr parentptr = EntityGetRootParent(Parent);
        if (parentptr == IntPtr.Zero)
        {
            KL_Info("Player Root not found");
            recalling = false;
            return;
        }

        //Sets phase bools
        fadeout = true;
        recalltime = 0;
        fadeintime = 0;
        fadeouttime = 0;



        //Sets fadein targeted location
        TransformGetPosition(parentptr, out startplayerpos);

        //Sets scripts to disabled while recall is occurring.
        EntityComponentSetEnabled(parentptr, ComponentType.eScript, false);
        EntityComponentSetEnabled(parentptr, ComponentType.eCollider, false);
        EntityComponentSetEnabled(parentptr, ComponentType.ePhysics, false);


        //Sets old light variables, and new light variables. (Old light variables are stored in this script)
        LightSourceGetLightRadius(parentptr, out oldrad);
        LightSourceSetLightRadius(parentptr, ref newrad);
    }
    public override void Exit()
    {

    }

    public float MapNum(float value, float fromSource, float toSource, float fromTarget, float toTarget)
    {
        // Linear remap: with source 50–200 and target 5–1, value 200 maps to 1.
        return fromTarget + (value - fromSource) * (toTarget - fromTarget) / (toSource - fromSource);
    }
    /// <summary>
    /// Only x and y count; z is ignored.
    /// </summary>
    public float GetDistanceOfEntity(IntPtr entityA, IntPtr entityB)
    {
        Vec3 posA;
        Vec3 posB;
        TransformGetPosition(entityA, out posA);
        TransformGetPosition(entityB, out posB);

        //Distance between points
        float dx = posA.x - posB.x;
        float dy = posA.y - posB.y;

        return ((float)Math.Sqrt(dx * dx + dy * dy));
    }

    public float Clamp(float value, float min, float max)
    {
        // In-range values pass through; min is tested first, so if min is above max the result is
        // min.
        if (value < min)
        {
            value = min;
        }
        else if (value > max)
        {
            value = max;
        }
        return value;
    }

    public void OnImGuiRender()
    {
        EditorDragFloat("Fade out time: ", ref maxFadeOutTime);

        EditorDragFloat("Recall time: ", ref maxRecallTime);

        EditorDragFloat("Fade in time: ", ref maxFadeInTime);
    }

    public void Deserialize(IntPtr readFile)
    {
        // Missing keys keep the defaults 0.5, 0.75 and 0.2.
        if (DeserializeContains(readFile, "Fade out time"))
            maxFadeOutTime = DeserializeFloat(readFile, "Fade out time");
        if (DeserializeContains(readFile, "Recall time"))
            maxRecallTime = DeserializeFloat(readFile, "Recall time");
        if (DeserializeContains(readFile, "Fade in time"))
            maxFadeInTime = DeserializeFloat(readFile, "Fade in time");
        }
    public void Save(IntPtr writeFile)
        {

        // Writes the same three names Deserialize reads.
        SaveAddFloat(writeFile, "Fade out time", maxFadeOutTime);
        SaveAddFloat(writeFile, "Recall time", maxRecallTime);
        SaveAddFloat(writeFile, "Fade in time", maxFadeInTime);
        }
}
