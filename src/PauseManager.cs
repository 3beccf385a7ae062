/*
 * Runs the in-game pause menu. When the window loses focus, it freezes time, pauses the BGM and
 * SFX sound groups and builds the menu entities around the camera position. Each panel is a list
 * of entity handles, and a build method checks slot 0 for IntPtr.Zero to decide whether that panel
 * still needs building. Buttons and sliders call back into this class through function pointers
 * made from delegate fields. They open the options or controls panel, show a yes/no confirmation
 * for restart, main menu or quit, or change fullscreen, volumes and the shared speedrun flag.
 * Startup must run first, because it gives every list its fixed length.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;


partial class PauseManager : KL_Script {

    /// <summary>
    /// Time scale captured by Startup and again by each Pause just before Pause forces it to 0.
    /// Exit and MainMenu write it back, while Unpause does not read it and sets 1.0 directly.
    /// </summary>
    float RecordedTimeScale;

    /// <summary>
    /// Static, so every PauseManager and any other code share one flag. Pause sets it true; Startup
    /// and Unpause set it false.
    /// </summary>
    public static bool paused;
    /// <summary>
    /// Speedrun timer setting held as an int. SRToggle and the options label treat exactly 1 as on
    /// and any other value as off. It is static and shared; Save writes it and Deserialize loads it
    /// under the key "Speedrun".
    /// </summary>
    public static int Speedrun;

    public bool OptionsMenuInstantiated = false;
    /// <summary>
    /// Fullscreen state cached from the window each time the options panel is built, then flipped
    /// by Toggle without asking the window again. The ON/OFF label on the options button follows
    /// this cached value.
    /// </summary>
    private bool IsFullscreen;

    /// <summary>
    /// Every listener delegate is kept in a field because Marshal.GetFunctionPointerForDelegate
    /// does not keep the delegate alive. The pointer handed to native code stays valid only while
    /// the delegate object is reachable from managed code.
    /// </summary>
    private ButtonListenerDelegate UnpauseFunc;
    private ButtonListenerDelegate RestartFunc;
    private ButtonListenerDelegate OptionsMenuFunc;
    private ButtonListenerDelegate ControlsMenuFunc;
    private ButtonListenerDelegate MainMenuFunc;
    private ButtonListenerDelegate QuitFunc;
    private ButtonListenerDelegate DestroyRestartConfFunc;
    private ButtonListenerDelegate ToggleFunc;
    private ButtonListenerDelegate SpeedrunToggleFunc;
    private ButtonListenerDelegate DestroyMainMenuConfFunc;
    private ButtonListenerDelegate DestroyQuitConfFunc;
    private ButtonListenerDelegate RestartConfFunc;
    private ButtonListenerDelegate MainMenuConfFunc;
    private ButtonListenerDelegate QuitConfFunc;

    /// <summary>
    /// Slider callbacks receive the slider's float value. Each one applies it to one or two sound
    /// groups and rewrites its numeric readout in the options panel.
    /// </summary>
    private SliderListenerDelegate MasterVolumeFunc;
    private SliderListenerDelegate BGMVolumeFunc;
    private SliderListenerDelegate SFXVolumeFunc;

    /// <summary>
    /// Base sprite layer for everything built here. The pause menu uses 200 to 203, and the
    /// options, controls and confirmation panels use 204 to 207 so they draw above it. The options
    /// sliders sit at 207, over their tracks at 206.
    /// </summary>
    private int RenderLayer = 200;
    /// <summary>
    /// Offset added to every menu position through AddVecThrees. Pause sets it to the camera
    /// position, so a camera at (1000, 200, 0) puts the stats panel centre, built at (600, 0, 1),
    /// at (1600, 200, 1).
    /// </summary>
    public Vec3 InstPos = new Vec3(0, 0, 0);

    /// <summary>
    /// Titles use 60, buttons and stats text use 40, and option, confirmation and controls labels
    /// use 20.
    /// </summary>
    public int TitleFontSize = 60;
    public int SubtitleFontSize = 40;
    public int SubSubtitleFontSize = 20;

    /// <summary>
    /// One handle list per panel. Startup adds the named fields below in order, which fixes each
    /// list's length: 16 here, then 6, 20, 9, 6 and 6. Every slot starts at IntPtr.Zero. After
    /// that, the code reads and writes list slots by index only, and nothing here writes the named
    /// fields again. What a slot holds is set by its build method, not by the field name added at
    /// that position.
    /// </summary>
    public List<IntPtr> PauseMenu = new List<IntPtr>();
    public IntPtr PauseMenuBG = IntPtr.Zero;
    public IntPtr PauseMenuFG = IntPtr.Zero;
    public IntPtr PauseMenuPanel = IntPtr.Zero;
    public IntPtr PauseMenuLabel = IntPtr.Zero;
    public IntPtr ResumeButton = IntPtr.Zero;
    public IntPtr RestartButton = IntPtr.Zero;
    public IntPtr OptionsMenuButton = IntPtr.Zero;
    public IntPtr ControlsMenuButton = IntPtr.Zero;
    public IntPtr MainMenuButton = IntPtr.Zero;
    public IntPtr QuitButton = IntPtr.Zero;

    public IntPtr StatsSubmenuBG = IntPtr.Zero;
    public IntPtr StatsSubmenuFG = IntPtr.Zero;
    public IntPtr StatsSubmenuLabel = IntPtr.Zero;
    public IntPtr StatsTime = IntPtr.Zero;
    public IntPtr StatsScore = IntPtr.Zero;
    public IntPtr SigniflyerIcon = IntPtr.Zero;

    public List<IntPtr> RestartConf = new List<IntPtr>();
    public IntPtr RestartConfBG = IntPtr.Zero;
    public IntPtr RestartConfFG = IntPtr.Zero;
    public IntPtr RestartLabelA = IntPtr.Zero;
    public IntPtr RestartLabelB = IntPtr.Zero;
    public IntPtr RestartYesButton = IntPtr.Zero;
    public IntPtr RestartNoButton = IntPtr.Zero;

    public List<IntPtr> OptionsMenu = new List<IntPtr>();
    public IntPtr OptionsMenuPanel = IntPtr.Zero;
    public IntPtr OptionsMenuLabel = IntPtr.Zero;
    public IntPtr ReturnButton = IntPtr.Zero;
    public IntPtr FullscreenLabel = IntPtr.Zero;
    public IntPtr FullscreenToggle = IntPtr.Zero;
    public IntPtr MasterVolLabel = IntPtr.Zero;
    public IntPtr MasterVolSlider = IntPtr.Zero;
    public IntPtr MasterVolSliderBG = IntPtr.Zero;
    public IntPtr MasterVolNumber = IntPtr.Zero;
    public IntPtr BGMVolLabel = IntPtr.Zero;
    public IntPtr BGMVolSlider = IntPtr.Zero;
    public IntPtr BGMVolSliderBG = IntPtr.Zero;
    public IntPtr BGMVolNumber = IntPtr.Zero;
    public IntPtr SFXVolLabel = IntPtr.Zero;
    public IntPtr SFXVolSlider = IntPtr.Zero;
    public IntPtr SFXVolSliderBG = IntPtr.Zero;
    public IntPtr SFXVolNumber = IntPtr.Zero;
    public IntPtr KeybindsLabel = IntPtr.Zero;
    public IntPtr SpeedrunLabel = IntPtr.Zero;
    public IntPtr SpeedrunToggle = IntPtr.Zero;

    public List<IntPtr> ControlsMenu = new List<IntPtr>();
    public IntPtr ControlsMenuBG = IntPtr.Zero;
    public IntPtr ControlsMenuFG = IntPtr.Zero;
    public IntPtr ControlsMenuLabel = IntPtr.Zero;
    public IntPtr ControlsTextA = IntPtr.Zero;
    public IntPtr ControlsTextB = IntPtr.Zero;
    public IntPtr ControlsTextC = IntPtr.Zero;
    public IntPtr ControlsTextD = IntPtr.Zero;
    public IntPtr ControlsTextE = IntPtr.Zero;
    public IntPtr ControlsTextF = IntPtr.Zero;

    public List<IntPtr> MainMenuConf = new List<IntPtr>();
    public IntPtr MainMenuConfBG = IntPtr.Zero;
    public IntPtr MainMenuConfFG = IntPtr.Zero;
    public IntPtr MainMenuLabelA = IntPtr.Zero;
    public IntPtr MainMenuLabelB = IntPtr.Zero;
    public IntPtr MainMenuYesButton = IntPtr.Zero;
    public IntPtr MainMenuNoButton = IntPtr.Zero;

    public List<IntPtr> QuitConf = new List<IntPtr>();
    public IntPtr QuitConfBG = IntPtr.Zero;
    public IntPtr QuitConfFG = IntPtr.Zero;
    public IntPtr QuitLabelA = IntPtr.Zero;
    public IntPtr QuitLabelB = IntPtr.Zero;
    public IntPtr QuitYesButton = IntPtr.Zero;
    public IntPtr QuitNoButton = IntPtr.Zero;

    /// <summary>
    /// Kept in a field for the same lifetime reason as the button delegates, since Startup
    /// registers its pointer as the window focus listener.
    /// </summary>
    private EventListenerDelegate<KL_WindowFocusEvent> focusdel;

    /// <summary>
    /// Must run before any menu is built, because the build methods index straight into the lists
    /// and an empty list throws ArgumentOutOfRangeException on the first slot access. It also
    /// clears the shared paused flag and records the starting time scale that Exit restores.
    /// </summary>
    public override void Startup(IntPtr parent) {

        paused = false;

        Parent = parent;
        RecordedTimeScale = GetTimeScale();

        // The order of these Add calls fixes the index each build method writes to. Removing one
        // shortens the list, and a later write to the last slot would then go out of range.
        PauseMenu.Add(PauseMenuBG);
        PauseMenu.Add(PauseMenuFG);
        PauseMenu.Add(PauseMenuPanel);
        PauseMenu.Add(PauseMenuLabel);
        PauseMenu.Add(ResumeButton);
        PauseMenu.Add(RestartButton);
        PauseMenu.Add(OptionsMenuButton);
        PauseMenu.Add(ControlsMenuButton);
        PauseMenu.Add(MainMenuButton);
        PauseMenu.Add(QuitButton);
        PauseMenu.Add(StatsSubmenuBG);
        PauseMenu.Add(StatsSubmenuFG);
        PauseMenu.Add(StatsSubmenuLabel);
        PauseMenu.Add(StatsTime);
        PauseMenu.Add(StatsScore);
        PauseMenu.Add(SigniflyerIcon);

        RestartConf.Add(RestartConfBG);
        RestartConf.Add(RestartConfFG);
        RestartConf.Add(RestartLabelA);
        RestartConf.Add(RestartLabelB);
        RestartConf.Add(RestartYesButton);
        RestartConf.Add(RestartNoButton);

        OptionsMenu.Add(OptionsMenuPanel);
        OptionsMenu.Add(OptionsMenuLabel);
        OptionsMenu.Add(ReturnButton);
        OptionsMenu.Add(FullscreenLabel);
        OptionsMenu.Add(FullscreenToggle);
        OptionsMenu.Add(MasterVolLabel);
        OptionsMenu.Add(MasterVolSlider);
        OptionsMenu.Add(MasterVolSliderBG);
        OptionsMenu.Add(MasterVolNumber);
        OptionsMenu.Add(BGMVolLabel);
        OptionsMenu.Add(BGMVolSlider);
        OptionsMenu.Add(BGMVolSliderBG);
        OptionsMenu.Add(BGMVolNumber);
        OptionsMenu.Add(SFXVolLabel);
        OptionsMenu.Add(SFXVolSlider);
        OptionsMenu.Add(SFXVolSliderBG);
        OptionsMenu.Add(SFXVolNumber);
        OptionsMenu.Add(KeybindsLabel);
        OptionsMenu.Add(SpeedrunLabel);
        OptionsMenu.Add(SpeedrunToggle);

        ControlsMenu.Add(ControlsMenuBG);
        ControlsMenu.Add(ControlsMenuFG);
        ControlsMenu.Add(ControlsMenuLabel);
        ControlsMenu.Add(ControlsTextA);
        ControlsMenu.Add(ControlsTextB);
        ControlsMenu.Add(ControlsTextC);
        ControlsMenu.Add(ControlsTextD);
        ControlsMenu.Add(ControlsTextE);
        ControlsMenu.Add(ControlsTextF);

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

        // The delegate is stored in focusdel before its pointer is taken, so it stays reachable
        // for as long as the listener stays registered on Parent.
        focusdel = WindowFocusEvent;

        AddEventListener(Parent, Marshal.GetFunctionPointerForDelegate(focusdel), EventType.WindowFocus);

    }

    /// <summary>
    /// Pauses only when all three conditions hold: the window lost focus (Focused is 0), PauseMenu
    /// slot 0 is zero so no pause menu is built, and time scale is not already 0. Regaining focus
    /// does nothing here; only Unpause, or a method that calls it, lifts the pause.
    /// </summary>
    public void WindowFocusEvent(KL_WindowFocusEvent FocusEvent) {
        float TimeScale = GetTimeScale();
        if (FocusEvent.Focused == 0 && PauseMenu[0] == IntPtr.Zero && GetTimeScale() != 0) {
            Pause();
            return;
        }
    }

    /// <summary>
    /// Records the current time scale before zeroing it, so Exit and MainMenu have a value to write
    /// back. Only the BGM and SFX groups are paused. The UISFX group, which the menu jingles play
    /// on, is not touched by these calls.
    /// </summary>
    public void Pause() {
        paused = true;

        RecordedTimeScale = GetTimeScale();

        SetTimeScale(0.0f);
        SoundGroupSetPaused("BGM", true);
        SoundGroupSetPaused("SFX", true);

        // Read before building, because every entity position in the menu is offset by InstPos.
        InstPos = CameraGetPos();

        InstantiatePauseMenu();
    }

    public void Unpause() {
        paused = false;
        DestroyPauseMenu();
        DestroySubmenus();
        DestroyConfirmations();

        SoundGroupSetPaused("BGM", false);
        SoundGroupSetPaused("SFX", false);
        SetTimeScale(1.0f);
    }

    /// <summary>
    /// Builds 16 entities into PauseMenu slots 0 to 15. These are a fade at layer 200, and a left
    /// column at x -650 with a title and six buttons spaced 100 apart from y 200 down to -300.
    /// There is also a stats panel at x 600 showing play time and score. Every slot is written with
    /// no check on slot 0; the check against a second build is the one in WindowFocusEvent.
    /// </summary>
    public void InstantiatePauseMenu() {

        SoundPlay("jingles_NES09", "UISFX", false, 0.25f);

        // Slot 0 is written first, and it is the slot WindowFocusEvent tests to decide whether the
        // menu is showing.
        PauseMenu[0] = CreateEntity("PauseMenuFade", "Pause Menu");
        Vec3 Pos = new Vec3(0, 0, 0);
        Pos = AddVecThrees(Pos, InstPos);
        TransformSetPosition(PauseMenu[0], ref Pos);
        Vec3 Scale = new Vec3(30, 17, 1);
        TransformSetScale(PauseMenu[0], ref Scale);
        // A fresh local is passed by ref for each call, so nothing SpriteSetLayer does to its
        // argument can change RenderLayer itself.
        int RL0 = RenderLayer;
        SpriteSetLayer(PauseMenu[0], ref RL0);
        // The background and foreground pairs in this file always differ by 0.5 in x and y scale,
        // with the foreground one layer higher. The foreground therefore sits inside the
        // background and leaves it showing as a border.
        PauseMenu[1] = CreateEntity("PauseMenuBG", "Pause Menu");
        Pos = new Vec3(-650, 0, 0);
        Pos = AddVecThrees(Pos, InstPos);
        TransformSetPosition(PauseMenu[1], ref Pos);
        Scale = new Vec3(8, 14, 1);
        TransformSetScale(PauseMenu[1], ref Scale);
        int RL1 = RenderLayer + 1;
        SpriteSetLayer(PauseMenu[1], ref RL1);
        PauseMenu[2] = CreateEntity("PauseMenuFG", "Pause Menu");
        Pos = new Vec3(-650, 0, 1);
        Pos = AddVecThrees(Pos, InstPos);
        TransformSetPosition(PauseMenu[2], ref Pos);
        Scale = new Vec3(7.5f, 13.5f, 1);
        TransformSetScale(PauseMenu[2], ref Scale);
        int RL2 = RenderLayer + 2;
        SpriteSetLayer(PauseMenu[2], ref RL2);
        PauseMenu[3] = CreateEntity("TitleText", "Pause Menu");
        Pos = new Vec3(-650, 300, 1);
        Pos = AddVecThrees(Pos, InstPos);
        TransformSetPosition(PauseMenu[3], ref Pos);
        float Rot = 0;
        TransformSetRotation(PauseMenu[3], Rot);
        int RL3 = RenderLayer + 3;
        SpriteSetLayer(PauseMenu[3], ref RL3);
        TextSetText(PauseMenu[3], "PAUSED", TitleFontSize);
        PauseMenu[4] = CreateEntity("Button", "Pause Menu");
        Pos = new Vec3(-650, 200, 1);
        Pos = AddVecThrees(Pos, InstPos);
        TransformSetPosition(PauseMenu[4], ref Pos);
        Scale = new Vec3(1, 1, 1);
        TransformSetScale(PauseMenu[4], ref Scale);
        int RL4 = RenderLayer + 3;
        SpriteSetLayer(PauseMenu[4], ref RL4);
        TextSetText(PauseMenu[4], "Resume", SubtitleFontSize);
        UnpauseFunc = Unpause;
        // Resume calls Unpause directly, with no confirmation step.
        ButtonAddListener(PauseMenu[4], Marshal.GetFunctionPointerForDelegate(UnpauseFunc));
        PauseMenu[5] = CreateEntity("Button", "Pause Menu");
        Pos = new Vec3(-650, 100, 1);
        Pos = AddVecThrees(Pos, InstPos);
        TransformSetPosition(PauseMenu[5], ref Pos);
        Scale = new Vec3(1, 1, 1);
        TransformSetScale(PauseMenu[5], ref Scale);
        int RL5 = RenderLayer + 3;
        SpriteSetLayer(PauseMenu[5], ref RL5);
        TextSetText(PauseMenu[5], "Restart", SubtitleFontSize);
        // Each button that opens a confirmation keeps its own delegate field, apart from the one
        // its YES button uses, so neither delegate is collected while native code holds it.
        RestartConfFunc = InstantiateRestartConfirmation;
        ButtonAddListener(PauseMenu[5], Marshal.GetFunctionPointerForDelegate(RestartConfFunc));
        PauseMenu[6] = CreateEntity("Button", "Pause Menu");
        Pos = new Vec3(-650, 0, 1);
        Pos = AddVecThrees(Pos, InstPos);
        TransformSetPosition(PauseMenu[6], ref Pos);
        Scale = new Vec3(1, 1, 1);
        TransformSetScale(PauseMenu[6], ref Scale);
        int RL6 = RenderLayer + 3;
        SpriteSetLayer(PauseMenu[6], ref RL6);
        TextSetText(PauseMenu[6], "Options", SubtitleFontSize);
        OptionsMenuFunc = InstantiateOptionsMenu;
        ButtonAddListener(PauseMenu[6], Marshal.GetFunctionPointerForDelegate(OptionsMenuFunc));
        PauseMenu[7] = CreateEntity("Button", "Pause Menu");
        Pos = new Vec3(-650, -100, 1);
        Pos = AddVecThrees(Pos, InstPos);
        TransformSetPosition(PauseMenu[7], ref Pos);
        Scale = new Vec3(1, 1, 1);
        TransformSetScale(PauseMenu[7], ref Scale);
        int RL7 = RenderLayer + 3;
        SpriteSetLayer(PauseMenu[7], ref RL7);
        TextSetText(PauseMenu[7], "Controls", SubtitleFontSize);
        ControlsMenuFunc = InstantiateControlsMenu;
        ButtonAddListener(PauseMenu[7], Marshal.GetFunctionPointerForDelegate(ControlsMenuFunc));
        PauseMenu[8] = CreateEntity("Button", "Pause Menu");
        Pos = new Vec3(-650, -200, 1);
        Pos = AddVecThrees(Pos, InstPos);
        TransformSetPosition(PauseMenu[8], ref Pos);
        Scale = new Vec3(1, 1, 1);
        TransformSetScale(PauseMenu[8], ref Scale);
        int RL8 = RenderLayer + 3;
        SpriteSetLayer(PauseMenu[8], ref RL8);
        TextSetText(PauseMenu[8], "Main Menu", SubtitleFontSize);
        MainMenuConfFunc = InstantiateMainMenuConfirmation;
        ButtonAddListener(PauseMenu[8], Marshal.GetFunctionPointerForDelegate(MainMenuConfFunc));
        PauseMenu[9] = CreateEntity("Button", "Pause Menu");
        Pos = new Vec3(-650, -300, 1);
        Pos = AddVecThrees(Pos, InstPos);
        TransformSetPosition(PauseMenu[9], ref Pos);
        Scale = new Vec3(1, 1, 1);
        TransformSetScale(PauseMenu[9], ref Scale);
        int RL9 = RenderLayer + 3;
        SpriteSetLayer(PauseMenu[9], ref RL9);
        TextSetText(PauseMenu[9], "Quit", SubtitleFontSize);
        QuitConfFunc = InstantiateQuitConfirmation;
        ButtonAddListener(PauseMenu[9], Marshal.GetFunctionPointerForDelegate(QuitConfFunc));
        // The right-hand stats panel is 10 by 14 with its foreground at 9.5 by 13.5. The options
        // and controls panels are later built at this same (600, 0) spot on higher layers, so they
        // cover it.
        PauseMenu[10] = CreateEntity("PauseMenuBG", "Pause Menu");
        Pos = new Vec3(600, 0, 1);
        Pos = AddVecThrees(Pos, InstPos);
        TransformSetPosition(PauseMenu[10], ref Pos);
        Scale = new Vec3(10, 14, 1);
        TransformSetScale(PauseMenu[10], ref Scale);
        int RL10 = RenderLayer + 1;
        SpriteSetLayer(PauseMenu[10], ref RL10);
        PauseMenu[11] = CreateEntity("PauseMenuFG", "Pause Menu");
        Pos = new Vec3(600, 0, 1);
        Pos = AddVecThrees(Pos, InstPos);
        TransformSetPosition(PauseMenu[11], ref Pos);
        Scale = new Vec3(9.5f, 13.5f, 1);
        TransformSetScale(PauseMenu[11], ref Scale);
        int RL11 = RenderLayer + 2;
        SpriteSetLayer(PauseMenu[11], ref RL11);
        PauseMenu[12] = CreateEntity("TitleText", "Pause Menu");
        Pos = new Vec3(600, 275, 1);
        Pos = AddVecThrees(Pos, InstPos);
        TransformSetPosition(PauseMenu[12], ref Pos);
        Rot = 0;
        TransformSetRotation(PauseMenu[12], Rot);
        int RL12 = RenderLayer + 3;
        SpriteSetLayer(PauseMenu[12], ref RL12);
        TextSetText(PauseMenu[12], "STATS", TitleFontSize);
        PauseMenu[13] = CreateEntity("SubtitleText", "Pause Menu");
        Pos = new Vec3(600, 25, 1);
        Pos = AddVecThrees(Pos, InstPos);
        TransformSetPosition(PauseMenu[13], ref Pos);
        Rot = 0;
        TransformSetRotation(PauseMenu[13], Rot);
        int RL13 = RenderLayer + 3;
        SpriteSetLayer(PauseMenu[13], ref RL13);
        // Play time is taken as milliseconds and split into fields. For example, 3,723,045 ms
        // gives hours 1 → "01", minutes 62 % 60 = 2 → "02", seconds 3723 % 60 = 3 → "03". Hours
        // are not wrapped, so 100 or more hours print all their digits.
        ulong TotalTimeAsTime = SaveGetPlayTime();
        string HoursFinal = (TotalTimeAsTime / (60 * 60 * 1000) < 10 ? "0" : "") + (TotalTimeAsTime / (60 * 60 * 1000)).ToString();
        string MinutesFinal = ((TotalTimeAsTime / (60 * 1000)) % 60 < 10 ? "0" : "") + ((TotalTimeAsTime / (60 * 1000)) % 60);
        string SecondsFinal = ((TotalTimeAsTime / 1000) % 60 < 10 ? "0" : "") + ((TotalTimeAsTime / 1000) % 60);
        // Milliseconds get up to two leading zeros from the two checks below: 45 becomes "045" and
        // 5 becomes "005". With the example above, FinalTime reads "01:02:03.045".
        string MillisecondsFinal = (TotalTimeAsTime % 1000).ToString();
        MillisecondsFinal = (TotalTimeAsTime % 1000 < 100 ? "0" : "") + MillisecondsFinal;
        MillisecondsFinal = (TotalTimeAsTime % 1000 < 10 ? "0" : "") + MillisecondsFinal;
        string FinalTime = HoursFinal + ":" + MinutesFinal + ":" + SecondsFinal + "." + MillisecondsFinal;
        TextSetText(PauseMenu[13], FinalTime, SubtitleFontSize);
        PauseMenu[14] = CreateEntity("SubtitleText", "Pause Menu");
        Pos = new Vec3(600 + 27.5f, -25 - 100, 1);
        Pos = AddVecThrees(Pos, InstPos);
        TransformSetPosition(PauseMenu[14], ref Pos);
        Rot = 0;
        TransformSetRotation(PauseMenu[14], Rot);
        int RL14 = RenderLayer + 3;
        SpriteSetLayer(PauseMenu[14], ref RL14);
        // The score of the current save is cast to int and shown against a fixed maximum of 50,
        // for example "37/50". The score text sits 27.5 right of the panel centre and the icon
        // 117.5 left of it, both at y -125.
        int CurrentSnowflakes = (int)GetSaveInfo(GetCurrentSave()).mScore;
        int MaxSnowflakes = 50;
        TextSetText(PauseMenu[14], CurrentSnowflakes.ToString() + "/" + MaxSnowflakes.ToString(), SubtitleFontSize);
        PauseMenu[15] = CreateEntity("SigniflyerIcon", "Pause Menu");
        Pos = new Vec3(600 - 117.5f, -25 - 100, 1);
        Pos = AddVecThrees(Pos, InstPos);
        TransformSetPosition(PauseMenu[15], ref Pos);
        int RL15 = RenderLayer + 3;
        SpriteSetLayer(PauseMenu[15], ref RL15);
    }

    /// <summary>
    /// Plays a jingle and clears any open submenu and confirmation. It then builds a six-entity
    /// yes/no dialog centred at x -55 on layers 204 to 206, but only while RestartConf slot 0 is
    /// zero. The main menu and quit confirmations reuse this exact layout; only the second text
    /// line and the YES action differ.
    /// </summary>
    public void InstantiateRestartConfirmation() {
        SoundPlay("jingles_NES06", "UISFX", false, 0.25f);
        DestroySubmenus();
        DestroyConfirmations();
        // Slot 0 is the built marker for the whole dialog. All six slots are filled together
        // inside this block, so the dialog is either fully built or not built at all.
        if (RestartConf[0] == IntPtr.Zero) {
            RestartConf[0] = CreateEntity("PauseMenuBG", "Pause Menu");
            Vec3 Pos = new Vec3(-55, 0, 0);
            Pos = AddVecThrees(Pos, InstPos);
            TransformSetPosition(RestartConf[0], ref Pos);
            Vec3 Scale = new Vec3(9, 4, 1);
            TransformSetScale(RestartConf[0], ref Scale);
            int RL0 = RenderLayer + 4;
            SpriteSetLayer(RestartConf[0], ref RL0);
            RestartConf[1] = CreateEntity("PauseMenuFG", "Pause Menu");
            Pos = new Vec3(-55, 0, 0);
            Pos = AddVecThrees(Pos, InstPos);
            TransformSetPosition(RestartConf[1], ref Pos);
            Scale = new Vec3(8.5f, 3.5f, 1);
            TransformSetScale(RestartConf[1], ref Scale);
            int RL1 = RenderLayer + 5;
            SpriteSetLayer(RestartConf[1], ref RL1);
            RestartConf[2] = CreateEntity("SubtitleText", "Pause Menu");
            Pos = new Vec3(-55, 60, 1);
            Pos = AddVecThrees(Pos, InstPos);
            TransformSetPosition(RestartConf[2], ref Pos);
            Scale = new Vec3(1.5f, 1.5f, 1);
            TransformSetScale(RestartConf[2], ref Scale);
            float Rot = 0;
            TransformSetRotation(RestartConf[2], Rot);
            int RL2 = RenderLayer + 6;
            SpriteSetLayer(RestartConf[2], ref RL2);
            TextSetText(RestartConf[2], "Are you sure you", SubSubtitleFontSize);
            RestartConf[3] = CreateEntity("SubtitleText", "Pause Menu");
            Pos = new Vec3(-55, 10, 1);
            Pos = AddVecThrees(Pos, InstPos);
            TransformSetPosition(RestartConf[3], ref Pos);
            Scale = new Vec3(1.5f, 1.5f, 1);
            TransformSetScale(RestartConf[3], ref Scale);
            Rot = 0;
            TransformSetRotation(RestartConf[3], Rot);
            int RL3 = RenderLayer + 6;
            SpriteSetLayer(RestartConf[3], ref RL3);
            TextSetText(RestartConf[3], "want to restart?", SubSubtitleFontSize);
            // YES sits 100 left of the dialog centre and NO 100 right of it, both 60 below, at
            // layer 206 above the dialog foreground.
            RestartConf[4] = CreateEntity("Button", "Pause Menu");
            Pos = new Vec3(-155, -60, 1);
            Pos = AddVecThrees(Pos, InstPos);
            TransformSetPosition(RestartConf[4], ref Pos);
            Scale = new Vec3(1, 1, 1);
            TransformSetScale(RestartConf[4], ref Scale);
            int RL4 = RenderLayer + 6;
            SpriteSetLayer(RestartConf[4], ref RL4);
            TextSetText(RestartConf[4], "YES", SubtitleFontSize);
            // RestartFunc holds Restart, the action the YES button runs.
            RestartFunc = Restart;
            ButtonAddListener(RestartConf[4], Marshal.GetFunctionPointerForDelegate(RestartFunc));
            RestartConf[5] = CreateEntity("Button", "Pause Menu");
            Pos = new Vec3(45, -60, 1);
            Pos = AddVecThrees(Pos, InstPos);
            TransformSetPosition(RestartConf[5], ref Pos);
            Scale = new Vec3(1, 1, 1);
            TransformSetScale(RestartConf[5], ref Scale);
            int RL5 = RenderLayer + 6;
            SpriteSetLayer(RestartConf[5], ref RL5);
            TextSetText(RestartConf[5], "NO", SubtitleFontSize);
            // NO closes the dialog through DestroyConfirmations and leaves the pause menu open.
            DestroyRestartConfFunc = DestroyConfirmations;
            ButtonAddListener(RestartConf[5], Marshal.GetFunctionPointerForDelegate(DestroyRestartConfFunc));
        }
    }

    /// <summary>
    /// Unpause runs first so the menus are torn down and time scale and sound groups are restored.
    /// Only then is the scene reloaded, by the name GetCurrentSceneName returns.
    /// </summary>
    public void Restart() {
        Unpause();
        string CurrentScene;
        GetCurrentSceneName(out CurrentScene);
        SetSceneByName(CurrentScene);
    }

    /// <summary>
    /// Clears any open submenu or confirmation, then builds the options panel only while slot 0 is
    /// zero. Its slots hold: 0 and 1 the background and foreground, 2 the title, 4 and 5 the
    /// fullscreen label and button, and 18 and 19 the speedrun label and button. Slots 6 to 17 hold
    /// the master, BGM and SFX rows, each as label, slider, track and readout. The callbacks below
    /// rely on these exact indices.
    /// </summary>
    public void InstantiateOptionsMenu() {
        DestroySubmenus();
        DestroyConfirmations();
        if (OptionsMenu[0] == IntPtr.Zero) {
            OptionsMenu[0] = CreateEntity("PauseMenuBG", "Pause Menu");
            Vec3 Pos = new Vec3(600, 0, 1);
            Pos = AddVecThrees(Pos, InstPos);
            TransformSetPosition(OptionsMenu[0], ref Pos);
            Vec3 Scale = new Vec3(10, 14, 1);
            TransformSetScale(OptionsMenu[0], ref Scale);
            int RL0 = RenderLayer + 4;
            SpriteSetLayer(OptionsMenu[0], ref RL0);
            OptionsMenu[1] = CreateEntity("PauseMenuFG", "Pause Menu");
            Pos = new Vec3(600, 0, 1);
            Pos = AddVecThrees(Pos, InstPos);
            TransformSetPosition(OptionsMenu[1], ref Pos);
            Scale = new Vec3(9.5f, 13.5f, 1);
            TransformSetScale(OptionsMenu[1], ref Scale);
            int RL1 = RenderLayer + 5;
            SpriteSetLayer(OptionsMenu[1], ref RL1);
            OptionsMenu[2] = CreateEntity("TitleText", "Pause Menu");
            Pos = new Vec3(600, 335, 1);
            Pos = AddVecThrees(Pos, InstPos);
            TransformSetPosition(OptionsMenu[2], ref Pos);
            float Rot = 0;
            TransformSetRotation(OptionsMenu[2], Rot);
            int RL2 = RenderLayer + 6;
            SpriteSetLayer(OptionsMenu[2], ref RL2);
            TextSetText(OptionsMenu[2], "OPTIONS", TitleFontSize);
            OptionsMenu[4] = CreateEntity("SubtitleText", "Pause Menu");
            Pos = new Vec3(475, 235, 1);
            Pos = AddVecThrees(Pos, InstPos);
            TransformSetPosition(OptionsMenu[4], ref Pos);
            Scale = new Vec3(1.5f, 1.5f, 1);
            TransformSetScale(OptionsMenu[4], ref Scale);
            Rot = 0;
            TransformSetRotation(OptionsMenu[4], Rot);
            int RL4 = RenderLayer + 6;
            SpriteSetLayer(OptionsMenu[4], ref RL4);
            TextSetText(OptionsMenu[4], "Fullscreen", SubSubtitleFontSize);
            OptionsMenu[5] = CreateEntity("OptionsButton", "Pause Menu");
            Pos = new Vec3(825, 235, 1);
            Pos = AddVecThrees(Pos, InstPos);
            TransformSetPosition(OptionsMenu[5], ref Pos);
            Scale = new Vec3(1.5f, 1.5f, 1);
            TransformSetScale(OptionsMenu[5], ref Scale);
            Rot = 0;
            TransformSetRotation(OptionsMenu[5], Rot);
            int RL5 = RenderLayer + 6;
            SpriteSetLayer(OptionsMenu[5], ref RL5);
            // The window's actual fullscreen state is read on every build, so the label starts
            // correct. After this, Toggle works only from the cached IsFullscreen.
            IsFullscreen = WindowGetFullScreen();
            string TextToSetA = "";
            if (IsFullscreen) { TextToSetA = "ON"; }
            else { TextToSetA = "OFF"; }
            TextSetText(OptionsMenu[5], TextToSetA, SubSubtitleFontSize);
            ToggleFunc = Toggle;
            ButtonAddListener(OptionsMenu[5], Marshal.GetFunctionPointerForDelegate(ToggleFunc));
            OptionsMenu[6] = CreateEntity("SubtitleText", "Pause Menu");
            Pos = new Vec3(520, 35, 1);
            Pos = AddVecThrees(Pos, InstPos);
            TransformSetPosition(OptionsMenu[6], ref Pos);
            Scale = new Vec3(1.5f, 1.5f, 1);
            TransformSetScale(OptionsMenu[6], ref Scale);
            Rot = 0;
            TransformSetRotation(OptionsMenu[6], Rot);
            int RL6 = RenderLayer + 6;
            SpriteSetLayer(OptionsMenu[6], ref RL6);
            TextSetText(OptionsMenu[6], "Master Volume", SubSubtitleFontSize);
            // Each volume row puts its label 75 above a slider at x 350, a track at x 550 and a
            // readout at x 825. Rows are spaced 150 apart, at y -40, -190 and -340.
            OptionsMenu[7] = CreateEntity("Slider", "Pause Menu");
            Pos = new Vec3(350, -40, 1);
            Pos = AddVecThrees(Pos, InstPos);
            TransformSetPosition(OptionsMenu[7], ref Pos);
            Scale = new Vec3(1, 1, 1);
            TransformSetScale(OptionsMenu[7], ref Scale);
            Rot = 0;
            TransformSetRotation(OptionsMenu[7], Rot);
            int RL7 = RenderLayer + 7;
            SpriteSetLayer(OptionsMenu[7], ref RL7);
            MasterVolumeFunc = MasterVolumeFunction;
            SliderAddListener(OptionsMenu[7], Marshal.GetFunctionPointerForDelegate(MasterVolumeFunc));
            // The slider opens at the current master volume from SoundGetVolume, and the readout
            // in slot 9 shows the same value scaled to a percentage.
            SliderSetValue(OptionsMenu[7], SoundGetVolume());
            OptionsMenu[8] = CreateEntity("SliderBG", "Pause Menu");
            Pos = new Vec3(550, -40, 1);
            Pos = AddVecThrees(Pos, InstPos);
            TransformSetPosition(OptionsMenu[8], ref Pos);
            // The track is 10 * 0.6 = 6 wide by 0.15 tall, on layer 206 under its slider at 207.
            Scale = new Vec3((10 * 0.6f), (0.15f * 1f), 1);
            TransformSetScale(OptionsMenu[8], ref Scale);
            int RL8 = RenderLayer + 6;
            SpriteSetLayer(OptionsMenu[8], ref RL8);
            OptionsMenu[9] = CreateEntity("SubtitleText", "Pause Menu");
            Pos = new Vec3(825, -40, 1);
            Pos = AddVecThrees(Pos, InstPos);
            TransformSetPosition(OptionsMenu[9], ref Pos);
            Scale = new Vec3(1.5f, 1.5f, 1);
            TransformSetScale(OptionsMenu[9], ref Scale);
            Rot = 0;
            TransformSetRotation(OptionsMenu[9], Rot);
            int RL9 = RenderLayer + 6;
            SpriteSetLayer(OptionsMenu[9], ref RL9);
            // The (int) cast truncates toward zero, so a volume of 0.576 shows as 57, not 58.
            int TextToSetB = (int)(SoundGetVolume() * 100);
            TextSetText(OptionsMenu[9], TextToSetB.ToString(), SubSubtitleFontSize);
            OptionsMenu[10] = CreateEntity("SubtitleText", "Pause Menu");
            Pos = new Vec3(480, -115, 1);
            Pos = AddVecThrees(Pos, InstPos);
            TransformSetPosition(OptionsMenu[10], ref Pos);
            Scale = new Vec3(1.5f, 1.5f, 1);
            TransformSetScale(OptionsMenu[10], ref Scale);
            Rot = 0;
            TransformSetRotation(OptionsMenu[10], Rot);
            int RL10 = RenderLayer + 6;
            SpriteSetLayer(OptionsMenu[10], ref RL10);
            TextSetText(OptionsMenu[10], "BGM Volume", SubSubtitleFontSize);
            OptionsMenu[11] = CreateEntity("Slider", "Pause Menu");
            Pos = new Vec3(350, -190, 1);
            Pos = AddVecThrees(Pos, InstPos);
            TransformSetPosition(OptionsMenu[11], ref Pos);
            Scale = new Vec3(1, 1, 1);
            TransformSetScale(OptionsMenu[11], ref Scale);
            Rot = 0;
            TransformSetRotation(OptionsMenu[11], Rot);
            int RL11 = RenderLayer + 7;
            SpriteSetLayer(OptionsMenu[11], ref RL11);
            // The BGM slider starts from the BGM group's volume only, although its callback writes
            // both BGM and UIBGM.
            SliderSetValue(OptionsMenu[11], SoundGroupGetVolume("BGM"));
            BGMVolumeFunc = BGMVolumeFunction;
            SliderAddListener(OptionsMenu[11], Marshal.GetFunctionPointerForDelegate(BGMVolumeFunc));
            OptionsMenu[12] = CreateEntity("SliderBG", "Pause Menu");
            Pos = new Vec3(550, -190, 1);
            Pos = AddVecThrees(Pos, InstPos);
            TransformSetPosition(OptionsMenu[12], ref Pos);
            Scale = new Vec3((10 * 0.6f), (0.15f * 1f), 1);
            TransformSetScale(OptionsMenu[12], ref Scale);
            int RL12 = RenderLayer + 6;
            SpriteSetLayer(OptionsMenu[12], ref RL12);
            OptionsMenu[13] = CreateEntity("SubtitleText", "Pause Menu");
            Pos = new Vec3(825, -190, 1);
            Pos = AddVecThrees(Pos, InstPos);
            TransformSetPosition(OptionsMenu[13], ref Pos);
            Scale = new Vec3(1.5f, 1.5f, 1);
            TransformSetScale(OptionsMenu[13], ref Scale);
            Rot = 0;
            TransformSetRotation(OptionsMenu[13], Rot);
            int RL13 = RenderLayer + 6;
            SpriteSetLayer(OptionsMenu[13], ref RL13);
            int TextToSetC = (int)(SoundGroupGetVolume("BGM") * 100);
            TextSetText(OptionsMenu[13], TextToSetC.ToString(), SubSubtitleFontSize);
            OptionsMenu[14] = CreateEntity("SubtitleText", "Pause Menu");
            Pos = new Vec3(480, -265, 1);
            Pos = AddVecThrees(Pos, InstPos);
            TransformSetPosition(OptionsMenu[14], ref Pos);
            Scale = new Vec3(1.5f, 1.5f, 1);
            TransformSetScale(OptionsMenu[14], ref Scale);
            Rot = 0;
            TransformSetRotation(OptionsMenu[14], Rot);
            int RL14 = RenderLayer + 6;
            SpriteSetLayer(OptionsMenu[14], ref RL14);
            TextSetText(OptionsMenu[14], "SFX Volume", SubSubtitleFontSize);
            OptionsMenu[15] = CreateEntity("Slider", "Pause Menu");
            Pos = new Vec3(350, -340, 1);
            Pos = AddVecThrees(Pos, InstPos);
            TransformSetPosition(OptionsMenu[15], ref Pos);
            Scale = new Vec3(1, 1, 1);
            TransformSetScale(OptionsMenu[15], ref Scale);
            Rot = 0;
            TransformSetRotation(OptionsMenu[15], Rot);
            int RL15 = RenderLayer + 7;
            SpriteSetLayer(OptionsMenu[15], ref RL15);
            // The SFX slider starts from the SFX group's volume, while its callback also drives
            // UISFX, the group the menu jingles play on.
            SliderSetValue(OptionsMenu[15], SoundGroupGetVolume("SFX"));
            SFXVolumeFunc = SFXVolumeFunction;
            SliderAddListener(OptionsMenu[15], Marshal.GetFunctionPointerForDelegate(SFXVolumeFunc));
            OptionsMenu[16] = CreateEntity("SliderBG", "Pause Menu");
            Pos = new Vec3(550, -340, 1);
            Pos = AddVecThrees(Pos, InstPos);
            TransformSetPosition(OptionsMenu[16], ref Pos);
            Scale = new Vec3((10 * 0.6f), (0.15f * 1f), 1);
            TransformSetScale(OptionsMenu[16], ref Scale);
            int RL16 = RenderLayer + 6;
            SpriteSetLayer(OptionsMenu[16], ref RL16);
            OptionsMenu[17] = CreateEntity("SubtitleText", "Pause Menu");
            Pos = new Vec3(825, -340, 1);
            Pos = AddVecThrees(Pos, InstPos);
            TransformSetPosition(OptionsMenu[17], ref Pos);
            Scale = new Vec3(1.5f, 1.5f, 1);
            TransformSetScale(OptionsMenu[17], ref Scale);
            Rot = 0;
            TransformSetRotation(OptionsMenu[17], Rot);
            int RL17 = RenderLayer + 6;
            SpriteSetLayer(OptionsMenu[17], ref RL17);
            int TextToSetD = (int)(SoundGroupGetVolume("SFX") * 100);
            TextSetText(OptionsMenu[17], TextToSetD.ToString(), SubSubtitleFontSize);
            // The speedrun row sits at y 135, between the fullscreen row at 235 and the master
            // volume label at 35.
            OptionsMenu[18] = CreateEntity("SubtitleText", "Pause Menu");
            Pos = new Vec3(530, 135, 1);
            Pos = AddVecThrees(Pos, InstPos);
            TransformSetPosition(OptionsMenu[18], ref Pos);
            Scale = new Vec3(1.5f, 1.5f, 1);
            TransformSetScale(OptionsMenu[18], ref Scale);
            Rot = 0;
            TransformSetRotation(OptionsMenu[18], Rot);
            int RL18 = RenderLayer + 6;
            SpriteSetLayer(OptionsMenu[18], ref RL18);
            TextSetText(OptionsMenu[18], "Speedrun Timer", SubSubtitleFontSize);
            OptionsMenu[19] = CreateEntity("OptionsButton", "Pause Menu");
            Pos = new Vec3(825, 135, 1);
            Pos = AddVecThrees(Pos, InstPos);
            TransformSetPosition(OptionsMenu[19], ref Pos);
            Scale = new Vec3(1.5f, 1.5f, 1);
            TransformSetScale(OptionsMenu[19], ref Scale);
            Rot = 0;
            TransformSetRotation(OptionsMenu[19], Rot);
            int RL19 = RenderLayer + 6;
            SpriteSetLayer(OptionsMenu[19], ref RL19);
            string TextToSetE = "";
            // Only exactly 1 reads as ON; 0 or any other stored value shows OFF.
            if (Speedrun == 1) { TextToSetE = "ON"; }
            else { TextToSetE = "OFF"; }
            TextSetText(OptionsMenu[19], TextToSetE, SubSubtitleFontSize);
            SpeedrunToggleFunc = SRToggle;
            ButtonAddListener(OptionsMenu[19], Marshal.GetFunctionPointerForDelegate(SpeedrunToggleFunc));
        }
    }

    /// <summary>
    /// Updates the label in slot 5 first, then flips the cached flag and sets the window to match.
    /// It relies on slot 5 holding the options panel's fullscreen button, so it only has meaning
    /// while that panel is built.
    /// </summary>
    public void Toggle() {
        if (IsFullscreen) {
            TextSetText(OptionsMenu[5], "OFF", SubSubtitleFontSize);
            IsFullscreen = !IsFullscreen;
            WindowSetFullScreen(false);
            return;
        }
        TextSetText(OptionsMenu[5], "ON", SubSubtitleFontSize);
        IsFullscreen = !IsFullscreen;
        WindowSetFullScreen(true);
    }

    /// <summary>
    /// Any value other than 1 becomes 1 on the next press, and 1 becomes 0. Besides updating the
    /// static and the label in slot 19, it calls SaveSpeedrunTimer with the new state. It relies on
    /// slot 19 holding the speedrun button.
    /// </summary>
    public void SRToggle() {
        if (Speedrun == 1) {
            TextSetText(OptionsMenu[19], "OFF", SubSubtitleFontSize);
            Speedrun = 0;
            SaveSpeedrunTimer(false);
            return;
        }
        TextSetText(OptionsMenu[19], "ON", SubSubtitleFontSize);
        Speedrun = 1;
        SaveSpeedrunTimer(true);
    }

    /// <summary>
    /// Writes the shared Speedrun value as an int under the key "Speedrun", the same key
    /// Deserialize reads.
    /// </summary>
    public void Save(IntPtr writeFile) {
        SaveAddInt(writeFile, "Speedrun", Speedrun);
    }

    /// <summary>
    /// If the file has no "Speedrun" entry, the current static value is kept rather than reset.
    /// </summary>
    public void Deserialize(IntPtr writeFile) {
        if (DeserializeContains(writeFile, "Speedrun")) {
            Speedrun = DeserializeInt(writeFile, "Speedrun");
        }
    }

    /// <summary>
    /// Sets the master volume from the slider's value unchanged, then scales a local copy by 100
    /// and truncates it for the readout in slot 9. For example, 0.349 becomes 34. The parameter is
    /// changed only after SoundSetVolume has used it.
    /// </summary>
    public void MasterVolumeFunction(float volume) {
        SoundSetVolume(volume);
        volume *= 100f;
        int tempvalue = (int)volume;
        string TextToSet = tempvalue.ToString();
        TextSetText(OptionsMenu[9], TextToSet, SubSubtitleFontSize);
    }

    /// <summary>
    /// One slider drives two groups: BGM and UIBGM get the same value, and the readout goes to slot
    /// 13.
    /// </summary>
    public void BGMVolumeFunction(float volume) {
        SoundGroupSetVolume("BGM", volume);
        SoundGroupSetVolume("UIBGM", volume);
        volume *= 100f;
        int tempvalue = (int)volume;
        string TextToSet = tempvalue.ToString();
        TextSetText(OptionsMenu[13], TextToSet, SubSubtitleFontSize);
    }

    /// <summary>
    /// Writes the same value to SFX and UISFX, so this slider also sets the level of the menu
    /// jingles. The readout goes to slot 17.
    /// </summary>
    public void SFXVolumeFunction(float volume) {
        SoundGroupSetVolume("SFX", volume);
        SoundGroupSetVolume("UISFX", volume);
        volume *= 100f;
        int tempvalue = (int)volume;
        string TextToSet = tempvalue.ToString();
        TextSetText(OptionsMenu[17], TextToSet, SubSubtitleFontSize);
    }

    /// <summary>
    /// Deletes each entity in OptionsMenu and zeroes its slot. The list keeps its length of 20, so
    /// later index access still works. A zero in slot 0 is what lets InstantiateOptionsMenu build
    /// the panel again.
    /// </summary>
    public void OptionsReturn() {
        if (OptionsMenu.Count > 0) {
            for (int i = 0; i < OptionsMenu.Count; i++) {
                DeleteEntity(OptionsMenu[i]);
                OptionsMenu[i] = IntPtr.Zero;
            }
        }
    }

    /// <summary>
    /// Follows the same clear-then-check pattern as the options panel. It builds a nine-entity
    /// panel at (600, 0) on layers 204 to 206, with a title and six lines of control text spaced
    /// 100 apart from y 175 down to -325. It has no buttons, so no listener is registered.
    /// </summary>
    public void InstantiateControlsMenu() {
        DestroySubmenus();
        DestroyConfirmations();
        if (ControlsMenu[0] == IntPtr.Zero) {
            ControlsMenu[0] = CreateEntity("PauseMenuBG", "Pause Menu");
            Vec3 Pos = new Vec3(600, 0, 1);
            Pos = AddVecThrees(Pos, InstPos);
            TransformSetPosition(ControlsMenu[0], ref Pos);
            Vec3 Scale = new Vec3(10, 14, 1);
            TransformSetScale(ControlsMenu[0], ref Scale);
            int RL0 = RenderLayer + 4;
            SpriteSetLayer(ControlsMenu[0], ref RL0);
            ControlsMenu[1] = CreateEntity("PauseMenuFG", "Pause Menu");
            Pos = new Vec3(600, 0, 1);
            Pos = AddVecThrees(Pos, InstPos);
            TransformSetPosition(ControlsMenu[1], ref Pos);
            Scale = new Vec3(9.5f, 13.5f, 1);
            TransformSetScale(ControlsMenu[1], ref Scale);
            int RL1 = RenderLayer + 5;
            SpriteSetLayer(ControlsMenu[1], ref RL1);
            ControlsMenu[2] = CreateEntity("TitleText", "Pause Menu");
            Pos = new Vec3(600, 300, 1);
            Pos = AddVecThrees(Pos, InstPos);
            TransformSetPosition(ControlsMenu[2], ref Pos);
            float Rot = 0;
            TransformSetRotation(ControlsMenu[2], Rot);
            int RL2 = RenderLayer + 6;
            SpriteSetLayer(ControlsMenu[2], ref RL2);
            TextSetText(ControlsMenu[2], "CONTROLS", TitleFontSize);
            ControlsMenu[3] = CreateEntity("SubtitleText", "Pause Menu");
            Pos = new Vec3(600, 175, 1);
            Pos = AddVecThrees(Pos, InstPos);
            TransformSetPosition(ControlsMenu[3], ref Pos);
            Scale = new Vec3(1.5f, 1.5f, 1);
            TransformSetScale(ControlsMenu[3], ref Scale);
            Rot = 0;
            TransformSetRotation(ControlsMenu[3], Rot);
            int RL4 = RenderLayer + 6;
            SpriteSetLayer(ControlsMenu[3], ref RL4);
            TextSetText(ControlsMenu[3], "A/D - Move", SubSubtitleFontSize);
            ControlsMenu[4] = CreateEntity("SubtitleText", "Pause Menu");
            Pos = new Vec3(600, 75, 1);
            Pos = AddVecThrees(Pos, InstPos);
            TransformSetPosition(ControlsMenu[4], ref Pos);
            Scale = new Vec3(1.5f, 1.5f, 1);
            TransformSetScale(ControlsMenu[4], ref Scale);
            Rot = 0;
            TransformSetRotation(ControlsMenu[4], Rot);
            int RL5 = RenderLayer + 6;
            SpriteSetLayer(ControlsMenu[4], ref RL5);
            TextSetText(ControlsMenu[4], "Space - Jump", SubSubtitleFontSize);
            ControlsMenu[5] = CreateEntity("SubtitleText", "Pause Menu");
            Pos = new Vec3(600, -25, 1);
            Pos = AddVecThrees(Pos, InstPos);
            TransformSetPosition(ControlsMenu[5], ref Pos);
            Scale = new Vec3(1.5f, 1.5f, 1);
            TransformSetScale(ControlsMenu[5], ref Scale);
            Rot = 0;
            TransformSetRotation(ControlsMenu[5], Rot);
            int RL6 = RenderLayer + 6;
            SpriteSetLayer(ControlsMenu[5], ref RL6);
            TextSetText(ControlsMenu[5], "W - Interact", SubSubtitleFontSize);
            ControlsMenu[6] = CreateEntity("SubtitleText", "Pause Menu");
            Pos = new Vec3(600, -125, 1);
            Pos = AddVecThrees(Pos, InstPos);
            TransformSetPosition(ControlsMenu[6], ref Pos);
            Scale = new Vec3(1.5f, 1.5f, 1);
            TransformSetScale(ControlsMenu[6], ref Scale);
            Rot = 0;
            TransformSetRotation(ControlsMenu[6], Rot);
            int RL7 = RenderLayer + 6;
            SpriteSetLayer(ControlsMenu[6], ref RL7);
            TextSetText(ControlsMenu[6], "S - Fall through", SubSubtitleFontSize);
            ControlsMenu[7] = CreateEntity("SubtitleText", "Pause Menu");
            Pos = new Vec3(600, -225, 1);
            Pos = AddVecThrees(Pos, InstPos);
            TransformSetPosition(ControlsMenu[7], ref Pos);
            Scale = new Vec3(1.5f, 1.5f, 1);
            TransformSetScale(ControlsMenu[7], ref Scale);
            Rot = 0;
            TransformSetRotation(ControlsMenu[7], Rot);
            int RL8 = RenderLayer + 6;
            SpriteSetLayer(ControlsMenu[7], ref RL8);
            TextSetText(ControlsMenu[7], "L Click - Action", SubSubtitleFontSize);
            ControlsMenu[8] = CreateEntity("SubtitleText", "Pause Menu");
            Pos = new Vec3(600, -325, 1);
            Pos = AddVecThrees(Pos, InstPos);
            TransformSetPosition(ControlsMenu[8], ref Pos);
            Scale = new Vec3(1.5f, 1.5f, 1);
            TransformSetScale(ControlsMenu[8], ref Scale);
            Rot = 0;
            TransformSetRotation(ControlsMenu[8], Rot);
            int RL9 = RenderLayer + 6;
            SpriteSetLayer(ControlsMenu[8], ref RL9);
            TextSetText(ControlsMenu[8], "R Click - Switch", SubSubtitleFontSize);
        }
    }

    /// <summary>
    /// Same dialog as the restart confirmation, kept in MainMenuConf, with a different second line
    /// and YES wired to MainMenu.
    /// </summary>
    public void InstantiateMainMenuConfirmation() {
        SoundPlay("jingles_NES06", "UISFX", false, 0.25f);
        DestroySubmenus();
        DestroyConfirmations();
        if (MainMenuConf[0] == IntPtr.Zero) {
            MainMenuConf[0] = CreateEntity("PauseMenuBG", "Pause Menu");
            Vec3 Pos = new Vec3(-55, 0, 0);
            Pos = AddVecThrees(Pos, InstPos);
            TransformSetPosition(MainMenuConf[0], ref Pos);
            Vec3 Scale = new Vec3(9, 4, 1);
            TransformSetScale(MainMenuConf[0], ref Scale);
            int RL0 = RenderLayer + 4;
            SpriteSetLayer(MainMenuConf[0], ref RL0);
            MainMenuConf[1] = CreateEntity("PauseMenuFG", "Pause Menu");
            Pos = new Vec3(-55, 0, 0);
            Pos = AddVecThrees(Pos, InstPos);
            TransformSetPosition(MainMenuConf[1], ref Pos);
            Scale = new Vec3(8.5f, 3.5f, 1);
            TransformSetScale(MainMenuConf[1], ref Scale);
            int RL1 = RenderLayer + 5;
            SpriteSetLayer(MainMenuConf[1], ref RL1);
            MainMenuConf[2] = CreateEntity("SubtitleText", "Pause Menu");
            Pos = new Vec3(-55, 60, 1);
            Pos = AddVecThrees(Pos, InstPos);
            TransformSetPosition(MainMenuConf[2], ref Pos);
            Scale = new Vec3(1.5f, 1.5f, 1);
            TransformSetScale(MainMenuConf[2], ref Scale);
            float Rot = 0;
            TransformSetRotation(MainMenuConf[2], Rot);
            int RL2 = RenderLayer + 6;
            SpriteSetLayer(MainMenuConf[2], ref RL2);
            TextSetText(MainMenuConf[2], "Are you sure you", SubSubtitleFontSize);
            MainMenuConf[3] = CreateEntity("SubtitleText", "Pause Menu");
            Pos = new Vec3(-55, 10, 1);
            Pos = AddVecThrees(Pos, InstPos);
            TransformSetPosition(MainMenuConf[3], ref Pos);
            Scale = new Vec3(1.5f, 1.5f, 1);
            TransformSetScale(MainMenuConf[3], ref Scale);
            Rot = 0;
            TransformSetRotation(MainMenuConf[3], Rot);
            int RL3 = RenderLayer + 6;
            SpriteSetLayer(MainMenuConf[3], ref RL3);
            TextSetText(MainMenuConf[3], "want to go back?", SubSubtitleFontSize);
            MainMenuConf[4] = CreateEntity("Button", "Pause Menu");
            Pos = new Vec3(-155, -60, 1);
            Pos = AddVecThrees(Pos, InstPos);
            TransformSetPosition(MainMenuConf[4], ref Pos);
            Scale = new Vec3(1, 1, 1);
            TransformSetScale(MainMenuConf[4], ref Scale);
            int RL4 = RenderLayer + 6;
            SpriteSetLayer(MainMenuConf[4], ref RL4);
            TextSetText(MainMenuConf[4], "YES", SubtitleFontSize);
            // MainMenuFunc holds the real action for the YES button.
            MainMenuFunc = MainMenu;
            ButtonAddListener(MainMenuConf[4], Marshal.GetFunctionPointerForDelegate(MainMenuFunc));
            MainMenuConf[5] = CreateEntity("Button", "Pause Menu");
            Pos = new Vec3(45, -60, 1);
            Pos = AddVecThrees(Pos, InstPos);
            TransformSetPosition(MainMenuConf[5], ref Pos);
            Scale = new Vec3(1, 1, 1);
            TransformSetScale(MainMenuConf[5], ref Scale);
            int RL5 = RenderLayer + 6;
            SpriteSetLayer(MainMenuConf[5], ref RL5);
            TextSetText(MainMenuConf[5], "NO", SubtitleFontSize);
            DestroyMainMenuConfFunc = DestroyConfirmations;
            ButtonAddListener(MainMenuConf[5], Marshal.GetFunctionPointerForDelegate(DestroyMainMenuConfFunc));
        }
    }

    /// <summary>
    /// Writes RecordedTimeScale back, then calls Unpause, which sets the scale to 1.0, before
    /// loading the scene named "MainMenu".
    /// </summary>
    public void MainMenu() {
        SetTimeScale(RecordedTimeScale);
        Unpause();
        SetSceneByName("MainMenu");
    }

    /// <summary>
    /// Third copy of the confirmation layout, kept in QuitConf, with YES wired to QuitGame and NO
    /// to DestroyConfirmations.
    /// </summary>
    public void InstantiateQuitConfirmation() {
        SoundPlay("jingles_NES06", "UISFX", false, 0.25f);
        DestroySubmenus();
        DestroyConfirmations();
        if (QuitConf[0] == IntPtr.Zero) {
            QuitConf[0] = CreateEntity("PauseMenuBG", "Pause Menu");
            Vec3 Pos = new Vec3(-55, 0, 0);
            Pos = AddVecThrees(Pos, InstPos);
            TransformSetPosition(QuitConf[0], ref Pos);
            Vec3 Scale = new Vec3(9, 4, 1);
            TransformSetScale(QuitConf[0], ref Scale);
            int RL0 = RenderLayer + 4;
            SpriteSetLayer(QuitConf[0], ref RL0);
            QuitConf[1] = CreateEntity("PauseMenuFG", "Pause Menu");
            Pos = new Vec3(-55, 0, 0);
            Pos = AddVecThrees(Pos, InstPos);
            TransformSetPosition(QuitConf[1], ref Pos);
            Scale = new Vec3(8.5f, 3.5f, 1);
            TransformSetScale(QuitConf[1], ref Scale);
            int RL1 = RenderLayer + 5;
            SpriteSetLayer(QuitConf[1], ref RL1);
            QuitConf[2] = CreateEntity("SubtitleText", "Pause Menu");
            Pos = new Vec3(-55, 60, 1);
            Pos = AddVecThrees(Pos, InstPos);
            TransformSetPosition(QuitConf[2], ref Pos);
            Scale = new Vec3(1.5f, 1.5f, 1);
            TransformSetScale(QuitConf[2], ref Scale);
            float Rot = 0;
            TransformSetRotation(QuitConf[2], Rot);
            int RL2 = RenderLayer + 6;
            SpriteSetLayer(QuitConf[2], ref RL2);
            TextSetText(QuitConf[2], "Are you sure you", SubSubtitleFontSize);
            QuitConf[3] = CreateEntity("SubtitleText", "Pause Menu");
            Pos = new Vec3(-55, 10, 1);
            Pos = AddVecThrees(Pos, InstPos);
            TransformSetPosition(QuitConf[3], ref Pos);
            Scale = new Vec3(1.5f, 1.5f, 1);
            TransformSetScale(QuitConf[3], ref Scale);
            Rot = 0;
            TransformSetRotation(QuitConf[3], Rot);
            int RL3 = RenderLayer + 6;
            SpriteSetLayer(QuitConf[3], ref RL3);
            TextSetText(QuitConf[3], "want to quit?", SubSubtitleFontSize);
            QuitConf[4] = CreateEntity("Button", "Pause Menu");
            Pos = new Vec3(-155, -60, 1);
            Pos = AddVecThrees(Pos, InstPos);
            TransformSetPosition(QuitConf[4], ref Pos);
            Scale = new Vec3(1, 1, 1);
            TransformSetScale(QuitConf[4], ref Scale);
            int RL4 = RenderLayer + 6;
            SpriteSetLayer(QuitConf[4], ref RL4);
            TextSetText(QuitConf[4], "YES", SubtitleFontSize);
            // QuitFunc makes YES close the window.
            QuitFunc = QuitGame;
            ButtonAddListener(QuitConf[4], Marshal.GetFunctionPointerForDelegate(QuitFunc));
            QuitConf[5] = CreateEntity("Button", "Pause Menu");
            Pos = new Vec3(45, -60, 1);
            Pos = AddVecThrees(Pos, InstPos);
            TransformSetPosition(QuitConf[5], ref Pos);
            Scale = new Vec3(1, 1, 1);
            TransformSetScale(QuitConf[5], ref Scale);
            int RL5 = RenderLayer + 6;
            SpriteSetLayer(QuitConf[5], ref RL5);
            TextSetText(QuitConf[5], "NO", SubtitleFontSize);
            DestroyQuitConfFunc = DestroyConfirmations;
            ButtonAddListener(QuitConf[5], Marshal.GetFunctionPointerForDelegate(DestroyQuitConfFunc));
        }
    }

    /// <summary>
    /// Unpause runs before WindowForceClose, so the menus are torn down and sound groups and time
    /// scale are restored before the window closes.
    /// </summary>
    public void QuitGame() {
        Unpause();
        WindowForceClose();
    }

    /// <summary>
    /// Returns a new component-wise sum and leaves both inputs unchanged. With a = (-650, 200, 1)
    /// and b = (100, 50, 0), it returns (-550, 250, 1).
    /// </summary>
    public Vec3 AddVecThrees(Vec3 a, Vec3 b) {
        float x = a.x + b.x;
        float y = a.y + b.y;
        float z = a.z + b.z;
        return new Vec3(x, y, z);
    }

    /// <summary>
    /// Restores the time scale recorded by Startup or by the most recent Pause, so exiting while
    /// paused does not leave the scale at 0.
    /// </summary>
    public override void Exit() {
        SetTimeScale(RecordedTimeScale);
        return;
    }

}
