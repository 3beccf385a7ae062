/*
 * Coordinates the two player bodies, the light and the knight armour, by switching which one is
 * active and carrying the camera, unlocks and respawn point between them. Startup looks up both
 * entities and registers the input callbacks. LateInit then fetches their movement scripts and the
 * light-source manager, and picks which body starts enabled from the scene name and the static
 * playerTransitionedFrom value. Each frame, Update runs the intro hover countdown, the knight
 * unlock on contact, the tooltip pause and, once launch is unlocked, the aiming and firing of the
 * light out of the armour. EnablePlayer and DisablePlayer do the swapping, and EnablePlayer alone
 * updates playerMode and currentPlayer.
 */
using System;
using System.Runtime.InteropServices;

public class PlayerManager : KL_Script
{
    public enum PlayerMode
    {
        Light,
        Knight
    }

    /// <summary>
    /// Static, so one value is shared by every instance and outlives this object. LateInit treats
    /// the empty string as a fresh start, "LightPlayer" as the light, and any other non-empty value
    /// as the knight.
    /// </summary>
    public static string playerTransitionedFrom = "";
    public string checkTag = "";
    public PlayerMode playerMode { get; private set; }
    /// <summary>
    /// Entity handles filled by Startup; the arrow handle is set only while a launch is being
    /// aimed.
    /// </summary>
    IntPtr lightPlayer, knightPlayer, lightThrowArrow = IntPtr.Zero;
    public IntPtr currentPlayer { get; private set; }
    PlayerMovement lightMovement, knightMovement;
    public Vec3 respawnPos { get; private set; }
    /// <summary>
    /// Position where LateInit places the LaunchUnlock entity in Level3.
    /// </summary>
    Vec3 launchUnlockPos = new Vec3(3197, 3136, 1);
    public bool knightUnlocked { get; private set; }
    public bool launchUnlocked { get; private set; }
    IntPtr WLaunchPrompt = IntPtr.Zero;
    public bool ArmorTooltipInstantiated;
    public bool firstRecall = false;
    IntPtr LaunchTooltip = IntPtr.Zero;
    
    /// <summary>
    /// Time scale saved before the armour tooltip freezes time at 0. It is restored when W
    /// dismisses the tooltip and again in Exit.
    /// </summary>
    float RecordedTimeScale;
    /// <summary>
    /// Speed of a launched light. The aim direction is normalized before it is multiplied by this
    /// value, so the mouse distance does not change the speed. It is edited in the inspector and
    /// kept by Save and Deserialize.
    /// </summary>
    float launchPower = 1500.0f;
    public PlayerLightSourceManager playerLightSourceManager = null;
    /// <summary>
    /// True from pressing the launch button until its release or a swap back to the light; while
    /// true, lightThrowArrow holds a live arrow entity.
    /// </summary>
    bool holdingLaunch = false;
    public bool swappingToLight { get; private set; } = false;

    //Mouse bindings
    public MouseButton flashbangButton;
    /// <summary>
    /// Recall and swap both default to the same button.
    /// </summary>
    public MouseButton recallButton = MouseButton.Button2;
    public MouseButton swapButton = MouseButton.Button2;
    public MouseButton launchButton;

    //---------------------
    //EVENT BINDINGS
    //---------------------

    //--- Key pressed ---
    EventListenerDelegate<KL_KeyPressedEvent> keyPressedEvent = null;

    //---Mouse Button Pressed ---
    EventListenerDelegate<KL_MouseButtonPressedEvent> mbPressedEvent = null;
    
    //---Mouse button releseased ---
    EventListenerDelegate<KL_MouseButtonReleasedEvent> mbReleasedEvent = null;

    public override void Startup(IntPtr parent)
    {
        // Captured before anything can change the scale, so Exit has a value to restore even if
        // the tooltip never appears.
        RecordedTimeScale = GetTimeScale();
        Parent = parent;

        lightPlayer = GetEntityByTag("LightPlayer");
        knightPlayer = GetEntityByTag("KnightPlayer");

        currentPlayer = lightPlayer;
        Vec3 beginPos;
        TransformGetPosition(lightPlayer, out beginPos);
        // Hover point for the intro: the light's start position raised by offsetPos (0,400,0), so
        // a start of (100,50,0) gives (100,450,0).
        introOffsetPos = beginPos + offsetPos;

        //Create the HUD
        CreateEntity("PlaytimeDisplay", "HUD");

        //KEY PRESSES
        keyPressedEvent = new EventListenerDelegate<KL_KeyPressedEvent>(KeyPressedEvent);
        // Each delegate is stored in a field so it stays reachable while native code holds the
        // pointer from GetFunctionPointerForDelegate; a collected delegate would leave that
        // pointer dangling.
        AddEventListener(Parent, Marshal.GetFunctionPointerForDelegate(keyPressedEvent), EventType.KeyPressed);

        //MOUSE BUTTON PRESSES
        mbPressedEvent = new EventListenerDelegate<KL_MouseButtonPressedEvent>(MouseButtonPressedEvent);
        AddEventListener(Parent, Marshal.GetFunctionPointerForDelegate(mbPressedEvent), EventType.MouseButtonPressed);
        
        //MOUSE RELEASES
        mbReleasedEvent = new EventListenerDelegate<KL_MouseButtonReleasedEvent>(MouseButtonReleasedEvent);
        AddEventListener(Parent, Marshal.GetFunctionPointerForDelegate(mbReleasedEvent), EventType.MouseButtonReleased);
    }
    public override void LateInit()
    {
        string currentScene = "";
        GetCurrentSceneName(out currentScene);
        if (currentScene == "Level3")
        {
            // The new entity's handle is positioned at once at launchUnlockPos.
            TransformSetPosition(CreateEntity("LaunchUnlock", "LaunchUnlockLayer"), ref launchUnlockPos);
        }
        string previousScene = GetPrevSceneName();
        // Entering Level1 makes the current position the respawn point, except when coming back
        // from Level2, which leaves respawnPos as it already is.
        if (currentScene == "Level1" && previousScene != "Level2") { Vec3 pos; TransformGetPosition(currentPlayer, out pos); respawnPos = pos; }
        // In the sandbox the respawn point is the current position, so RespawnPlayer here leaves
        // the player where it stands.
        if (currentScene == "SandboxScene") { Vec3 pos; TransformGetPosition(currentPlayer, out pos); respawnPos = pos; RespawnPlayer();  }

        IntPtr playerLightSourceManagerChild = GetChildEntityByTag(Parent, "PlayerLightSourceManager");

        // The casts throw InvalidCastException if an entity's script is not the expected type, so
        // both players must carry a PlayerMovement script and the child must carry a
        // PlayerLightSourceManager.
        EntityGetKLScript(lightPlayer, out KL_Script lightBase);
        lightMovement = (PlayerMovement)lightBase;
        EntityGetKLScript(knightPlayer, out KL_Script knightBase);
        knightMovement = (PlayerMovement)knightBase;
        EntityGetKLScript(playerLightSourceManagerChild, out KL_Script playerLightSourceManagerBase);
        playerLightSourceManager = (PlayerLightSourceManager)playerLightSourceManagerBase;

        // Fresh start, or knight still locked: the light is active, and the knight loses its
        // script, physics and collider but keeps its sprite, so it shows as empty armour.
        if (playerTransitionedFrom == "" || !knightUnlocked)
        {
            EnablePlayer(PlayerMode.Light, true, true, true, true);
            DisablePlayer(PlayerMode.Knight, true, true, true, false);
            
            string sceneName = "";
            GetCurrentSceneName(out sceneName);

            if (sceneName == "Level2")
            {
                // The armour's placement is nudged per level: up 16 in Level2, down 8 in Level3.
                Vec3 armorPlayerPos; TransformGetPosition(knightPlayer, out armorPlayerPos);
                armorPlayerPos.y = armorPlayerPos.y + 16;
                TransformSetPosition(knightPlayer, ref armorPlayerPos);
            }
            else if (sceneName == "Level3")
            {
                Vec3 armorPlayerPos; TransformGetPosition(knightPlayer, out armorPlayerPos);
                armorPlayerPos.y = armorPlayerPos.y - 8;
                TransformSetPosition(knightPlayer, ref armorPlayerPos);
            }

            // The armour is shown unlit: the NoLight animation plays, and its light stays on using
            // the manager's inactive values.
            AnimationPlaySequence(knightPlayer, "NoLight");
            LightSourceSetIsOn(knightPlayer, true);
            playerLightSourceManager.SetInactiveKnightLightValues(knightPlayer);

            LightSourceSetIsOn(lightPlayer, true);

            if (sceneName == "Level1")
            {
                string prevScene = GetPrevSceneName();
                if (prevScene == "Intro")
                {
                    // Same hover setup as in EnablePlayer. The camera is not targeted here;
                    // Intro() targets it once the light lands.
                    PhysicsDisableGravity(lightPlayer);
                    TransformSetPosition(lightPlayer, ref introOffsetPos);
                    countdown = stayinairplease;
                }
                else
                {
                    CameraSetTarget(currentPlayer);
                    CameraSetFollowMouse(true);
                }
            }
            else 
            { 
                CameraSetTarget(currentPlayer);
                CameraSetFollowMouse(true);
            }
            
        }
        else
        {
            // Example: "KnightPlayer" gives swapTo Knight and swapFrom Light. Any value except
            // "LightPlayer" resolves to the knight.
            PlayerMode swapTo = playerTransitionedFrom == "LightPlayer" ? PlayerMode.Light : PlayerMode.Knight;
            PlayerMode swapFrom = swapTo == PlayerMode.Knight ? PlayerMode.Light : PlayerMode.Knight;
            
            EnablePlayer(swapTo,    true, true, true, true); 
            // The last argument hides the light's sprite when the knight is active; when the light
            // is active, the knight's sprite stays visible.
            DisablePlayer(swapFrom, true, true, true, swapTo == PlayerMode.Knight);

            CameraSetTarget(GetPlayer(swapTo));
            CameraSetFollowMouse(true);

            Vec3 zeroVel = Vec3.Zero;
            // Clears any velocity the body had, so it does not drift on entering the scene.
            PhysicsSetVelocity(GetPlayer(swapTo), ref zeroVel);

            if (swapTo == PlayerMode.Light)
            {
                LightSourceSetIsOn(knightPlayer, true);
                LightSourceSetIsOn(lightPlayer, true);
                AnimationPlaySequence(knightPlayer, "NoLight");
                LightSourceSetIsOn(knightPlayer, true);
                playerLightSourceManager.SetInactiveKnightLightValues(knightPlayer);

                EntityComponentSetEnabled(lightPlayer, ComponentType.eParticleEmitter, true);
            }
            else
            {
                // The knight carries the light, so the armour gets the active light values and the
                // separate light body goes dark, with no particles.
                playerLightSourceManager.SetActiveKnightLightValues(knightPlayer);
                LightSourceSetIsOn(lightPlayer, false);
                EntityComponentSetEnabled(lightPlayer, ComponentType.eParticleEmitter, false);
                Vec3 pos; TransformGetPosition(knightPlayer, out pos);
                // The knight is lifted 30 units on entry.
                pos.y = pos.y + 30;
                TransformSetPosition(knightPlayer, ref pos);
            }
        }
    }
    public override void Update(float dt)
    {
        // Intro hover: the wisp hangs at introOffsetPos until the countdown runs out, then drops.
        // Its first landing calls Intro().
        if (countdown > 0)
        {
            // With stayinairplease = 1 and dt of about 0.016, the hover lasts roughly 63 frames.
            countdown -= dt;
            if (countdown <= 0)
            {
                PhysicsEnableGravity(lightPlayer);
                // Setting playedIntro stops EnablePlayer from restarting the hover on later swaps
                // in Level1.
                playedIntro = true;
            }
        }

        // The light reaching the empty armour unlocks the knight and shows the armour tooltip.
        if (!knightUnlocked && playerMode == PlayerMode.Light && IsTouching(lightPlayer, knightPlayer))
        {
            // Requires the light to be the active body; UnlockKnight sets knightUnlocked, so this
            // fires once.
            UnlockKnight();
            InstantiateArmorTooltip();
        }
        // W closes the armour tooltip; the first recall then pulls the light into the armour.
        if (ArmorTooltipInstantiated && InputGetKeyDown(Keys.W))
        {
            // LaunchTooltip holds the armour tooltip created by InstantiateArmorTooltip; deleting
            // it and restoring RecordedTimeScale ends the freeze.
            DeleteEntity(LaunchTooltip);
            LaunchTooltip = IntPtr.Zero;
            SetTimeScale(RecordedTimeScale);
            ArmorTooltipInstantiated = false;
            firstRecall = true;
        }

        if (playerMode == PlayerMode.Knight && launchUnlocked)
        {
            // Runs every frame while the knight is active, so aiming and releasing are polled here
            // rather than through the mouse events.
            LaunchLight();
        }
    }
    /// <summary>
    /// Axis-aligned box overlap from centre positions and collider sizes. Example: a at x=0 with
    /// width 20 and b at x=25 with width 40 give |0-25| = 25 &lt;= 30, so they overlap on x.
    /// Equality counts, so boxes whose edges just meet are touching.
    /// </summary>
    bool IsTouching(IntPtr a, IntPtr b)
    {
        Vec3 aPos, bPos;
        Vec2 aSize, bSize;
        TransformGetPosition(a, out aPos);
        TransformGetPosition(b, out bPos);
        ColliderGetDimensions(a, out aSize);
        ColliderGetDimensions(b, out bSize);
        return MathF.Abs(aPos.x - bPos.x) <= (aSize.x + bSize.x) / 2 && MathF.Abs(aPos.y - bPos.y) <= (aSize.y + bSize.y) / 2;
    }
    public void InstantiateArmorTooltip()
    {
        Vec3 knightPos;
        TransformGetPosition(knightPlayer, out knightPos);
        // The tooltip is placed 140 units above the armour at z 1, scaled 8 by 3, and put on layer
        // 101.
        LaunchTooltip = CreateEntity("TooltipBG", "TooltipMessage");
        SpriteSetTexture(LaunchTooltip, "UnlockedArmorTooltip");
        Vec3 OffSet = new Vec3(0.0f, 140.0f, 1.0f);
        OffSet = OffSet + knightPos;
        TransformSetPosition(LaunchTooltip, ref OffSet);
        Vec3 tooltipScale = new Vec3(8.0f, 3.0f, 1.0f);
        TransformSetScale(LaunchTooltip, ref tooltipScale);
        int tempLayer = 101;
        SpriteSetLayer(LaunchTooltip, ref tempLayer);
        // The current scale is saved first, so dismissing the tooltip returns to it rather than to
        // a fixed 1.
        RecordedTimeScale = GetTimeScale();
        // A time scale of 0 pauses scaled gameplay until Update sees W.
        SetTimeScale(0.0f);

        ArmorTooltipInstantiated = true;
    }
    public override void Exit()
    {
        // Undoes any tooltip freeze still in effect when the script exits, and releases the
        // camera.
        SetTimeScale(RecordedTimeScale);
        CameraUnTarget();
    }

    public void OnImGuiRender()
    {
        EditorMouseButtonCombo("Flashbang button:", ref flashbangButton);
        EditorMouseButtonCombo("Recall button:", ref recallButton);
        EditorMouseButtonCombo("Swap button:", ref swapButton);
        EditorMouseButtonCombo("Launch button:", ref launchButton);

        // Shows the mode, the current body's tag and the launch power for inspection.
        EditorText("Mode: ", playerMode.ToString());

        EntityGetTag(currentPlayer, out string tag);
        EditorText("Current player: ", tag);

        EditorDragFloat("Launch power: ", ref launchPower);

        // Unlock flags are copied into locals because the checkboxes need a ref and the properties
        // have private setters; the disabled block also makes them read-only.
        EditorBeginDisabled();
        //Unlocks
        bool knightUnlockState = knightUnlocked;
        EditorCheckbox("Knight unlocked: ", ref knightUnlockState);
        bool launchUnlockState = launchUnlocked;
        EditorCheckbox("Launch unlocked: ", ref launchUnlockState);

        EditorText("Transitioned from: ", playerTransitionedFrom);
        EditorEndDisabled();
    }

    /// <summary>
    /// Every key is optional; a missing key leaves the field's default or earlier value in place.
    /// </summary>
    public void Deserialize(IntPtr readFile)
    {
        if (DeserializeContains(readFile, "Launch Power"))
        {
            launchPower = DeserializeFloat(readFile, "Launch Power");
        }

        if (DeserializeContains(readFile, "Flashbang Button"))
        {
            flashbangButton = (MouseButton)DeserializeInt(readFile, "Flashbang Button");
        }
        if (DeserializeContains(readFile, "Recall Button"))
        {
            recallButton = (MouseButton)DeserializeInt(readFile, "Recall Button");
        }
        if (DeserializeContains(readFile, "Swap Button"))
        {
            swapButton = (MouseButton)DeserializeInt(readFile, "Swap Button");
        }
        if (DeserializeContains(readFile, "Launch Button"))
        {
            launchButton = (MouseButton)DeserializeInt(readFile, "Launch Button");
        }
    }

    /// <summary>
    /// The keys must match those in Deserialize exactly, or the values will not load back. Buttons
    /// are stored as their enum integer.
    /// </summary>
    public void Save(IntPtr writeFile)
    {
        SaveAddFloat(writeFile, "Launch Power", launchPower);
        SaveAddInt(writeFile, "Flashbang Button", (int)flashbangButton);
        SaveAddInt(writeFile, "Recall Button", (int)recallButton);
        SaveAddInt(writeFile, "Swap Button", (int)swapButton);
        SaveAddInt(writeFile, "Launch Button", (int)launchButton);
    }

    //Functions
    //============ EVENTS =============
    public void KeyPressedEvent(KL_KeyPressedEvent keyEvent)
    {
    }
    public void MouseButtonPressedEvent(KL_MouseButtonPressedEvent mouseEvent)
    {
        // Swapping is triggered only by the swap button while the knight is active.
        if (playerMode == PlayerMode.Knight && mouseEvent.MouseButton == swapButton)
        {
            // Set before SwapToLight and cleared by any mouse-button release.
            swappingToLight = true;
            SwapToLight();
        }
    }
    public void MouseButtonReleasedEvent(KL_MouseButtonReleasedEvent mouseEvent)
    {
        swappingToLight = false;
    }
    //============= PLAYER FUNCTIONS ===============
    public IntPtr GetPlayer(PlayerMode playerMode)
    {
        return (playerMode == PlayerMode.Light) ? lightPlayer : knightPlayer;
    }

    public PlayerMovement GetPlayerMovement(PlayerMode playerMode)
    {
        return (playerMode == PlayerMode.Light) ? lightMovement : knightMovement;
    }
    public void EnablePlayer(PlayerMode state, bool enableScript, bool enablePhysics, bool enableCollider, bool enableSprite)
    {
        // Sounds and the rebuild animation play only when the mode actually changes. playerMode
        // starts as Light, the first enum member, so enabling the knight at scene entry also plays
        // the rebuild sound.
        if (state == PlayerMode.Knight && playerMode == PlayerMode.Light)
        {
            SoundPlay("Impact-MetalImpactScrape-CU", "SFX", false, 0.7f);
            AnimationPlaySequence(knightPlayer, "Rebuild");
        }
        else if (state == PlayerMode.Light && playerMode == PlayerMode.Knight)
        {
            SoundPlay("Weapons, Armor, Movement, Digging Through Armor 05 SND56897 1", "SFX", false, 0.7f);
        }
        // Mode and current body are updated before the components, so later calls in this method
        // act on the new body.
        playerMode = state;
        IntPtr playerPtr = state == PlayerMode.Light ? lightPlayer : knightPlayer;
        currentPlayer = playerPtr;

        // Each flag enables one component; a false flag leaves that component's state unchanged.
        if (enableScript) { EntityComponentSetEnabled(playerPtr, ComponentType.eScript, true); }
        if (enablePhysics) { EntityComponentSetEnabled(playerPtr, ComponentType.ePhysics, true); }
        if (enableCollider) { EntityComponentSetEnabled(playerPtr, ComponentType.eCollider, true); }
        if (enableSprite) { EntityComponentSetEnabled(playerPtr, ComponentType.eSprite, true); }

        string sceneName = "";
        GetCurrentSceneName(out sceneName);
        if (sceneName == "Level1")
        {
            string prevScene = GetPrevSceneName();
            if (prevScene == "Intro" && !playedIntro)
            {
                // On the first entry to Level1 from Intro, the camera target is left unset here
                // until the hover is over. Intro() sets it later.
                PhysicsDisableGravity(lightPlayer);
                TransformSetPosition(lightPlayer, ref introOffsetPos);
                countdown = stayinairplease;
            }
            else
            {
                CameraSetTarget(playerPtr);
            }
        }
        else
        {
            CameraSetTarget(playerPtr);
        }
    }
    public void DisablePlayer(PlayerMode state, bool disableScript, bool disablePhysics, bool disableCollider, bool disableSprite)
    {
        // Toggles components only; playerMode and currentPlayer are left alone, so disabling the
        // active body does not change which body is current.
        IntPtr playerPtr = state == PlayerMode.Light ? lightPlayer : knightPlayer;
        if (disableScript) { EntityComponentSetEnabled(playerPtr, ComponentType.eScript, false); }
        if (disablePhysics) { EntityComponentSetEnabled(playerPtr, ComponentType.ePhysics, false); }
        if (disableCollider) { EntityComponentSetEnabled(playerPtr, ComponentType.eCollider, false); }
        if (disableSprite) { EntityComponentSetEnabled(playerPtr, ComponentType.eSprite, false); }
    }
    /// <summary>
    /// The tag is stored alongside the position so GameDumpSave can write both.
    /// </summary>
    public void UpdateCheckpoint(Vec3 pos, string tag)
    {
        respawnPos = pos;
        checkTag = tag;
    }
    public void SetPlayerLightSource(PlayerMode state, bool enable)
    {
        IntPtr playerPtr = state == PlayerMode.Light ? lightPlayer : knightPlayer;
        LightSourceSetIsOn(playerPtr, enable);
    }
    public void FreezePlayerStateUpdates(PlayerMode state)
    {
        // Works through the movement script's canMove flag; the knight's entity stays enabled.
        if (state == PlayerMode.Light)
        {
            lightMovement.canMove = false;
        }
        else
        {
            knightMovement.canMove = false;
        }
    }
    public void ResumePlayerStateUpdates(PlayerMode state)
    {
        if (state == PlayerMode.Light)
        {
            lightMovement.canMove = true;
        }
        else
        {
            knightMovement.canMove = true;
        }
    }
    public void SetPlayerPosition(PlayerMode state, Vec3 pos)
    {
        IntPtr playerPtr = state == PlayerMode.Light ? lightPlayer : knightPlayer;
        TransformSetPosition(playerPtr, ref pos);
    }
    /// <summary>
    /// Moves whichever body is current to the saved checkpoint.
    /// </summary>
    public void RespawnPlayer()
    {
        Vec3 pos = respawnPos;
        TransformSetPosition(currentPlayer, ref pos);
    }
    public void SwapToLight()
    {
        // Cancels an aim in progress: deletes the arrow and sets time back to normal speed.
        if (holdingLaunch)
        {
            DeleteEntity(lightThrowArrow);
            SetTimeScale(1.0f);
            holdingLaunch = false;
        }
        Vec3 playerPos;
        // The position is read before EnablePlayer switches currentPlayer to the light, so the
        // light appears where the knight stands.
        TransformGetPosition(currentPlayer, out playerPos);

        EnablePlayer(PlayerMode.Light, true, true, true, true);
        EntityComponentSetEnabled(lightPlayer, ComponentType.eParticleEmitter, true);
        TransformSetPosition(lightPlayer, ref playerPos);

        LightSourceSetIsOn(lightPlayer, true);
        PhysicsEnableGravity(lightPlayer);
        // The knight is not disabled; it stays in place as unlit armour, frozen by canMove.
        AnimationPlaySequence(knightPlayer, "NoLight");
        FreezePlayerStateUpdates(PlayerMode.Knight);
        playerLightSourceManager.SetInactiveKnightLightValues(knightPlayer);
    }
    void LaunchLight()
    {
        Vec3 playerPos;
        TransformGetPosition(currentPlayer, out playerPos);

        // The whole aim and release sequence is skipped while the game is paused.
        if (!PauseManager.paused)
        {
            // An aim whose release was missed while paused carries on with its arrow.
            if (InputGetMouseButtonDown(launchButton) && !holdingLaunch)
            {
                SoundPlay("(LaunchReady)Weapons, Armor, Chain, Soldier, Movement, Metal, Pitched Down 02 SND69108", "SFX", false, 1);
                lightThrowArrow = CreateEntity("LightThrowArrow", "csharpobjects");
                TransformSetPosition(lightThrowArrow, ref playerPos);
                Vec3 scale = new Vec3(1.5f, 1.5f, 1.0f);
                TransformSetScale(lightThrowArrow, ref scale);
                holdingLaunch = true;
            }
            if (holdingLaunch)
            {
                // Slow motion depends on the knight's state: falling or jumping runs at 0.2, idle
                // or moving at 1, and any other state leaves the scale as it is.
                string stateName = knightMovement.stateMachine.GetCurrentStateName();
                if (!PauseManager.paused)
                {
                    switch (stateName)
                    {
                        default:
                            break;
                        case "FallState":
                            SetTimeScale(0.2f);
                            break;
                        case "JumpState":
                            SetTimeScale(0.2f);
                            break;
                        case "IdleState":
                            SetTimeScale(1.0f);
                            break;
                        case "MoveState":
                            SetTimeScale(1.0f);
                            break;
                    }

                }
                // The arrow follows the knight every frame while held.
                TransformSetPosition(lightThrowArrow, ref playerPos);
                Vec3 mousePos;
                InputGetMouseCoords(out mousePos);
                Vec3 directionFacing = new Vec3(0, 0, 0);
                directionFacing = mousePos - playerPos;
                // Example: the mouse straight above the player gives a direction of (0,100); atan2
                // returns π/2, which converts to 90°, and subtracting 90 gives a rotation of 0.
                float angle = MathF.Atan2(directionFacing.y, directionFacing.x);
                angle *= 57.295776f; //Rad to deg
                angle -= 90.0f; //Correcting to my art
                TransformSetRotation(lightThrowArrow, angle);
            }
            if (InputGetMouseButtonUp(launchButton) && holdingLaunch)
            {
                // A scale strictly between 0 and 1 means the release came during the airborne slow
                // motion, which earns the achievement.
                if (GetTimeScale() > 0.0f && GetTimeScale() < 1.0f)
                {
                    AchievmentSet("Now_hit_a_360");
                }
                // Normal speed returns before the light is fired.
                SetTimeScale(1.0f);
                SoundPlay("(LaunchRelease)Designed, Synthetic, Bubble Effect 02 SND5642", "SFX", false, 1);
                holdingLaunch = false;
                DeleteEntity(lightThrowArrow);
                TransformSetPosition(lightPlayer, ref playerPos);
                AnimationPlaySequence(knightPlayer, "NoLight");
                KL_Info("NoLight");
                EntityComponentSetEnabled(lightPlayer, ComponentType.eSprite, true);
                Vec3 mousePos;
                InputGetMouseCoords(out mousePos);
                Vec3 launchDirection = mousePos - playerPos;
                launchDirection.normalize();
                // Example: a direction of (3,4) normalizes to (0.6,0.8) and, at a power of 1500,
                // gives a velocity of (900,1200).
                Vec3 launchVelocity = launchDirection * launchPower;

                EnablePlayer(PlayerMode.Light, true, true, true, true);
                EntityComponentSetEnabled(lightPlayer, ComponentType.eParticleEmitter, true);
                TransformSetPosition(lightPlayer, ref playerPos);
                LightSourceSetIsOn(lightPlayer, true);
                // inLaunch is set on the light's movement script before the velocity is applied.
                lightMovement.inLaunch = true;
                PhysicsSetVelocity(lightPlayer, ref launchVelocity);
                PhysicsEnableGravity(lightPlayer);
                // As in SwapToLight, the armour stays behind frozen and unlit while control passes
                // to the light.
                FreezePlayerStateUpdates(PlayerMode.Knight);
                playerLightSourceManager.SetInactiveKnightLightValues(knightPlayer);
            }
        }
    }


    /// <summary>
    /// Unlocks only switch on here; GameDumpReadGlobal is the other place that can set them.
    /// </summary>
    public void UnlockKnight() { SoundPlay("(LaunchGet)Firefly by SAMPLEUSER Id-623593", "SFX", false, 1.5f); knightUnlocked = true; AchievmentSet("Man"); }
    public void UnlockLaunch() { SoundPlay("(LaunchGet)Firefly by SAMPLEUSER Id-623593", "SFX", false, 1.5f); launchUnlocked = true; AchievmentSet("Have_fun"); }

    public bool playedIntro = false;
    Vec3 introOffsetPos;
    /// <summary>
    /// Height added to the start position for the intro hover.
    /// </summary>
    Vec3 offsetPos = new Vec3(0, 400, 0);
    float countdown;
    /// <summary>
    /// Hover length in the same units as dt.
    /// </summary>
    float stayinairplease = 1;
    public void Intro()
    {
        KL_Info("SET LIGHT");
        // Each body's first landing calls this, so the camera goes to the body in control.
        CameraSetTarget(currentPlayer);
        CameraSetFollowMouse(true);
    }

    //-----------
    //SAVE AND READ
    public void GameDumpSave(IntPtr writeFile)
    {
        // Per-level progress: the respawn point and checkpoint tag, read back by GameDumpRead
        // under the same keys.
        SaveAddVec3(writeFile, "currentSpawnPoint", respawnPos);
        SaveAddString(writeFile, "CurrentCheckPoint", checkTag);
    }
    public void GameDumpRead(IntPtr readFile)
    {
        if (DeserializeContains(readFile, "currentSpawnPoint"))
        {
            respawnPos = DeserializeVec3(readFile, "currentSpawnPoint");
        }
        if (DeserializeContains(readFile, "CurrentCheckPoint"))
        {
            checkTag = DeserializeString(readFile, "CurrentCheckPoint");
        }
    }
    public void GameDumpSaveGlobal(IntPtr writeFile)
    {
        // Unlocks are written as 1 or 0; the death counter is the static one shared through
        // PlayerMovement.
        SaveAddInt(writeFile, "KnightUnlocked", knightUnlocked ? 1 : 0);
        SaveAddInt(writeFile, "LaunchUnlocked", launchUnlocked ? 1 : 0);
        SaveAddInt(writeFile, "Deaths", PlayerMovement.deathCounter);
    }
    public void GameDumpReadGlobal(IntPtr readFile)
    {
        if (DeserializeContains(readFile, "KnightUnlocked"))
        {
            KL_Error("Knight unlocked: " + knightUnlocked.ToString());
            // Any stored value other than 1 reads as locked.
            knightUnlocked = DeserializeInt(readFile, "KnightUnlocked") == 1;
            KL_Error("Knight unlocked: " + knightUnlocked.ToString());
        }

        if (DeserializeContains(readFile, "LaunchUnlocked"))
        {
            launchUnlocked = DeserializeInt(readFile, "LaunchUnlocked") == 1;
        }

        if (DeserializeContains(readFile, "Deaths"))
        {
            PlayerMovement.deathCounter = DeserializeInt(readFile, "Deaths");
        }
        else
        {
            // A save with no Deaths key resets the shared counter to zero instead of keeping the
            // current count.
            PlayerMovement.deathCounter = 0;
        }
        KL_Info("Deaths is " + PlayerMovement.deathCounter.ToString());
    }
}
