using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using KL_Scripts;
using static KL_Script;

partial class OutroCutscene : KL_Script
{
    private float waitToMove = 3;
    private Vec3 startingPos = new Vec3(-1300, -200, 0);
    private float playerEndPointX = 650;
    private float moveToEndSpeed = 2;
    nint fakePlayer;
    private bool startFade = true;
    private float fadeMult = 3;
    nint camFollowTarget;
    private float waitToCam = 5;
    private float camMoveSpeed = 0.2f;
    private float endColSpeed = 0.2f;
    float waitTimer;
    private bool move = false;
    private Vec3 endingPos;
    private float camTimer;
    private bool moveCam = false;
    /// <summary>
    /// Grows by dt every frame once the camera moves, so the camera's approach speeds up over time.
    /// </summary>
    private float dtMult = 1;
    /// <summary>
    /// Seconds since the first Update. The four *Time fields below are thresholds on this timer,
    /// not on the cutscene phases, so at 14.5 s, 16 s, 18 s and 19 s the results appear however far
    /// the walk and camera have got.
    /// </summary>
    private float ResultsTimer = 0;
    private nint Thanks = IntPtr.Zero;
    private float ThanksTime = 14.5f;
    private nint KnightLight = IntPtr.Zero;
    private float KnightLightTime = 16;
    private nint Speedrun = IntPtr.Zero;
    private nint Collectibles = IntPtr.Zero;
    private float SRCTime = 18;
    private nint SigniflyerIcon = IntPtr.Zero;
    private nint MainMenuButton = IntPtr.Zero;
    private nint QuitButton = IntPtr.Zero;
    private float ButtonsTime = 19;
    private float ThanksAlpha = 0;
    private float KnightLightAlpha = 0;
    private ulong playtime;
    private float SRCAlpha = 0;
    private float ButtonsAlpha = 0;

    /// <summary>
    /// The delegates are kept in fields because only their function pointers are passed to the
    /// engine, and a delegate must stay reachable for its pointer from
    /// Marshal.GetFunctionPointerForDelegate to remain valid.
    /// </summary>
    private KL_Script.ButtonListenerDelegate MainMenuFunc;
    private KL_Script.ButtonListenerDelegate MainMenuConfFunc;
    private KL_Script.ButtonListenerDelegate QuitFunc;
    private KL_Script.ButtonListenerDelegate QuitConfFunc;
    private KL_Script.ButtonListenerDelegate DestroyQuitConfFunc;
    private KL_Script.ButtonListenerDelegate DestroyMainMenuConfFunc;

    /// <summary>
    /// Handles for the "return to menu" confirmation panel by index: 0 background, 1 foreground, 2
    /// and 3 labels, 4 YES, 5 NO. QuitConf uses the same layout.
    /// </summary>
    public List<nint> MainMenuConf = new List<nint>();
    public nint MainMenuConfBG = IntPtr.Zero;
    public nint MainMenuConfFG = IntPtr.Zero;
    public nint MainMenuLabelA = IntPtr.Zero;
    public nint MainMenuLabelB = IntPtr.Zero;
    public nint MainMenuYesButton = IntPtr.Zero;
    public nint MainMenuNoButton = IntPtr.Zero;

    public List<nint> QuitConf = new List<nint>();
    public nint QuitConfBG = IntPtr.Zero;
    public nint QuitConfFG = IntPtr.Zero;
    public nint QuitLabelA = IntPtr.Zero;
    public nint QuitLabelB = IntPtr.Zero;
    public nint QuitYesButton = IntPtr.Zero;
    public nint QuitNoButton = IntPtr.Zero;

    public int RenderLayer = 100;


    public int SubtitleFontSize = 40;
    /// <summary>
    /// Centre of the confirmation panels. Its y of 1200 is also where Update drives the camera
    /// target.
    /// </summary>
    private Vec3 InstPos = new Vec3(0, 1200, 0);
    public int SubSubtitleFontSize = 20;
    private nint scenery = IntPtr.Zero;



    public override void Startup(nint parent)
    {
        Parent = parent;

        LightSetGlobalPowerPrecent(1);

        fakePlayer = GetEntityByTag("outroPlayer");

        Thanks = CreateEntity("ThanksText", "Results");
        Vec3 pos4 = new Vec3(0, 1550, 0);
        TransformSetPosition(Thanks, ref pos4);
        AchievmentSet("Thanks_for_playing");
        KL_Info("Deaths: " + PlayerMovement.deathCounter.ToString());
        if (PlayerMovement.deathCounter == 0)
        {
            AchievmentSet("Deathless");
        }

        KnightLight = CreateEntity("KnightLightText", "Results");
        Vec3 pos3 = new Vec3(0, 1425, 0);
        TransformSetPosition(KnightLight, ref pos3);

        Speedrun = CreateEntity("KnightLightText", "Results");
        Vec3 pos = new Vec3(0, 1175, 0);
        TransformSetPosition(Speedrun, ref pos);
        playtime = SaveGetPlayTime();
        // Playtime is in milliseconds. Example: 3723045 ms gives hours 3723045 / 3600000 = 1,
        // minutes (3723045 / 60000) % 60 = 2, seconds (3723045 / 1000) % 60 = 3 and millis 45,
        // printed as "01:02:03.045". Hours are not wrapped, so 100 hours or more prints three
        // digits.
        String tHour = (playtime / (60 * 60 * 1000) < 10 ? "0" : "") + (playtime / (60 * 60 * 1000));
        String tMinute = (playtime / (60 * 1000) % 60 < 10 ? "0" : "") + (playtime / (60 * 1000) % 60);
        String tSecond = (playtime / (1000) % 60 < 10 ? "0" : "") + (playtime / (1000) % 60);
        // Two conditional zeros pad the milliseconds to three digits: 5 becomes "005", 45 becomes
        // "045", and 450 stays as it is.
        String tMillisecond = ((playtime % 1000) < 100 ? "0" : "") + ((playtime % 1000) < 10 ? "0" : "") + (playtime % 1000);
        String tFormatted = tHour + ":" + tMinute + ":" + tSecond + "." + tMillisecond;
        TextSetText(Speedrun, "Playtime: " + tFormatted, 40);

        // 300000 ms is five minutes and 900000 ms is fifteen, so a run of five minutes or less
        // earns both achievements.
        if (playtime <= 300000)
        {
            AchievmentSet("Thanks_for_staying");
        }
        if (playtime <= 900000)
        {
            AchievmentSet("Faster_than_most");
        }

        Collectibles = CreateEntity("KnightLightText", "Results");
        Vec3 pos2 = new Vec3(27.5f, 1050, 0);
        TransformSetPosition(Collectibles, ref pos2);

        MonoSaveInfo info;
        info = GetSaveInfo(GetCurrentSave());
        const int MAX_SCORE = 50;
        // The score is cast to int both for display and for the zero check below.
        TextSetText(Collectibles, ((int)info.mScore).ToString() + "/" + MAX_SCORE, 40);
        if ((int)info.mScore == 0)
        {
            AchievmentSet("Signiflyerless");
        }

        SigniflyerIcon = CreateEntity("SigniflyerIcon", "Results");
        Vec3 pos6 = new Vec3(-117.5f, 1050, 0);
        TransformSetPosition(SigniflyerIcon, ref pos6);

        // The icon starts fully transparent; SpriteFadeIn later raises only its alpha and keeps
        // this cyan tint.
        Vec4 sColor = new Vec4(0, 1, 1, 0);
        SpriteSetColor(SigniflyerIcon, ref sColor);


        // Six zero placeholders per list, so the confirmation builders can assign slots by index
        // and use slot 0 being zero to decide whether to build.
        MainMenuConf.Add(MainMenuConfBG);
        MainMenuConf.Add(MainMenuConfFG);
        MainMenuConf.Add(MainMenuLabelA);
        MainMenuConf.Add(MainMenuLabelB);
        MainMenuConf.Add(MainMenuYesButton);
        MainMenuConf.Add(MainMenuNoButton);

        QuitConf.Add(QuitConfBG);
        QuitConf.Add(QuitConfFG);
        QuitConf.Add(QuitLabelA);
        QuitConf.Add(QuitLabelB);
        QuitConf.Add(QuitYesButton);
        QuitConf.Add(QuitNoButton);

        QuitButton = CreateEntity("WinScreenButton", "Buttons");
        SpriteSetIsLit(QuitButton, false);
        // The buttons start inactive and far off screen at x = ±4000. Update moves them to x =
        // ±400 and activates them at ButtonsTime.
        Vec3 qButtonPos = new Vec3(4000, 850, 0);
        TransformSetPosition(QuitButton, ref qButtonPos);
        ButtonSetActive(QuitButton, false);
        TextSetText(QuitButton, "Quit", 40);
        QuitFunc = new ButtonListenerDelegate(Quit);

        MainMenuButton = CreateEntity("WinScreenButton", "Buttons");
        SpriteSetIsLit(MainMenuButton, false);
        Vec3 mButtonPos = new Vec3(-4000, 850, 0);
        TransformSetPosition(MainMenuButton, ref mButtonPos);
        ButtonSetActive(MainMenuButton, false);
        TextSetText(MainMenuButton, "Return", 40);
        MainMenuConfFunc = new ButtonListenerDelegate(InstantiateMainMenuConfirmation);
        // The Return and Quit buttons do not act directly; each opens its confirmation panel.
        ButtonAddListener(MainMenuButton, Marshal.GetFunctionPointerForDelegate(MainMenuConfFunc));

        QuitConfFunc = new ButtonListenerDelegate(InstantiateQuitConfirmation);
        ButtonAddListener(QuitButton, Marshal.GetFunctionPointerForDelegate(QuitConfFunc));

        TransformSetPosition(fakePlayer, ref startingPos);
        // Only x differs between start and end, so the walk is purely horizontal.
        endingPos = new Vec3((startingPos.x + playerEndPointX), startingPos.y, startingPos.z);
        waitTimer = waitToMove;

        CameraSetFollowMouse(false);
    }
    public override void Update(float dt)
    {

        // Looked up on the first Update rather than in Startup, and only while no handle is
        // stored.
        if (scenery == IntPtr.Zero)
        {
            scenery = GetEntityByTag("scenery");
            SpriteSetIsLit(scenery, true);
        }

        // The light is looked up by name and its radius and power are set again on every frame.
        nint bigLight = GetEntityByName("biglight");
        float newLightRadius = 3000;
        LightSourceSetLightRadius(bigLight, ref newLightRadius);
        float newLightPower = 0.5f;
        LightSourceSetLightPower(bigLight, ref newLightPower);


        if (camFollowTarget == IntPtr.Zero)
        {
            camFollowTarget = GetEntityByTag("camtarget");
            CameraSetTarget(camFollowTarget);
        }

        if (startFade)
        {
            // fade out
            SpriteGetColor(Parent, out Vec4 fadeColor);
            // Each frame removes a dt * 3 fraction of the remaining alpha. At dt = 0.016 that is
            // 4.8 %, so alpha goes 1 → 0.952 → 0.906 and so on, never reaching exactly 0.
            fadeColor.w = Lerp(fadeColor.w, 0, dt * fadeMult);
            SpriteSetColor(Parent, ref fadeColor);

            // Because the lerp only approaches 0, this 0.01 cut-off snaps the sprite to fully
            // transparent and ends the fade. A frame with dt * 3 above 1 overshoots below 0, which
            // this check also catches.
            if (fadeColor.w <= 0.01f)
            {
                Vec4 transparent = new Vec4(0, 0, 0, 0);
                SpriteSetColor(Parent, ref transparent);
                startFade = false;
            }
        }

        if (waitTimer > 0)
        {
            waitTimer -= dt;
            if (waitTimer <= 0)
            {
                move = true;
            }
        }

        if (move)
        {
            TransformGetPosition(fakePlayer, out Vec3 playerPos);
            // Same ease-out as the fade: each frame covers a dt * 2 fraction of the remaining
            // distance to endingPos.x.
            playerPos.x = Lerp(playerPos.x, endingPos.x, dt * moveToEndSpeed);
            TransformSetPosition(fakePlayer, ref playerPos);
            // The walk stops within 5 units of the target, since the lerp never quite reaches it.
            // This also starts the five-second wait before the camera moves.
            if (playerPos.x > endingPos.x - 5)
            {
                camTimer = waitToCam;
                move = false;
            }

        }

        if (camTimer > 0)
        {
            camTimer -= dt;
            if (camTimer <= 0)
            {
                moveCam = true;
            }
        }

        if (moveCam)
        {
            // moveCam is never cleared, so the camera target keeps easing toward y = 1200 for the
            // rest of the scene, with the rate camMoveSpeed * dtMult rising by 0.2 per second.
            dtMult += dt;
            TransformGetPosition(camFollowTarget, out Vec3 camPos);
            camPos.y = Lerp(camPos.y, 1200, dt * (camMoveSpeed * dtMult));
            TransformSetPosition(camFollowTarget, ref camPos);
        }


        ResultsTimer += dt;
        if (ResultsTimer >= ThanksTime)
        {
            SpriteFadeIn(Thanks, ref ThanksAlpha, 0.3f, dt);
        }
        if (ResultsTimer >= KnightLightTime)
        {
            SpriteFadeIn(KnightLight, ref KnightLightAlpha, 0.35f, dt);
        }
        if (ResultsTimer >= SRCTime)
        {
            // The three calls share SRCAlpha by ref, so it advances three times per frame and each
            // sprite gets the value after its own step. The three alphas differ slightly within a
            // frame but all reach full.
            SpriteFadeIn(Speedrun, ref SRCAlpha, 0.2f, dt);
            SpriteFadeIn(Collectibles, ref SRCAlpha, 0.2f, dt);
            SpriteFadeIn(SigniflyerIcon, ref SRCAlpha, 0.2f, dt);
        }
        if (ResultsTimer >= ButtonsTime)
        {
            // From this point the buttons are reactivated and snapped to their on-screen spots
            // every frame; both fades share ButtonsAlpha the same way as above.
            ButtonSetActive(MainMenuButton, true);
            ButtonSetActive(QuitButton, true);
            ButtonFadeIn(MainMenuButton, ref ButtonsAlpha, 0.35f, dt);
            ButtonFadeIn(QuitButton, ref ButtonsAlpha, 0.35f, dt);
            Vec3 targetLocationMain = new Vec3(-400, 850, 0);
            TransformSetPosition(MainMenuButton, ref targetLocationMain);
            Vec3 targetLocationQuit = new Vec3(400, 850, 0);
            TransformSetPosition(QuitButton, ref targetLocationQuit);
        }
    }



    public override void Exit()
    {
    }

    /// <summary>
    /// Not clamped: a t above 1 goes past b, which is why callers cap their rate or use a
    /// tolerance.
    /// </summary>
    public float Lerp(float a, float b, float t)
    {
        return a + (b - a) * t;
    }

    public void SpriteFadeIn(nint Sprite, ref float StoredAlpha, float FadeDuration, float dt)
    {
        SpriteGetColor(Sprite, out var currentColor);

        // The rate is the fraction of the remaining gap closed this frame, capped at 1 so a long
        // frame jumps straight to full instead of overshooting. Example: dt 0.016 and FadeDuration
        // 0.3 give 0.0533, so alpha goes 0 → 13.6, written as 13.6 / 255 ≈ 0.053.
        float lerpSpeed = Math.Min(1f, dt / FadeDuration);
        // StoredAlpha is kept on a 0 to 255 scale and divided by 255 for the sprite. It approaches
        // 255 but never passes it, so the sprite's alpha never exceeds 1.
        float newAlpha = Lerp(StoredAlpha, 255f, lerpSpeed);
        StoredAlpha = newAlpha;

        Vec4 newColor = new Vec4(
            currentColor.x,
            currentColor.y,
            currentColor.z,
            StoredAlpha / 255
        );

        SpriteSetColor(Sprite, ref newColor);
    }

    public void ButtonFadeIn(nint Button, ref float StoredAlpha, float fadeDuration, float dt)
    {
        // The true/false flag selects the text colour or the background colour. Both layers get
        // the same alpha but keep their own RGB.
        ButtonGetColor(Button, true, out var textColor);  // Get text color
        ButtonGetColor(Button, false, out var bgColor);  // Get background color

        float lerpSpeed = Math.Min(1f, dt / fadeDuration);
        float newAlpha = Lerp(StoredAlpha, 255f, lerpSpeed);
        StoredAlpha = newAlpha;

        Vec4 newTextColor = new Vec4(
            textColor.x,
            textColor.y,
            textColor.z,
            StoredAlpha / 255
        );

        Vec4 newBgColor = new Vec4(
            bgColor.x,
            bgColor.y,
            bgColor.z,
            StoredAlpha / 255
        );

        ButtonSetColor(Button, true, newTextColor);    // Update text color
        ButtonSetColor(Button, false, newBgColor);     // Update background color
    }

    public void MainMenu()
    {
        SetSceneByName("MainMenu");
    }
    public void Quit()
    {
        WindowForceClose();
    }
    /// <summary>
    /// Unlike the quit panel, the jingle here plays before the guard, so it sounds even when no
    /// panel is built.
    /// </summary>
    public void InstantiateMainMenuConfirmation()
    {
        SoundPlay("jingles_NES06", "UISFX", false, 0.25f);
        DestroyConfirmations();
        // The panel is built only when slot 0 holds no handle, so a panel that is still recorded
        // is not built a second time.
        if (MainMenuConf[0] == IntPtr.Zero)
        {
            // Layers go background +4, foreground +5, then labels and buttons +6, drawing the
            // panel above the results at RenderLayer. All positions are offsets from InstPos.
            MainMenuConf[0] = CreateEntity("PauseMenuBG", "Pause Menu");
            Vec3 IconPos = new Vec3(0, 0, 0);
            IconPos = AddVecThrees(IconPos, InstPos);
            TransformSetPosition(MainMenuConf[0], ref IconPos);
            Vec3 IconScale = new Vec3(9, 4, 1);
            TransformSetScale(MainMenuConf[0], ref IconScale);
            int layer = RenderLayer + 4;
            SpriteSetLayer(MainMenuConf[0], ref layer);

            MainMenuConf[1] = CreateEntity("PauseMenuFG", "Pause Menu");
            Vec3 IsoPos = new Vec3(0, 0, 0);
            IsoPos = AddVecThrees(IsoPos, InstPos);
            TransformSetPosition(MainMenuConf[1], ref IsoPos);
            Vec3 IsoScale = new Vec3(8.5f, 3.5f, 1);
            TransformSetScale(MainMenuConf[1], ref IsoScale);
            int layer2 = RenderLayer + 5;
            SpriteSetLayer(MainMenuConf[1], ref layer2);

            MainMenuConf[2] = CreateEntity("SubtitleText", "Pause Menu");
            Vec3 IconTextAPos = new Vec3(0, 60, 1);
            IconTextAPos = AddVecThrees(IconTextAPos, InstPos);
            TransformSetPosition(MainMenuConf[2], ref IconTextAPos);
            Vec3 IconTextAScale = new Vec3(1.5f, 1.5f, 1);
            TransformSetScale(MainMenuConf[2], ref IconTextAScale);
            float IconTextARot = 0;
            TransformSetRotation(MainMenuConf[2], IconTextARot);
            int layer3 = RenderLayer + 6;
            SpriteSetLayer(MainMenuConf[2], ref layer3);
            TextSetText(MainMenuConf[2], "Are you sure you", SubSubtitleFontSize);

            MainMenuConf[3] = CreateEntity("SubtitleText", "Pause Menu");
            Vec3 IconTextBPos = new Vec3(0, 10, 1);
            IconTextBPos = AddVecThrees(IconTextBPos, InstPos);
            TransformSetPosition(MainMenuConf[3], ref IconTextBPos);
            Vec3 IconTextBScale = new Vec3(1.5f, 1.5f, 1);
            TransformSetScale(MainMenuConf[3], ref IconTextBScale);
            float IconTextBRot = 0;
            TransformSetRotation(MainMenuConf[3], IconTextBRot);
            int layer4 = RenderLayer + 6;
            SpriteSetLayer(MainMenuConf[3], ref layer4);
            TextSetText(MainMenuConf[3], "want to go back?", SubSubtitleFontSize);

            MainMenuConf[4] = CreateEntity("Button", "Pause Menu"); // YesButton
            Vec3 YesButtonPos = new Vec3(-100, -60, 1);
            YesButtonPos = AddVecThrees(YesButtonPos, InstPos);
            TransformSetPosition(MainMenuConf[4], ref YesButtonPos);
            Vec3 YesButtonScale = new Vec3(1, 1, 1f);
            TransformSetScale(MainMenuConf[4], ref YesButtonScale);
            int layer5 = RenderLayer + 6;
            SpriteSetLayer(MainMenuConf[4], ref layer5);
            TextSetText(MainMenuConf[4], "YES", SubtitleFontSize);
            // A new delegate is made each time the panel is built; the field keeps the latest one
            // reachable for the YES button's pointer.
            MainMenuFunc = new ButtonListenerDelegate(MainMenu);
            ButtonAddListener(MainMenuConf[4], Marshal.GetFunctionPointerForDelegate(MainMenuFunc));

            MainMenuConf[5] = CreateEntity("Button", "Pause Menu"); // NoButton
            Vec3 NoButtonPos = new Vec3(100, -60, 1);
            NoButtonPos = AddVecThrees(NoButtonPos, InstPos);
            TransformSetPosition(MainMenuConf[5], ref NoButtonPos);
            Vec3 NoButtonScale = new Vec3(1, 1, 1f);
            TransformSetScale(MainMenuConf[5], ref NoButtonScale);
            int layer6 = RenderLayer + 6;
            SpriteSetLayer(MainMenuConf[5], ref layer6);
            TextSetText(MainMenuConf[5], "NO", SubtitleFontSize);
            // NO is wired to DestroyConfirmations, the same call this method makes before
            // building.
            DestroyMainMenuConfFunc = new ButtonListenerDelegate(DestroyConfirmations);
            ButtonAddListener(MainMenuConf[5], Marshal.GetFunctionPointerForDelegate(DestroyMainMenuConfFunc));

        }
    }


    public void InstantiateQuitConfirmation()
    {
        DestroyConfirmations();
        if (QuitConf[0] == IntPtr.Zero)
        {
            // The jingle plays only when the panel is actually built, at volume 0.4.
            SoundPlay("jingles_NES06", "UISFX", false, 0.4f);

            QuitConf[0] = CreateEntity("PauseMenuBG", "Pause Menu");
            Vec3 IconPos = new Vec3(0, 0, 0);
            IconPos = AddVecThrees(IconPos, InstPos);
            TransformSetPosition(QuitConf[0], ref IconPos);
            Vec3 IconScale = new Vec3(9, 4, 1);
            TransformSetScale(QuitConf[0], ref IconScale);
            int layer = RenderLayer + 4;
            SpriteSetLayer(QuitConf[0], ref layer);

            QuitConf[1] = CreateEntity("PauseMenuFG", "Pause Menu");
            Vec3 IsoPos = new Vec3(0, 0, 0);
            IsoPos = AddVecThrees(IsoPos, InstPos);
            TransformSetPosition(QuitConf[1], ref IsoPos);
            Vec3 IsoScale = new Vec3(8.5f, 3.5f, 1);
            TransformSetScale(QuitConf[1], ref IsoScale);
            int layer2 = RenderLayer + 5;
            SpriteSetLayer(QuitConf[1], ref layer2);

            QuitConf[2] = CreateEntity("SubtitleText", "Pause Menu");
            Vec3 IconTextAPos = new Vec3(0, 60, 1);
            IconTextAPos = AddVecThrees(IconTextAPos, InstPos);
            TransformSetPosition(QuitConf[2], ref IconTextAPos);
            Vec3 IconTextAScale = new Vec3(1.5f, 1.5f, 1);
            TransformSetScale(QuitConf[2], ref IconTextAScale);
            float IconTextARot = 0;
            TransformSetRotation(QuitConf[2], IconTextARot);
            int layer3 = RenderLayer + 6;
            SpriteSetLayer(QuitConf[2], ref layer3);
            TextSetText(QuitConf[2], "Are you sure you", SubSubtitleFontSize);

            QuitConf[3] = CreateEntity("SubtitleText", "Pause Menu");
            Vec3 IconTextBPos = new Vec3(0, 10, 1);
            IconTextBPos = AddVecThrees(IconTextBPos, InstPos);
            TransformSetPosition(QuitConf[3], ref IconTextBPos);
            Vec3 IconTextBScale = new Vec3(1.5f, 1.5f, 1);
            TransformSetScale(QuitConf[3], ref IconTextBScale);
            float IconTextBRot = 0;
            TransformSetRotation(QuitConf[3], IconTextBRot);
            int layer4 = RenderLayer + 6;
            SpriteSetLayer(QuitConf[3], ref layer4);
            TextSetText(QuitConf[3], "want to quit?", SubSubtitleFontSize);

            QuitConf[4] = CreateEntity("Button", "Pause Menu"); // YesButton
            Vec3 YesButtonPos = new Vec3(-100, -60, 1);
            YesButtonPos = AddVecThrees(YesButtonPos, InstPos);
            TransformSetPosition(QuitConf[4], ref YesButtonPos);
            Vec3 YesButtonScale = new Vec3(1, 1, 1f);
            TransformSetScale(QuitConf[4], ref YesButtonScale);
            int layer5 = RenderLayer + 6;
            SpriteSetLayer(QuitConf[4], ref layer5);
            TextSetText(QuitConf[4], "YES", SubtitleFontSize);
            // Reassigns QuitFunc, so the delegate from Startup is replaced by the one behind this
            // panel's YES button.
            QuitFunc = new ButtonListenerDelegate(Quit);
            ButtonAddListener(QuitConf[4], Marshal.GetFunctionPointerForDelegate(QuitFunc));

            QuitConf[5] = CreateEntity("Button", "Pause Menu"); // NoButton
            Vec3 NoButtonPos = new Vec3(100, -60, 1);
            NoButtonPos = AddVecThrees(NoButtonPos, InstPos);
            TransformSetPosition(QuitConf[5], ref NoButtonPos);
            Vec3 NoButtonScale = new Vec3(1, 1, 1f);
            TransformSetScale(QuitConf[5], ref NoButtonScale);
            int layer6 = RenderLayer + 6;
            SpriteSetLayer(QuitConf[5], ref layer6);
            TextSetText(QuitConf[5], "NO", SubtitleFontSize);
            DestroyQuitConfFunc = new ButtonListenerDelegate(DestroyConfirmations);
            ButtonAddListener(QuitConf[5], Marshal.GetFunctionPointerForDelegate(DestroyQuitConfFunc));

        }
    }
    /// <summary>
    /// Component-wise sum that returns a new vector; used to offset panel parts from InstPos.
    /// </summary>
    public Vec3 AddVecThrees(Vec3 a, Vec3 b)
        {
        float x = a.x + b.x;
        float y = a.y + b.y;
        float z = a.z + b.z;
            
        return new Vec3(x, y, z);
    }



}
