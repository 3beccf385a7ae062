/*
 * Runs a game's main menu as separate sections at fixed world positions, with button callbacks
 * switching between them. Each switch clears every camera flag and then sets one. Startup finds
 * the scene's entities by tag, scales and positions them, and registers native button and slider
 * listeners. It also copies the current fullscreen, speedrun and volume settings into the option
 * labels. Save-slot buttons store a slot number that UpdateSaveFileInfo, Start and Delete all
 * read. Quit and delete confirmations are built on demand into fixed-length handle lists, and the
 * fade and lerp helpers advance a value a fraction of the way toward a target each time they are
 * called.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Runtime.InteropServices;
using KL_Scripts;

partial class MainMenuManager : KL_Script
{
    public static bool clicked = false;

    //General
    public bool CanStart;
    public float Timer;
    public bool SoundPlayed;
    public float TimeToStart = 0.65f;
    public bool KeyPressed;
    public float FadeInTimer;
    public float FadeInTime = 0.5f;
    /// <summary>
    /// Slot number passed to GetSaveInfo and DeleteSave; it stays 0 until SaveFile1, SaveFile2 or
    /// SaveFile3 sets it to 1, 2 or 3.
    /// </summary>
    public int SelectedSaveFile = 0;

    /// <summary>
    /// Set to true only by Start, when the chosen save file is launched; nothing in this class sets
    /// it back to false.
    /// </summary>
    public bool LoadSequence;
    public float LoadSequenceTime = 3.35f;
    public float LoadSequenceTimer;

    //Animations' stuff
    public float PKPAlpha;
    public bool isFadingIn;
    
    public float KnightSpriteColor;
    public nint PressKeyPrompt = IntPtr.Zero;
    public Vec4 PKPCurrentColor = new Vec4(0f, 0f, 0f, 0f);

    public nint KnightSpriteA = IntPtr.Zero;
    /// <summary>
    /// Starts at 255, the value the fade-in helpers move toward, on the same 0–255 scale they keep
    /// in their ref alpha argument.
    /// </summary>
    public float KnightSpriteAlpha = 255f;
    public nint KnightSpriteB = IntPtr.Zero;
    public nint KnightParticlesA = IntPtr.Zero;
    public nint KnightParticlesB1 = IntPtr.Zero;
    public nint KnightParticlesB2 = IntPtr.Zero;

    //Main menu stuff
    public nint PlayButton = IntPtr.Zero;
    public nint OptionsButton = IntPtr.Zero;
    public nint CreditsButton = IntPtr.Zero;
    public nint QuitButton = IntPtr.Zero;
    public float PlayButtonAlpha;
    public float OptionsButtonAlpha;
    public float CreditsButtonAlpha;
    public float QuitButtonAlpha;
    public bool KnightFallSpriteReady;

    //Camera
    private Vec3 MMPos = new Vec3(0f, 0f, 0f);
    /// <summary>
    /// Shares y = -3000 with SaveFilePos and both KnightFallSpritePos values, so the save-slot
    /// screen and the falling-knight sprite sit in the same band of the world.
    /// </summary>
    private Vec3 StartPos = new Vec3(0f, -3000f, 0f);
    /// <summary>
    /// The options sliders created in Startup are placed at y 3000, 2875 and 2750, in this
    /// section's band.
    /// </summary>
    private Vec3 OptionsPos = new Vec3(0f, 3000f, 0f);
    private Vec3 ControlsPos = new Vec3(3000f, 3000f, 0f);
    /// <summary>
    /// InstantiateDeleteConfirmation centres its dialog at these same coordinates (1920, -3000), so
    /// the dialog shows up over the save-file details.
    /// </summary>
    private Vec3 SaveFilePos = new Vec3(1920f, -3000f, 0f);
    public nint PlayReturnButton = IntPtr.Zero;
    public nint KnightFallSprite = IntPtr.Zero;
    public Vec3 KnightFallSpritePosA = new Vec3(450f, -3000f, 0f);
    public Vec3 KnightFallSpritePosB = new Vec3(1410f, -3000f, 0f);

    //Layers
    public int RenderLayer = 100;

    //Text Sizes
    public int TitleFontSize = 60;
    /// <summary>
    /// These sizes are passed as the size argument of TextSetText; the confirmation dialogs use
    /// SubSubtitleFontSize for their message lines and SubtitleFontSize for their YES/NO buttons.
    /// </summary>
    public int SubtitleFontSize = 40;
    public int SubSubtitleFontSize = 20;

    //Start Section
    private bool CamMM;
    /// <summary>
    /// At most one of these flags is true after any menu switch, because MainMenu, StartMenu,
    /// OptionsMenu, ControlsMenu and SaveFileMenu each call DisableCamMov before setting their own
    /// flag.
    /// </summary>
    private bool CamStart;
    private bool CamOptions;
    private bool CamControls;
    private bool CamSaveFile;
    /// <summary>
    /// Each listener delegate is kept in a field because only a native function pointer from
    /// Marshal.GetFunctionPointerForDelegate is handed to the engine; if no managed reference kept
    /// the delegate alive, the garbage collector could free it and leave that pointer invalid.
    /// </summary>
    private ButtonListenerDelegate OptionsFunc;
    private ButtonListenerDelegate PlayFunc;
    private ButtonListenerDelegate PlayReturnFunc;

    //Save File
    public nint SaveFileButton1 = IntPtr.Zero;
    public nint SaveFileButton2 = IntPtr.Zero;
    public nint SaveFileButton3 = IntPtr.Zero;
    public nint SaveFileReturnButton = IntPtr.Zero;
    private ButtonListenerDelegate SaveFileReturnFunc;
    private ButtonListenerDelegate SaveFileFunc1;
    private ButtonListenerDelegate SaveFileFunc2;
    private ButtonListenerDelegate SaveFileFunc3;
    private ButtonListenerDelegate DeleteFunc;
    private ButtonListenerDelegate DeleteConfFunc;
    private ButtonListenerDelegate StartFunc;
    public nint SaveFileInfoLabel = IntPtr.Zero;
    public nint ActText = IntPtr.Zero;
    public nint EpisodeText = IntPtr.Zero;
    public nint EpisodeNameText = IntPtr.Zero;
    public nint SaveTimeText = IntPtr.Zero;
    public nint PlaytimeText = IntPtr.Zero;
    public nint ScoreText = IntPtr.Zero;
    public nint CollectibleText = IntPtr.Zero;
    public nint StartButton = IntPtr.Zero;
    public nint StartButtonBG = IntPtr.Zero;
    public nint StartButtonFG = IntPtr.Zero;
    public nint DeleteButton = IntPtr.Zero;
    public nint SigniflyerIcon = IntPtr.Zero;
    public nint BottomLight = IntPtr.Zero;
    public nint SaveFileLabel1 = IntPtr.Zero;
    public nint SaveFileLabel2 = IntPtr.Zero;
    public nint SaveFileLabel3 = IntPtr.Zero;

    //Options Section
    public bool IsFullscreen;
    public nint OMFullscreenToggle = IntPtr.Zero;
    public nint OMSpeedrunToggle = IntPtr.Zero;
    public nint OMReturnButton = IntPtr.Zero;
    public nint OMMasterSlider = IntPtr.Zero;
    public nint OMMasterSliderBG = IntPtr.Zero;
    public nint OMMasterNumber = IntPtr.Zero;
    public nint OMBGMSlider = IntPtr.Zero;
    public nint OMBGMSliderBG = IntPtr.Zero;
    public nint OMBGMNumber = IntPtr.Zero;
    public nint OMSFXSlider = IntPtr.Zero;
    public nint OMSFXSliderBG = IntPtr.Zero;
    public nint OMSFXNumber = IntPtr.Zero;
    public nint OMControlsButton = IntPtr.Zero;
    private ButtonListenerDelegate OMReturnFunc;
    private ButtonListenerDelegate OMFullscreenFunc;
    private ButtonListenerDelegate OMSpeedrunFunc;
    private ButtonListenerDelegate OMControlsFunc;
    private SliderListenerDelegate MasterVolumeFunc;
    private SliderListenerDelegate BGMVolumeFunc;
    private SliderListenerDelegate SFXVolumeFunc;

    //Controls Section
    public nint CMReturnButton = IntPtr.Zero;

    private ButtonListenerDelegate CMReturnFunc;

    //Type T Stuff
    private float fadeoutBoxTimer;
    private bool leaving = false;
    public float BottomLightStoredAlpha;
    /// <summary>
    /// Startup fills this list with six copies of the QuitConf* fields while they are still
    /// IntPtr.Zero, so it works as six empty slots: 0 BG, 1 FG, 2 and 3 labels, 4 YES, 5 NO.
    /// Created handles are written into the list entries, not into the QuitConf* fields.
    /// </summary>
    public List<nint> QuitConf = new List<nint>();
    public nint QuitConfBG = IntPtr.Zero;
    public nint QuitConfFG = IntPtr.Zero;
    public nint QuitLabelA = IntPtr.Zero;
    public nint QuitLabelB = IntPtr.Zero;
    public nint QuitYesButton = IntPtr.Zero;
    public nint QuitNoButton = IntPtr.Zero;
    private ButtonListenerDelegate QuitConfFunc;
    private ButtonListenerDelegate QuitFunc;
    private ButtonListenerDelegate DestroyQuitConfFunc;
    /// <summary>
    /// Same scheme as QuitConf with seven slots: 0 BG, 1 FG, 2 to 4 labels, 5 YES, 6 NO.
    /// InstantiateDeleteConfirmation indexes up to 6, so this list must be filled in Startup before
    /// that callback can run.
    /// </summary>
    public List<nint> DeleteConf = new List<nint>();
    public nint DeleteConfBG = IntPtr.Zero;
    public nint DeleteConfFG = IntPtr.Zero;
    public nint DeleteLabelA = IntPtr.Zero;
    public nint DeleteLabelB = IntPtr.Zero;
    public nint DeleteLabelC = IntPtr.Zero;
    public nint DeleteYesButton = IntPtr.Zero;
    public nint DeleteNoButton = IntPtr.Zero;
    private ButtonListenerDelegate DestroyDeleteConfFunc;
    private ButtonListenerDelegate CreditsFunc;
    private nint FadeOutBox = IntPtr.Zero;

    //Background
    private float sizeScale = 40f;
    private float speedMultiplier = 1.8f;
    private float movePattern = 5;
    private float patternIntensity = 0.0125f;
    private float moveValue;
    private Vec3 NewLerpPos;
	public float dtMult = 0.5f;
    public float HoverPos = -3050f;
    public float YOffset = -3025f;

    /// <summary>
    /// Must run before any callback fires: every handle, listener and confirmation list used by the
    /// other methods is set up here. Every entity is looked up by tag except the three sliders,
    /// which are created new, and SigniflyerIcon, which is found by archetype.
    /// </summary>
    public override void Startup(nint parent)
    {
        Parent = parent;

        // Cached so Toggle can flip this copy together with the window setting, keeping the ON/OFF
        // label in step with the real state.
        IsFullscreen = KL_Script.WindowGetFullScreen();

        // Four groups are created here, before the BGM and SFX slider setup below reads their
        // volumes. The volume callbacks always set BGM with UIBGM and SFX with UISFX as pairs.
        KL_Script.SoundCreateSoundGroup("BGM");
        KL_Script.SoundCreateSoundGroup("SFX");
        KL_Script.SoundCreateSoundGroup("UIBGM");
        KL_Script.SoundCreateSoundGroup("UISFX");

        PressKeyPrompt = KL_Script.GetEntityByTag("PressKeyPrompt");

        KnightSpriteA = KL_Script.GetEntityByTag("KnightSpriteA");
        KnightSpriteB = KL_Script.GetEntityByTag("KnightSpriteB");
        KnightParticlesA = KL_Script.GetEntityByTag("KnightParticlesA");
        KnightParticlesB1 = KL_Script.GetEntityByTag("KnightParticlesB1");
        KnightParticlesB2 = KL_Script.GetEntityByTag("KnightParticlesB2");

        PlayButton = KL_Script.GetEntityByTag("PlayButton");
        OptionsButton = KL_Script.GetEntityByTag("OptionsButton");
        CreditsButton = KL_Script.GetEntityByTag("CreditsButton");
        QuitButton = KL_Script.GetEntityByTag("QuitButton");

        // Each main-menu button gets its position here. DeactivateMMButtons then turns all four
        // off, so none of them responds until ActivateMMButtons is called from MainMenu.
        Vec3 PlayButtonPos = new Vec3(-69420f, -350f, 0f);
        KL_Script.TransformSetPosition(PlayButton, ref PlayButtonPos);
        Vec3 OptionsButtonPos = new Vec3(-69420f, -400f, 0f);
        KL_Script.TransformSetPosition(OptionsButton, ref OptionsButtonPos);
        Vec3 CreditsButtonPos = new Vec3(-69420f, -450f, 0f);
        KL_Script.TransformSetPosition(CreditsButton, ref CreditsButtonPos);
        Vec3 QuitButtonPos = new Vec3(-69420f, 500f, 0f);
        KL_Script.TransformSetPosition(QuitButton, ref QuitButtonPos);
        DeactivateMMButtons();

        // Play leads to StartMenu, and PlayReturnButton leads back through MainMenu, giving the
        // main menu ↔ slot selection round trip.
        PlayFunc = StartMenu;
        KL_Script.ButtonAddListener(PlayButton, Marshal.GetFunctionPointerForDelegate<ButtonListenerDelegate>(PlayFunc));

        PlayReturnButton = KL_Script.GetEntityByTag("PlayReturnButton");
        PlayReturnFunc = MainMenu;
        KL_Script.ButtonAddListener(PlayReturnButton, Marshal.GetFunctionPointerForDelegate<ButtonListenerDelegate>(PlayReturnFunc));

        KnightFallSprite = KL_Script.GetEntityByTag("KnightFallSprite");
        // The fall sprite is scaled up eight times on x and y, and given a flip value of -1.
        Vec3 KnightFallSpriteScale = new Vec3(8f, 8f, 0f);
        KL_Script.TransformSetScale(KnightFallSprite, ref KnightFallSpriteScale);
        int KnightFallSpriteFlip = -1;
        KL_Script.SpriteSetFlip(KnightFallSprite, ref KnightFallSpriteFlip);

        SaveFileReturnButton = KL_Script.GetEntityByTag("SaveFileReturnButton");
        // Returning from the save-file details reuses StartMenu, which turns the three slot
        // buttons back on and sets KnightFallSpriteReady to false.
        SaveFileReturnFunc = StartMenu;
        KL_Script.ButtonAddListener(SaveFileReturnButton, Marshal.GetFunctionPointerForDelegate<ButtonListenerDelegate>(SaveFileReturnFunc));

        // One scale vector is shared by all three slot buttons; it is passed by ref, but nothing
        // here changes it between the calls.
        Vec3 SaveFileButtonsScale = new Vec3(12f, 4f, 0f);
        SaveFileButton1 = KL_Script.GetEntityByTag("SaveFileButton1");
        SaveFileButton2 = KL_Script.GetEntityByTag("SaveFileButton2");
        SaveFileButton3 = KL_Script.GetEntityByTag("SaveFileButton3");
        KL_Script.TransformSetScale(SaveFileButton1, ref SaveFileButtonsScale);
        KL_Script.TransformSetScale(SaveFileButton2, ref SaveFileButtonsScale);
        KL_Script.TransformSetScale(SaveFileButton3, ref SaveFileButtonsScale);
        SaveFileLabel1 = KL_Script.GetEntityByTag("SaveFileLabel1");
        SaveFileLabel2 = KL_Script.GetEntityByTag("SaveFileLabel2");
        SaveFileLabel3 = KL_Script.GetEntityByTag("SaveFileLabel3");

        // A slot with no data gets the text "EMPTY" in mid-grey (RGB 0.5, alpha 1); slots with
        // data keep whatever label text and colour the scene gave them.
        Vec4 EmptyColor = new Vec4(0.5f, 0.5f, 0.5f, 1f);
        if (!KL_Script.GetSaveInfo(1).mHasData)
        {
            KL_Script.TextSetText(SaveFileLabel1, "EMPTY", 40);
            KL_Script.SpriteSetColor(SaveFileLabel1, ref EmptyColor);
        }
        if (!KL_Script.GetSaveInfo(2).mHasData)
        {
            KL_Script.TextSetText(SaveFileLabel2, "EMPTY", 40);
            KL_Script.SpriteSetColor(SaveFileLabel2, ref EmptyColor);
        }
        if (!KL_Script.GetSaveInfo(3).mHasData)
        {
            KL_Script.TextSetText(SaveFileLabel3, "EMPTY", 40);
            KL_Script.SpriteSetColor(SaveFileLabel3, ref EmptyColor);
        }

        // Each slot button has its own method so the slot number is fixed per button; all three
        // lead into SaveFileMenu and UpdateSaveFileInfo.
        SaveFileFunc1 = SaveFile1;
        KL_Script.ButtonAddListener(SaveFileButton1, Marshal.GetFunctionPointerForDelegate<ButtonListenerDelegate>(SaveFileFunc1));
        SaveFileFunc2 = SaveFile2;
        KL_Script.ButtonAddListener(SaveFileButton2, Marshal.GetFunctionPointerForDelegate<ButtonListenerDelegate>(SaveFileFunc2));
        SaveFileFunc3 = SaveFile3;
        KL_Script.ButtonAddListener(SaveFileButton3, Marshal.GetFunctionPointerForDelegate<ButtonListenerDelegate>(SaveFileFunc3));

        SaveFileInfoLabel = KL_Script.GetEntityByTag("SaveFileInfoLabel");
        ActText = KL_Script.GetEntityByTag("ActText");
        EpisodeText = KL_Script.GetEntityByTag("EpisodeText");
        EpisodeNameText = KL_Script.GetEntityByTag("EpisodeNameText");
        SaveTimeText = KL_Script.GetEntityByTag("SaveTimeText");
        PlaytimeText = KL_Script.GetEntityByTag("PlaytimeText");
        ScoreText = KL_Script.GetEntityByTag("ScoreText");
        CollectibleText = KL_Script.GetEntityByTag("CollectibleText");

        DeleteButton = KL_Script.GetEntityByTag("DeleteButton");
        // The Delete button only opens the confirmation dialog; the save file is removed only when
        // that dialog's YES button calls Delete.
        DeleteConfFunc = InstantiateDeleteConfirmation;
        KL_Script.ButtonAddListener(DeleteButton, Marshal.GetFunctionPointerForDelegate<ButtonListenerDelegate>(DeleteConfFunc));

        // Layer 4 is set explicitly for the icon; UpdateSaveFileInfo later shows or hides it
        // through its alpha only.
        SigniflyerIcon = KL_Script.GetEntityByArchetype("SigniflyerIcon");
        int SigniflyerIconLayer = 4;
        KL_Script.SpriteSetLayer(SigniflyerIcon, ref SigniflyerIconLayer);

        BottomLight = KL_Script.GetEntityByTag("BottomLight");
        Vec3 BottomLightScale = new Vec3(31f, 18f, 0f);
        KL_Script.TransformSetScale(BottomLight, ref BottomLightScale);

        // The start button, its BG and its FG get slightly smaller scales in turn (10.75×3.75,
        // 10.5×3.5, 10×3), so each layer leaves a thin edge of the one behind it showing.
        StartButton = KL_Script.GetEntityByTag("StartButton");
        Vec3 StartButtonScale = new Vec3(10.75f, 3.75f, 0f);
        KL_Script.TransformSetScale(StartButton, ref StartButtonScale);
        StartFunc = Start;
        KL_Script.ButtonAddListener(StartButton, Marshal.GetFunctionPointerForDelegate<ButtonListenerDelegate>(StartFunc));

        StartButtonBG = KL_Script.GetEntityByTag("StartButtonBG");
        Vec3 StartButtonBGScale = new Vec3(10.5f, 3.5f, 0f);
        KL_Script.TransformSetScale(StartButtonBG, ref StartButtonBGScale);
        StartButtonFG = KL_Script.GetEntityByTag("StartButtonFG");
        Vec3 StartButtonFGScale = new Vec3(10f, 3f, 0f);
        KL_Script.TransformSetScale(StartButtonFG, ref StartButtonFGScale);

        // Options leads to OptionsMenu. From there OMReturnButton goes back to MainMenu and
        // OMControlsButton goes to ControlsMenu, whose CMReturnButton in turn comes back to
        // OptionsMenu.
        OptionsFunc = OptionsMenu;
        KL_Script.ButtonAddListener(OptionsButton, Marshal.GetFunctionPointerForDelegate<ButtonListenerDelegate>(OptionsFunc));

        OMReturnButton = KL_Script.GetEntityByTag("OMReturnButton");
        OMReturnFunc = MainMenu;
        KL_Script.ButtonAddListener(OMReturnButton, Marshal.GetFunctionPointerForDelegate<ButtonListenerDelegate>(OMReturnFunc));

        OMFullscreenToggle = KL_Script.GetEntityByTag("OMFullscreenToggle");
        OMFullscreenFunc = Toggle;
        KL_Script.ButtonAddListener(OMFullscreenToggle, Marshal.GetFunctionPointerForDelegate<ButtonListenerDelegate>(OMFullscreenFunc));
        // The label shows the current state ("ON" when fullscreen), and Toggle changes it to the
        // new state on each press.
        string fullscreen = "";
        if (IsFullscreen == true)
        {
            fullscreen = "ON";
        }
        else
        {
            fullscreen = "OFF";
        }
        KL_Script.TextSetText(OMFullscreenToggle, fullscreen, SubtitleFontSize);

        // Shared by all three slider backgrounds: 10 wide and 0.25 high.
        Vec3 SliderScale = new Vec3(10f, 0.25f, 0f);

        OMSpeedrunToggle = KL_Script.GetEntityByTag("OMSpeedrunToggle");
        OMSpeedrunFunc = SRToggle;
        KL_Script.ButtonAddListener(OMSpeedrunToggle, Marshal.GetFunctionPointerForDelegate<ButtonListenerDelegate>(OMSpeedrunFunc));
        string speedrun = "";
        // Only the value 1 counts as on; any other value of PauseManager.Speedrun shows "OFF", and
        // SRToggle will then set it to 1.
        if (PauseManager.Speedrun == 1)
        {
            speedrun = "ON";
        }
        else
        {
            speedrun = "OFF";
        }
        KL_Script.TextSetText(OMSpeedrunToggle, speedrun, SubtitleFontSize);

        // The three sliders are made from the "OMSlider" archetype and stacked 125 units apart (y
        // 3000, 2875, 2750) at x 50.
        OMMasterSlider = KL_Script.CreateEntity("OMSlider", "OMSliders");
        Vec3 MasterSliderPos = new Vec3(50f, 3000f, 0f);
        KL_Script.TransformSetPosition(OMMasterSlider, ref MasterSliderPos);
        // The slider value is set from the current volume before its listener is attached.
        KL_Script.SliderSetValue(OMMasterSlider, KL_Script.SoundGetVolume());
        MasterVolumeFunc = MasterVolume;
        KL_Script.SliderAddListener(OMMasterSlider, Marshal.GetFunctionPointerForDelegate<SliderListenerDelegate>(MasterVolumeFunc));
        OMMasterSliderBG = KL_Script.GetEntityByTag("OMMasterSliderBG");
        KL_Script.TransformSetScale(OMMasterSliderBG, ref SliderScale);
        OMMasterNumber = KL_Script.GetEntityByTag("MasterVolumeNumber");
        // The percentage is cut off, not rounded: a volume of 0.755 shows as 75. The same formula
        // is used again in the volume callbacks.
        int MasterPercentage = (int)(KL_Script.SoundGetVolume() * 100f);
        KL_Script.TextSetText(OMMasterNumber, MasterPercentage.ToString(), SubtitleFontSize);

        OMBGMSlider = KL_Script.CreateEntity("OMSlider", "OMSliders");
        Vec3 BGMSliderPos = new Vec3(50f, 2875f, 0f);
        KL_Script.TransformSetPosition(OMBGMSlider, ref BGMSliderPos);
        // The BGM slider starts from the "BGM" group's volume alone, although BGMVolume later
        // writes both BGM and UIBGM.
        KL_Script.SliderSetValue(OMBGMSlider, KL_Script.SoundGroupGetVolume("BGM"));
        BGMVolumeFunc = BGMVolume;
        KL_Script.SliderAddListener(OMBGMSlider, Marshal.GetFunctionPointerForDelegate<SliderListenerDelegate>(BGMVolumeFunc));
        OMBGMSliderBG = KL_Script.GetEntityByTag("OMBGMSliderBG");
        KL_Script.TransformSetScale(OMBGMSliderBG, ref SliderScale);
        OMBGMNumber = KL_Script.GetEntityByTag("BGMVolumeNumber");
        int BGMPercentage = (int)(KL_Script.SoundGroupGetVolume("BGM") * 100f);
        KL_Script.TextSetText(OMBGMNumber, BGMPercentage.ToString(), SubtitleFontSize);

        FadeOutBox = KL_Script.GetEntityByTag("FadeOutBox");

        OMSFXSlider = KL_Script.CreateEntity("OMSlider", "OMSliders");
        Vec3 SFXSliderPos = new Vec3(50f, 2750f, 0f);
        KL_Script.TransformSetPosition(OMSFXSlider, ref SFXSliderPos);
        KL_Script.SliderSetValue(OMSFXSlider, KL_Script.SoundGroupGetVolume("SFX"));
        SFXVolumeFunc = SFXVolume;
        KL_Script.SliderAddListener(OMSFXSlider, Marshal.GetFunctionPointerForDelegate<SliderListenerDelegate>(SFXVolumeFunc));
        OMSFXSliderBG = KL_Script.GetEntityByTag("OMSFXSliderBG");
        KL_Script.TransformSetScale(OMSFXSliderBG, ref SliderScale);
        OMSFXNumber = KL_Script.GetEntityByTag("SFXVolumeNumber");
        int SFXPercentage = (int)(KL_Script.SoundGroupGetVolume("SFX") * 100f);
        KL_Script.TextSetText(OMSFXNumber, SFXPercentage.ToString(), SubtitleFontSize);


        CMReturnButton = KL_Script.GetEntityByTag("CMReturnButton");
        // CMReturnButton leads back to the options section, not to the main menu.
        CMReturnFunc = OptionsMenu;
        KL_Script.ButtonAddListener(CMReturnButton, Marshal.GetFunctionPointerForDelegate<ButtonListenerDelegate>(CMReturnFunc));

        OMControlsButton = KL_Script.GetEntityByTag("OMControlsButton");
        OMControlsFunc = ControlsMenu;
        KL_Script.ButtonAddListener(OMControlsButton, Marshal.GetFunctionPointerForDelegate<ButtonListenerDelegate>(OMControlsFunc));

        // These fields have not been assigned at this point, so each Add stores IntPtr.Zero;
        // InstantiateQuitConfirmation relies on slot 0 being zero to decide whether to build the
        // dialog.
        QuitConf.Add(QuitConfBG);
        QuitConf.Add(QuitConfFG);
        QuitConf.Add(QuitLabelA);
        QuitConf.Add(QuitLabelB);
        QuitConf.Add(QuitYesButton);
        QuitConf.Add(QuitNoButton);
        QuitConfFunc = InstantiateQuitConfirmation;
        KL_Script.ButtonAddListener(QuitButton, Marshal.GetFunctionPointerForDelegate<ButtonListenerDelegate>(QuitConfFunc));

        // Seven zero entries, one per element of the delete dialog, filled in the same way as
        // QuitConf.
        DeleteConf.Add(DeleteConfBG);
        DeleteConf.Add(DeleteConfFG);
        DeleteConf.Add(DeleteLabelA);
        DeleteConf.Add(DeleteLabelB);
        DeleteConf.Add(DeleteLabelC);
        DeleteConf.Add(DeleteYesButton);
        DeleteConf.Add(DeleteNoButton);

        // Both B particle emitters start disabled; nothing in this class turns them back on.
        KL_Script.EntityComponentSetEnabled(KnightParticlesB1, ComponentType.eParticleEmitter, false);
        KL_Script.EntityComponentSetEnabled(KnightParticlesB2, ComponentType.eParticleEmitter, false);

        // Arriving from the splash screen plays the "KnightOffIdle" sequence. Arriving from any
        // other scene sets KeyPressed to true straight away, so the press-key step counts as
        // already done.
        if (KL_Script.GetPrevSceneName() == "SplashScreen")
        {
            KL_Script.AnimationSetSequence(KnightSpriteA, "KnightOffIdle");
        }
        else
        {
            KeyPressed = true;
        }

        // KnightSpriteB starts with its sprite component disabled.
        KL_Script.EntityComponentSetEnabled(KnightSpriteB, ComponentType.eSprite, false);

        CreditsFunc = Credits;
        KL_Script.ButtonAddListener(CreditsButton, Marshal.GetFunctionPointerForDelegate<ButtonListenerDelegate>(CreditsFunc));
    }

    /// <summary>
    /// Moves the sprite's alpha a fraction of the way toward 255 on each call, keeping its RGB. The
    /// caller owns StoredAlpha on a 0–255 scale and must pass the same variable every frame.
    /// Example: StoredAlpha 0, dt 0.016, duration 0.5 gives t 0.032 and alpha 8.16; the next call
    /// gives 8.16 + 246.84 × 0.032 ≈ 16.06, so the alpha gets ever closer to 255.
    /// </summary>
    public void SpriteFadeIn(nint Sprite, ref float StoredAlpha, float FadeDuration, float dt)
    {
        Vec4 StoreSpriteColor = new Vec4();
        KL_Script.SpriteGetColor(Sprite, out StoreSpriteColor);
        // Capping t at 1 means a frame time longer than FadeDuration jumps straight to the target
        // and never overshoots it.
        float t = MathF.Min(1f, dt / FadeDuration);
        float AlphaVal = Lerp(StoredAlpha, 255f, t);
        StoredAlpha = AlphaVal;
        Vec4 NewSpriteColor = new Vec4(StoreSpriteColor.x, StoreSpriteColor.y, StoreSpriteColor.z, StoredAlpha / 255f);
        KL_Script.SpriteSetColor(Sprite, ref NewSpriteColor);
    }

    /// <summary>
    /// Same as SpriteFadeIn but toward 0. Example: StoredAlpha 255 with t 0.032 drops to 246.84,
    /// and each later step is smaller.
    /// </summary>
    public void SpriteFadeOut(nint Sprite, ref float StoredAlpha, float FadeDuration, float dt)
    {
        Vec4 StoreSpriteColor = new Vec4();
        KL_Script.SpriteGetColor(Sprite, out StoreSpriteColor);
        float t = MathF.Min(1f, dt / FadeDuration);
        float AlphaVal = Lerp(StoredAlpha, 0, t);
        StoredAlpha = AlphaVal;
        Vec4 NewSpriteColor = new Vec4(StoreSpriteColor.x, StoreSpriteColor.y, StoreSpriteColor.z, StoredAlpha / 255f);
        KL_Script.SpriteSetColor(Sprite, ref NewSpriteColor);
    }

    /// <summary>
    /// Fades a button toward full opacity by applying the same alpha to both of its colour states
    /// (the true and false variants of ButtonGetColor and ButtonSetColor), keeping each state's own
    /// RGB.
    /// </summary>
    public void ButtonFadeIn(nint Button, ref float StoredAlpha, float fadeDuration, float dt)
    {
        Vec4 StoredNormalAlpha = new Vec4();
        Vec4 StoredHoverAlpha = new Vec4();
        KL_Script.ButtonGetColor(Button, true, out StoredNormalAlpha);
        KL_Script.ButtonGetColor(Button, false, out StoredHoverAlpha);
        float t = MathF.Min(1f, dt / fadeDuration);
        float AlphaVal = Lerp(StoredAlpha, 255f, t);
        StoredAlpha = AlphaVal;
        Vec4 NewNormalColor = new Vec4(StoredNormalAlpha.x, StoredNormalAlpha.y, StoredNormalAlpha.z, StoredAlpha / 255f);
        Vec4 NewHoverColor = new Vec4(StoredHoverAlpha.x, StoredHoverAlpha.y, StoredHoverAlpha.z, StoredAlpha / 255f);
        KL_Script.ButtonSetColor(Button, true, NewNormalColor);
        KL_Script.ButtonSetColor(Button, false, NewHoverColor);
    }

    public void ButtonFadeOut(nint Button, ref float StoredAlpha, float fadeDuration, float dt)
    {
        Vec4 StoredNormalAlpha = new Vec4();
        Vec4 StoredHoverAlpha = new Vec4();
        KL_Script.ButtonGetColor(Button, true, out StoredNormalAlpha);
        KL_Script.ButtonGetColor(Button, false, out StoredHoverAlpha);
        float t = MathF.Min(1f, dt / fadeDuration);
        float AlphaVal = Lerp(StoredAlpha, 0f, t);
        StoredAlpha = AlphaVal;
        Vec4 NewNormalColor = new Vec4(StoredNormalAlpha.x, StoredNormalAlpha.y, StoredNormalAlpha.z, StoredAlpha / 255f);
        Vec4 NewHoverColor = new Vec4(StoredHoverAlpha.x, StoredHoverAlpha.y, StoredHoverAlpha.z, StoredAlpha / 255f);
        KL_Script.ButtonSetColor(Button, true, NewNormalColor);
        KL_Script.ButtonSetColor(Button, false, NewHoverColor);
    }

    //Button stuff
    public void ActivateMMButtons()
    {
        KL_Script.ButtonSetActive(PlayButton, true);
        KL_Script.ButtonSetActive(OptionsButton, true);
        KL_Script.ButtonSetActive(CreditsButton, true);
        KL_Script.ButtonSetActive(QuitButton, true);
    }

    /// <summary>
    /// Used by Startup, StartMenu and OptionsMenu so the main-menu buttons can't be clicked while
    /// another section is showing.
    /// </summary>
    public void DeactivateMMButtons()
    {
        KL_Script.ButtonSetActive(PlayButton, false);
        KL_Script.ButtonSetActive(OptionsButton, false);
        KL_Script.ButtonSetActive(CreditsButton, false);
        KL_Script.ButtonSetActive(QuitButton, false);
    }

    /// <summary>
    /// Clears the other camera flags, sets CamMM and turns the four main-menu buttons back on; it
    /// does not touch the save-slot buttons.
    /// </summary>
    public void MainMenu()
    {
        DisableCamMov();
        CamMM = true;
        ActivateMMButtons();
    }

    /// <summary>
    /// Removes any open confirmation dialog, then switches to the slot-selection section. It turns
    /// off the main-menu buttons, turns on the three slot buttons and sets KnightFallSpriteReady to
    /// false.
    /// </summary>
    public void StartMenu()
    {
        DestroyConfirmations();
        DisableCamMov();
        CamStart = true;
        DeactivateMMButtons();
        ActivateSaveFileButtons();
        KnightFallSpriteReady = false;
    }

    /// <summary>
    /// Only sets leaving to true; no section flag or button state changes here.
    /// </summary>
    public void Credits()
    {
        leaving = true;
    }

    /// <summary>
    /// The main-menu buttons stay off until OMReturnButton calls MainMenu.
    /// </summary>
    public void OptionsMenu()
    {
        DestroyConfirmations();
        DisableCamMov();
        CamOptions = true;
        DeactivateMMButtons();
    }

    /// <summary>
    /// Only switches the camera flag; button states are left as OptionsMenu set them.
    /// </summary>
    public void ControlsMenu()
    {
        DisableCamMov();
        CamControls = true;
    }

    /// <summary>
    /// Called by each SaveFileN method after the slot buttons are turned off; sets CamSaveFile and
    /// KnightFallSpriteReady to true.
    /// </summary>
    public void SaveFileMenu()
    {
        DisableCamMov();
        CamSaveFile = true;
        KnightFallSpriteReady = true;
    }

    /// <summary>
    /// Resets all five section flags; each menu switch calls this first so two sections are never
    /// flagged at once.
    /// </summary>
    public void DisableCamMov()
    {
        CamMM = false;
        CamStart = false;
        CamOptions = false;
        CamControls = false;
        CamSaveFile = false;
    }

    /// <summary>
    /// Each press updates three things together: the label shows the new state, IsFullscreen is
    /// inverted, and the window is set to that same new state.
    /// </summary>
    public void Toggle()
    {
        if (IsFullscreen == true)
        {
            KL_Script.TextSetText(OMFullscreenToggle, "OFF", SubtitleFontSize);
            IsFullscreen = !IsFullscreen;
            KL_Script.WindowSetFullScreen(false);
        }
        else
        {
            KL_Script.TextSetText(OMFullscreenToggle, "ON", SubtitleFontSize);
            IsFullscreen = !IsFullscreen;
            KL_Script.WindowSetFullScreen(true);
        }
    }

    /// <summary>
    /// Switches PauseManager.Speedrun between 1 and 0, updates the label to match, and calls
    /// SaveSpeedrunTimer with the new on/off value.
    /// </summary>
    public void SRToggle()
    {
        if (PauseManager.Speedrun == 1)
        {
            KL_Script.TextSetText(OMSpeedrunToggle, "OFF", SubtitleFontSize);
            PauseManager.Speedrun = 0;
            KL_Script.SaveSpeedrunTimer(false);
        }
        else
        {
            KL_Script.TextSetText(OMSpeedrunToggle, "ON", SubtitleFontSize);
            PauseManager.Speedrun = 1;
            KL_Script.SaveSpeedrunTimer(true);
        }
    }

    /// <summary>
    /// Writes the shared speedrun flag under the key "Speedrun"; Deserialize reads back the same
    /// key.
    /// </summary>
    public void Save(nint writeFile)
    {
        KL_Script.SaveAddInt(writeFile, "Speedrun", PauseManager.Speedrun);
    }

    public void Deserialize(nint writeFile)
    {
        // If the key is absent, PauseManager.Speedrun keeps its current value instead of being
        // reset.
        if (KL_Script.DeserializeContains(writeFile, "Speedrun"))
            PauseManager.Speedrun = KL_Script.DeserializeInt(writeFile, "Speedrun");
    }

    /// <summary>
    /// Slider callback: applies the value as the master volume, then shows it as a truncated
    /// percentage (0.42 → "42").
    /// </summary>
    public void MasterVolume(float volume)
    {
        KL_Script.SoundSetVolume(volume);
        volume *= 100f;
        int VolumeS = (int)volume;
        string VolumeString = VolumeS.ToString();
        KL_Script.TextSetText(OMMasterNumber, VolumeString, SubtitleFontSize);
    }

    /// <summary>
    /// One slider sets both the BGM and UIBGM groups to the same value.
    /// </summary>
    public void BGMVolume(float volume)
    {
        KL_Script.SoundGroupSetVolume("BGM", volume);
        KL_Script.SoundGroupSetVolume("UIBGM", volume);
        volume *= 100f;
        int VolumeS = (int)volume;
        string VolumeString = VolumeS.ToString();
        KL_Script.TextSetText(OMBGMNumber, VolumeString, SubtitleFontSize);
    }

    /// <summary>
    /// One slider sets both the SFX and UISFX groups to the same value.
    /// </summary>
    public void SFXVolume(float volume)
    {
        KL_Script.SoundGroupSetVolume("SFX", volume);
        KL_Script.SoundGroupSetVolume("UISFX", volume);
        volume *= 100f;
        int VolumeS = (int)volume;
        string VolumeString = VolumeS.ToString();
        KL_Script.TextSetText(OMSFXNumber, VolumeString, SubtitleFontSize);
    }

    /// <summary>
    /// Builds the quit dialog at the world origin, the same position as the main-menu section. It
    /// plays a jingle and fills QuitConf slots 0–5 with new entities.
    /// </summary>
    public void InstantiateQuitConfirmation()
    {
        DestroyConfirmations();
        // Creation happens only when slot 0 holds zero after DestroyConfirmations has run;
        // otherwise the call does nothing.
        if (QuitConf[0] == System.IntPtr.Zero)
        {
            KL_Script.SoundPlay("jingles_NES06", "UISFX", false, 0.4f);

            // Layers are RenderLayer + 4 for the BG, + 5 for the FG and + 6 for the text and
            // buttons (104, 105, 106 with the default 100), so the parts stack in that order.
            QuitConf[0] = KL_Script.CreateEntity("PauseMenuBG", "Pause Menu");
            Vec3 QuitConfBGPos = new Vec3(0, 0, 0);
            KL_Script.TransformSetPosition(QuitConf[0], ref QuitConfBGPos);
            Vec3 QuitConfBGScale = new Vec3(9, 4, 1);
            KL_Script.TransformSetScale(QuitConf[0], ref QuitConfBGScale);
            int QuitConfBGLayer = RenderLayer + 4;
            KL_Script.SpriteSetLayer(QuitConf[0], ref QuitConfBGLayer);


            QuitConf[1] = KL_Script.CreateEntity("PauseMenuFG", "Pause Menu");
            Vec3 QuitConfFGPos = new Vec3(0, 0, 0);
            KL_Script.TransformSetPosition(QuitConf[1], ref QuitConfFGPos);
            Vec3 QuitConfFGScale = new Vec3(8.5f, 3.5f, 1);
            KL_Script.TransformSetScale(QuitConf[1], ref QuitConfFGScale);
            int QuitConfFGLayer = RenderLayer + 5;
            KL_Script.SpriteSetLayer(QuitConf[1], ref QuitConfFGLayer);


            // The question is split over two text entities placed at y 60 and y 10, 50 units
            // apart.
            QuitConf[2] = KL_Script.CreateEntity("SubtitleText", "Pause Menu");
            Vec3 QuitLabelAPos = new Vec3(0f, 60f, 1f);
            KL_Script.TransformSetPosition(QuitConf[2], ref QuitLabelAPos);
            Vec3 QuitLabelAScale = new Vec3(1.5f, 1.5f, 1);
            KL_Script.TransformSetScale(QuitConf[2], ref QuitLabelAScale);
            KL_Script.TransformSetRotation(QuitConf[2], 0f);
            int QuitLabelALayer = RenderLayer + 6;
            KL_Script.SpriteSetLayer(QuitConf[2], ref QuitLabelALayer);
            KL_Script.TextSetText(QuitConf[2], "Are you sure you", SubSubtitleFontSize);

            QuitConf[3] = KL_Script.CreateEntity("SubtitleText", "Pause Menu");
            Vec3 QuitLabelBPos = new Vec3(0f, 10f, 1f);
            KL_Script.TransformSetPosition(QuitConf[3], ref QuitLabelBPos);
            Vec3 QuitLabelBScale = new Vec3(1.5f, 1.5f, 1);
            KL_Script.TransformSetScale(QuitConf[3], ref QuitLabelBScale);
            KL_Script.TransformSetRotation(QuitConf[3], 0f);
            int QuitLabelBLayer = RenderLayer + 6;
            KL_Script.SpriteSetLayer(QuitConf[3], ref QuitLabelBLayer);
            KL_Script.TextSetText(QuitConf[3], "want to quit?", SubSubtitleFontSize);

            // YES (x -100) calls QuitGame, which force-closes the window; NO (x +100) calls
            // DestroyConfirmations.
            QuitConf[4] = KL_Script.CreateEntity("Button", "Pause Menu");
            Vec3 QuitYesPos = new Vec3(-100, -60, 1);
            KL_Script.TransformSetPosition(QuitConf[4], ref QuitYesPos);
            Vec3 QuitYesScale = new Vec3(1, 1, 1);
            KL_Script.TransformSetScale(QuitConf[4], ref QuitYesScale);
            int QuitYesLayer = RenderLayer + 6;
            KL_Script.SpriteSetLayer(QuitConf[4], ref QuitYesLayer);
            KL_Script.TextSetText(QuitConf[4], "YES", SubtitleFontSize);
            QuitFunc = QuitGame;
            KL_Script.ButtonAddListener(QuitConf[4], Marshal.GetFunctionPointerForDelegate<ButtonListenerDelegate>(QuitFunc));


            QuitConf[5] = KL_Script.CreateEntity("Button", "Pause Menu");
            Vec3 QuitNoPos = new Vec3(100, -60, 1);
            KL_Script.TransformSetPosition(QuitConf[5], ref QuitNoPos);
            Vec3 QuitNoScale = new Vec3(1, 1, 1);
            KL_Script.TransformSetScale(QuitConf[5], ref QuitNoScale);
            int QuitNoLayer = RenderLayer + 6;
            KL_Script.SpriteSetLayer(QuitConf[5], ref QuitNoLayer);
            KL_Script.TextSetText(QuitConf[5], "NO", SubtitleFontSize);
            DestroyQuitConfFunc = DestroyConfirmations;
            KL_Script.ButtonAddListener(QuitConf[5], Marshal.GetFunctionPointerForDelegate<ButtonListenerDelegate>(DestroyQuitConfFunc));
        }
    }

    /// <summary>
    /// Order matters: SelectedSaveFile must be set before UpdateSaveFileInfo reads it, or the panel
    /// would show the slot chosen before.
    /// </summary>
    public void SaveFile1()
    {
        DeactivateSaveFileButtons();
        SaveFileMenu();
        SelectedSaveFile = 1;
        UpdateSaveFileInfo();
    }

    public void SaveFile2()
    {
        DeactivateSaveFileButtons();
        SaveFileMenu();
        SelectedSaveFile = 2;
        UpdateSaveFileInfo();
    }

    public void SaveFile3()
    {
        DeactivateSaveFileButtons();
        SaveFileMenu();
        SelectedSaveFile = 3;
        UpdateSaveFileInfo();
    }

    /// <summary>
    /// Fills the details panel for SelectedSaveFile. A slot with data shows act, save date/time,
    /// playtime and collectibles with the icon visible; an empty slot shows a four-line prompt and
    /// hides the icon.
    /// </summary>
    public void UpdateSaveFileInfo()
    {
        KL_Script.TextSetText(SaveFileInfoLabel, "SAVE FILE " + SelectedSaveFile.ToString(), SubtitleFontSize);

        var TempSaveInfo = KL_Script.GetSaveInfo(SelectedSaveFile);
        if (TempSaveInfo.mHasData == true)
        {
            KL_Script.TextSetText(ActText, "", SubtitleFontSize);
            // The raw scene name is written first and then replaced for "Level1" to "Level3" with
            // an act label, so any other scene name appears as stored.
            KL_Script.TextSetText(EpisodeText, TempSaveInfo.mScene, SubtitleFontSize);
            if (TempSaveInfo.mScene == "Level1")
            {
                KL_Script.TextSetText(EpisodeText, "ACT I", SubtitleFontSize);
            }
            if (TempSaveInfo.mScene == "Level2")
            {
                KL_Script.TextSetText(EpisodeText, "ACT II", SubtitleFontSize);
            }
            if (TempSaveInfo.mScene == "Level3")
            {
                KL_Script.TextSetText(EpisodeText, "ACT III", SubtitleFontSize);
            }
            KL_Script.TextSetText(EpisodeNameText, "", SubtitleFontSize);
            // Date/time and playtime text are scaled to 1.5 here; the empty-slot branch sets them
            // back to 1, so switching between slots always leaves the right scale.
            Vec3 SaveTimePlaytimeScale = new Vec3(1.5f, 1.5f, 1f);
            KL_Script.TextSetText(SaveTimeText, TempSaveInfo.mDate + " " + TempSaveInfo.mTime, SubSubtitleFontSize);
            KL_Script.TransformSetScale(SaveTimeText, ref SaveTimePlaytimeScale);

            string hours;
            string minutes;
            string seconds;
            string msSpace;
            string timePlayedDigits;

            // mTimePlayed is split into hours, minutes, seconds and milliseconds, and each of the
            // first three is padded to two digits. Example: 3723456 gives 1 h, 62 % 60 = 2 min,
            // 3723 % 60 = 3 s and 456 ms, shown as "01:02:03.456". Hours of 100 or more simply get
            // more digits.
            ulong hoursF = TempSaveInfo.mTimePlayed / 3600000;
            ulong minutesF = (TempSaveInfo.mTimePlayed / 60000) % 60;
            ulong secondsF = (TempSaveInfo.mTimePlayed / 1000) % 60;
            ulong millisecondsF = (TempSaveInfo.mTimePlayed) % 1000;
            if (hoursF < 10)
                hours = "0";
            else
                hours = "";
            hours += hoursF.ToString();

            if (minutesF < 10)
                minutes = "0";
            else
                minutes = "";
            minutes += minutesF.ToString();

            if (secondsF < 10)
                seconds = "0";
            else
                seconds = "";
            seconds += secondsF.ToString();

            msSpace = millisecondsF.ToString();

            timePlayedDigits = (hours + ":" + minutes + ":" + seconds + "." + msSpace);

            KL_Script.TextSetText(PlaytimeText, "Playtime: " + timePlayedDigits, SubSubtitleFontSize);
            KL_Script.TransformSetScale(PlaytimeText, ref SaveTimePlaytimeScale);
            KL_Script.TextSetText(ScoreText, "", SubtitleFontSize);
            // The stored score is cast to int and shown against a fixed maximum of 50, for example
            // "12/50".
            int TempScore = (int)TempSaveInfo.mScore;
            int TempMaxScore = 50;
            KL_Script.TextSetText(CollectibleText, TempScore.ToString() + "/" + TempMaxScore.ToString(), SubtitleFontSize);
            // Alpha 1 makes the icon visible with colour (0, 1, 1); the empty-slot branch sets the
            // same colour with alpha 0 to hide it.
            Vec4 SigniflyerIconColor = new Vec4(0, 1, 1, 1);
            KL_Script.SpriteSetColor(SigniflyerIcon, ref SigniflyerIconColor);
        }
        else
        {
            Vec3 InfoScale = new Vec3(1f, 1f, 1f);
            KL_Script.TextSetText(ActText, "", SubtitleFontSize);
            KL_Script.TextSetText(EpisodeText, "No save data", SubtitleFontSize);
            KL_Script.TextSetText(EpisodeNameText, "was found", SubtitleFontSize);
            KL_Script.TextSetText(SaveTimeText, "Start a new", SubtitleFontSize);
            KL_Script.TransformSetScale(SaveTimeText, ref InfoScale);
            KL_Script.TextSetText(PlaytimeText, "adventure?", SubtitleFontSize);
            KL_Script.TransformSetScale(PlaytimeText, ref InfoScale);
            KL_Script.TextSetText(ScoreText, "", SubtitleFontSize);
            KL_Script.TextSetText(CollectibleText, "", SubtitleFontSize);
            Vec4 SigniflyerIconColor = new Vec4(0, 1, 1, 0);
            KL_Script.SpriteSetColor(SigniflyerIcon, ref SigniflyerIconColor);
        }
    }

    /// <summary>
    /// Launches the selected slot. It refreshes the panel, turns off Return, Start and Delete so
    /// they can't be pressed again, sets LoadSequence, plays the start sound and sets the music
    /// manager's fade values.
    /// </summary>
    public void Start()
    {
        DestroyConfirmations();
        UpdateSaveFileInfo();
        KL_Script.ButtonSetActive(SaveFileReturnButton, false);
        KL_Script.ButtonSetActive(StartButton, false);
        KL_Script.ButtonSetActive(DeleteButton, false);
        LoadSequence = true;
        // The start sound plays in the "SFX" group at volume 1.2, and its pitch is then raised to
        // 1.6.
        var Dialogue = KL_Script.SoundPlay("(GameStart)Designed, Riser, Transition, Build Up, Charge Up, Eerie, Futuristic, Scifi 03 SND101049", "SFX", false, 1.2f);
        Dialogue.SetPitch(1.6f);
        // Sets two static fields on MusicManager: a fade multiplier of 0.25 and its leaving flag.
        MusicManager.fadeMultiplier = 0.25f;
        MusicManager.leaving = true;
    }

    /// <summary>
    /// Same build-once scheme as the quit dialog, but over the save-file section: the message has
    /// three lines and YES leads to Delete.
    /// </summary>
    public void InstantiateDeleteConfirmation()
    {
        DestroyConfirmations();
        if (DeleteConf[0] == System.IntPtr.Zero)
        {
            KL_Script.SoundPlay("jingles_NES06", "UISFX", false, 0.4f);

            DeleteConf[0] = KL_Script.CreateEntity("PauseMenuBG", "Pause Menu");
            // BG and FG share one centre, SaveFilePos. The labels sit 95, 35 and -25 units above
            // it (60 apart), and the buttons sit 110 below it at ±100 on x.
            Vec3 DeleteConfPos = new Vec3(1920, -3000, 0f);
            KL_Script.TransformSetPosition(DeleteConf[0], ref DeleteConfPos);
            Vec3 DeleteConfBGScale = new Vec3(14, 6, 1);
            KL_Script.TransformSetScale(DeleteConf[0], ref DeleteConfBGScale);
            int DeleteConfBGLayer = RenderLayer + 4;
            KL_Script.SpriteSetLayer(DeleteConf[0], ref DeleteConfBGLayer);

            DeleteConf[1] = KL_Script.CreateEntity("PauseMenuFG", "Pause Menu");
            KL_Script.TransformSetPosition(DeleteConf[1], ref DeleteConfPos);
            Vec3 DeleteConfFGScale = new Vec3(13.5f, 5.5f, 1);
            KL_Script.TransformSetScale(DeleteConf[1], ref DeleteConfFGScale);
            int DeleteConfFGLayer = RenderLayer + 5;
            KL_Script.SpriteSetLayer(DeleteConf[1], ref DeleteConfFGLayer);

            DeleteConf[2] = KL_Script.CreateEntity("SubtitleText", "Pause Menu");
            Vec3 DeleteLabelAPos = new Vec3(1920f, -2905f, 0f);
            KL_Script.TransformSetPosition(DeleteConf[2], ref DeleteLabelAPos);
            Vec3 DeleteLabelAScale = new Vec3(1.5f, 1.5f, 1);
            KL_Script.TransformSetScale(DeleteConf[2], ref DeleteLabelAScale);
            KL_Script.TransformSetRotation(DeleteConf[2], 0f);
            int DeleteLabelALayer = RenderLayer + 6;
            KL_Script.SpriteSetLayer(DeleteConf[2], ref DeleteLabelALayer);
            KL_Script.TextSetText(DeleteConf[2], "Are you sure you want", SubSubtitleFontSize);

            DeleteConf[3] = KL_Script.CreateEntity("SubtitleText", "Pause Menu");
            Vec3 DeleteLabelBPos = new Vec3(1920f, -2965f, 0f);
            KL_Script.TransformSetPosition(DeleteConf[3], ref DeleteLabelBPos);
            Vec3 DeleteLabelBScale = new Vec3(1.5f, 1.5f, 1);
            KL_Script.TransformSetScale(DeleteConf[3], ref DeleteLabelBScale);
            KL_Script.TransformSetRotation(DeleteConf[3], 0f);
            int DeleteLabelBLayer = RenderLayer + 6;
            KL_Script.SpriteSetLayer(DeleteConf[3], ref DeleteLabelBLayer);
            KL_Script.TextSetText(DeleteConf[3], "to delete this save file?", SubSubtitleFontSize);

            DeleteConf[4] = KL_Script.CreateEntity("SubtitleText", "Pause Menu");
            Vec3 DeleteLabelCPos = new Vec3(1920f, -3025f, 0f);
            KL_Script.TransformSetPosition(DeleteConf[4], ref DeleteLabelCPos);
            Vec3 DeleteLabelCScale = new Vec3(1.5f, 1.5f, 1);
            KL_Script.TransformSetScale(DeleteConf[4], ref DeleteLabelCScale);
            KL_Script.TransformSetRotation(DeleteConf[4], 0f);
            int DeleteLabelCLayer = RenderLayer + 6;
            KL_Script.SpriteSetLayer(DeleteConf[4], ref DeleteLabelCLayer);
            KL_Script.TextSetText(DeleteConf[4], "This will reload the game.", SubSubtitleFontSize);

            DeleteConf[5] = KL_Script.CreateEntity("Button", "Pause Menu");
            Vec3 DeleteYesPos = new Vec3(1820f, -3110f, 0f);
            KL_Script.TransformSetPosition(DeleteConf[5], ref DeleteYesPos);
            Vec3 DeleteYesScale = new Vec3(1, 1, 1);
            KL_Script.TransformSetScale(DeleteConf[5], ref DeleteYesScale);
            int DeleteYesLayer = RenderLayer + 6;
            KL_Script.SpriteSetLayer(DeleteConf[5], ref DeleteYesLayer);
            KL_Script.TextSetText(DeleteConf[5], "YES", SubtitleFontSize);
            // Only the YES button (slot 5) reaches Delete; NO (slot 6) calls DestroyConfirmations.
            DeleteFunc = Delete;
            KL_Script.ButtonAddListener(DeleteConf[5], Marshal.GetFunctionPointerForDelegate<ButtonListenerDelegate>(DeleteFunc));

            DeleteConf[6] = KL_Script.CreateEntity("Button", "Pause Menu");
            Vec3 DeleteNoPos = new Vec3(2020f, -3110f, 0f);
            KL_Script.TransformSetPosition(DeleteConf[6], ref DeleteNoPos);
            Vec3 DeleteNoScale = new Vec3(1, 1, 1);
            KL_Script.TransformSetScale(DeleteConf[6], ref DeleteNoScale);
            int DeleteNoLayer = RenderLayer + 6;
            KL_Script.SpriteSetLayer(DeleteConf[6], ref DeleteNoLayer);
            KL_Script.TextSetText(DeleteConf[6], "NO", SubtitleFontSize);
            DestroyDeleteConfFunc = DestroyConfirmations;
            KL_Script.ButtonAddListener(DeleteConf[6], Marshal.GetFunctionPointerForDelegate<ButtonListenerDelegate>(DestroyDeleteConfFunc));
        }
    }

    /// <summary>
    /// Deletes the selected slot's save and then reloads the "MainMenu" scene by name.
    /// </summary>
    public void Delete()
    {
        KL_Script.DeleteSave(SelectedSaveFile);
        KL_Script.SetSceneByName("MainMenu");
    }

    public void ActivateSaveFileButtons()
    {
        KL_Script.ButtonSetActive(SaveFileButton1, true);
        KL_Script.ButtonSetActive(SaveFileButton2, true);
        KL_Script.ButtonSetActive(SaveFileButton3, true);
    }

    /// <summary>
    /// Called before the section switch in each SaveFileN method, so a slot can't be picked again
    /// while its details are showing.
    /// </summary>
    public void DeactivateSaveFileButtons()
    {
        KL_Script.ButtonSetActive(SaveFileButton1, false);
        KL_Script.ButtonSetActive(SaveFileButton2, false);
        KL_Script.ButtonSetActive(SaveFileButton3, false);
    }

    /// <summary>
    /// Reached only through the YES button of the quit dialog.
    /// </summary>
    public void QuitGame()
    {
        KL_Script.WindowForceClose();
    }

    /// <summary>
    /// Adds the two vectors one component at a time.
    /// </summary>
    public Vec3 AddVecThrees(Vec3 a, Vec3 b)
    {
        float ax = a.x + b.x;
        float ay = a.y + b.y;
        float az = a.z + b.z;
        return new Vec3(ax, ay, az);

    }

    /// <summary>
    /// Moves an entity from its current position a fraction dt of the way toward EndPos, with no
    /// clamping. Example: y 0, target -3000, dt 0.1 gives -300; called each frame, the steps shrink
    /// as the entity nears the target.
    /// </summary>
    public void MoveAnim(nint Entity, Vec3 EndPos, float dt)
    {
        Vec3 EntityPos;
        KL_Script.TransformGetPosition(Entity, out EntityPos);
        Vec3 StartPos = EntityPos;
        Vec3 TargetPos = EndPos;
        // The entity's current position is the start point, so repeated calls approach the target
        // step by step instead of following a fixed path.
        Vec3 NewPos = LerpPosition(StartPos, TargetPos, dt);
        KL_Script.TransformSetPosition(Entity, ref NewPos);
    }

    /// <summary>
    /// Applies Lerp to x, y and z separately with the same t.
    /// </summary>
    public Vec3 LerpPosition(Vec3 startPos, Vec3 endPos, float t)
    {
        float x = Lerp(startPos.x, endPos.x, t);
        float y = Lerp(startPos.y, endPos.y, t);
        float z = Lerp(startPos.z, endPos.z, t);

        return new Vec3(x, y, z);
    }

    /// <summary>
    /// Straight-line blend: t 0 returns a and t 1 returns b. Example: a 10, b 20, t 0.25 gives
    /// 12.5. Values of t outside 0–1 give points beyond a or b.
    /// </summary>
    public float Lerp(float a, float b, float t)
    {
        return a + (b - a) * t;
    }

    public override void Exit()
    {
    }
}
