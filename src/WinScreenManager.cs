/*
 * Runs the win screen. Over the first seconds after load it fades the global light in, flashes the
 * title between white and purple, then reveals the smaller text, the two buttons and the timer one
 * after another, each with a door sound. Main Menu and Quit each open a confirmation dialog built
 * on demand from six entity slots. YES on the main-menu dialog starts a one-second light fade and
 * then loads the main menu, and YES on the quit dialog closes the window. A sinusoidal swing and a
 * random dim flicker keep the light moving every frame.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Timers;


partial class WinScreenManager : KL_Script
{
    public IntPtr Text = IntPtr.Zero;
    public IntPtr TimerEnt = IntPtr.Zero;
    public IntPtr WinScreenSmallerText = IntPtr.Zero;
    public IntPtr MainMenuButton = IntPtr.Zero;
    public IntPtr QuitButton = IntPtr.Zero;
    /// <summary>
    /// Seconds since the scene started. Every reveal step compares against it, so all the times
    /// below are absolute, not gaps.
    /// </summary>
    public float Timer = 0f;
    public Vec3 InstPos = new Vec3(0f, 0f, 0f);
    public bool SequencePlaying = true;
    /// <summary>
    /// Flash schedule for the title: white from 0.25 s, purple from 0.5, white from 0.75, purple
    /// from 1.0, white from 1.25, then purple for good at SequenceTime (1.5).
    /// </summary>
    public float SeqTime1 = 0.25f;
    public float SeqTime2 = 0.5f;
    public float SeqTime3 = 0.75f;
    public float SeqTime4 = 1.0f;
    public float SeqTime5 = 1.25f;
    public float SequenceTime = 1.5f;
    /// <summary>
    /// The smaller text appears at 2.5 s. Main Menu appears at 3.5 s, Quit 0.15 s later and the
    /// timer 0.3 s later.
    /// </summary>
    public float TextTime = 2.5f;
    public float ButtonTime = 3.5f;
    /// <summary>
    /// Dialogs draw at layer 104 (background), 105 (foreground) and 106 (labels and buttons).
    /// </summary>
    public int RenderLayer = 100;
    public int SubtitleFontSize = 40;
    public int SubSubtitleFontSize = 20;

    /// <summary>
    /// The six slots are, in order: background, foreground, two label lines, YES and NO. Startup
    /// fills the list with the fields' current values, which are IntPtr.Zero, and a zero in slot 0
    /// is what allows the dialog to be built.
    /// </summary>
    public List<IntPtr> MainMenuConf = new List<IntPtr>();
    public IntPtr MainMenuConfBG = IntPtr.Zero;
    public IntPtr MainMenuConfFG = IntPtr.Zero;
    public IntPtr MainMenuLabelA = IntPtr.Zero;
    public IntPtr MainMenuLabelB = IntPtr.Zero;
    public IntPtr MainMenuYesButton = IntPtr.Zero;
    public IntPtr MainMenuNoButton = IntPtr.Zero;

    /// <summary>
    /// Same slot layout, for the quit dialog.
    /// </summary>
    public List<IntPtr> QuitConf = new List<IntPtr>();
    public IntPtr QuitConfBG = IntPtr.Zero;
    public IntPtr QuitConfFG = IntPtr.Zero;
    public IntPtr QuitLabelA = IntPtr.Zero;
    public IntPtr QuitLabelB = IntPtr.Zero;
    public IntPtr QuitYesButton = IntPtr.Zero;
    public IntPtr QuitNoButton = IntPtr.Zero;

    /// <summary>
    /// One-shot flags for the sound cues. Each flag is set before its sound plays, so every cue
    /// fires in only one frame.
    /// </summary>
    private bool played0 = false;
    private bool played1 = false;
    private bool played2 = false;
    private bool played3 = false;
    private bool played4 = false;

    /// <summary>
    /// Frames left in the current dim flicker. 0 means no flicker is running.
    /// </summary>
    private int flickered = 0;
    private IntPtr LightSource = IntPtr.Zero;

    /// <summary>
    /// Set by BeginFadeOut. It switches Update from fading the light in to fading it out.
    /// </summary>
    private bool beginFadeOut;
    private float fadeOutTimer;
/// <summary>
/// The engine receives these delegates as function pointers, so they are held in fields to keep the
/// garbage collector from collecting them while native code can still call them.
/// </summary>
ButtonListenerDelegate MainMenuFunc;
ButtonListenerDelegate MainMenuConfFunc;
ButtonListenerDelegate QuitFunc;
ButtonListenerDelegate QuitConfFunc;
ButtonListenerDelegate DestroyQuitConfFunc;
ButtonListenerDelegate DestroyMainMenuConfFunc;
    public override void Startup(IntPtr parent)
    {
        Parent = parent;
        LightSource = GetEntityByName("LightSource");
        // Update aims the light by angle instead of the mouse. Exit restores mouse following.
        LightSetMouseFollowing(false);

        Text = GetEntityByArchetype("WinScreenText");
        SpriteSetIsLit(Text, true);

        // Fully transparent black. It hides the timer and both buttons until their reveal times.
        Vec4 fader = new Vec4(0f, 0f, 0f, 0f);

        TimerEnt = GetEntityByTag("Timer");
        SpriteSetIsLit(TimerEnt, true);
        SpriteSetColor(TimerEnt, ref fader);

        WinScreenSmallerText = GetEntityByArchetype("WinScreenSmallerText");
        SpriteSetIsLit(WinScreenSmallerText, true);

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

        // Both buttons start inactive and transparent. Update activates and colours them at
        // ButtonTime.
        QuitButton = CreateEntity("Button", "Buttons");
        SpriteSetIsLit(QuitButton, true);

        ButtonSetColor(QuitButton, false, fader);
        ButtonSetColor(QuitButton, true, fader);

        Vec3 qPos = new Vec3(400f, -150f, 0f);

        TransformSetPosition(QuitButton, ref qPos);

        ButtonSetActive(QuitButton, false);
        TextSetText(QuitButton, "Quit", 60);

        QuitFunc = new ButtonListenerDelegate(Quit);

        MainMenuButton = CreateEntity("Button", "Buttons");
        SpriteSetIsLit(MainMenuButton, true);

        ButtonSetColor(MainMenuButton, false, fader);
        ButtonSetColor(MainMenuButton, true, fader);

        Vec3 mPos = new Vec3(-400f, -150f, 0f);

        TransformSetPosition(MainMenuButton, ref mPos);

        ButtonSetActive(MainMenuButton, false);
        TextSetText(MainMenuButton, "Main Menu", 60);

        MainMenuConfFunc = new ButtonListenerDelegate(InstantiateMainMenuConfirmation);
        // Each button opens its confirmation dialog rather than acting directly.
        ButtonAddListener(MainMenuButton, Marshal.GetFunctionPointerForDelegate(MainMenuConfFunc));

        QuitConfFunc = new ButtonListenerDelegate(InstantiateQuitConfirmation);
        ButtonAddListener(QuitButton, Marshal.GetFunctionPointerForDelegate(QuitConfFunc));

        // The scene starts dark, and Update raises the light to full over 3 s.
        LightSetGlobalPowerPrecent(0f);

        

    }

    public override void Update(float dt)
    {
        Timer += dt;

        if(beginFadeOut == false)
        {
            // The power rises as Timer/3, for example 0.5 at 1.5 s. It is no longer set once it
            // reads 1 or more, at about 3 s.
            LightGetGlobalPowerPrecent(out float globalPower);
            if(globalPower < 1)
            LightSetGlobalPowerPrecent(Timer / 3f);
        }
        else
        {
            // The power drops from full to zero over one second. The main-menu load is requested
            // once fadeOutTimer passes 1.
            fadeOutTimer += dt;
            LightSetGlobalPowerPrecent(1 - fadeOutTimer);
            if(fadeOutTimer > 1f)
                SetSceneByName("MainMenu");
        }

        Vec4 whiteColor = new Vec4(1f,1f,1f,1f);
        Vec4 litUpColor = new Vec4(0.6862745f, 0.10666667f, 0.8f, 1f);
        if (SequencePlaying == true)
        {
            if(played0 == false)
            {
                played0 = true;
                SoundPlay("Doors, Wood, Slam, Squeak SND1508", "UISFX", false, 1.0f);
            }

            // The bands are half-open, so at most one of them matches a given Timer.
            if(Timer >= SeqTime1 && Timer < SeqTime2)
            {
                SpriteSetColor(Text, ref whiteColor);
            }
            if (Timer >= SeqTime2 && Timer < SeqTime3)
            {
                SpriteSetColor(Text, ref litUpColor);
            }
            if (Timer >= SeqTime3 && Timer < SeqTime4)
            {
                SpriteSetColor(Text, ref whiteColor);
            }
            if (Timer >= SeqTime4 && Timer < SeqTime5)
            {
                SpriteSetColor(Text, ref litUpColor);
            }
            if (Timer >= SeqTime5)
            {
                SpriteSetColor(Text, ref whiteColor);
            }
        }

        // This runs after the flash bands, so on the frame Timer reaches 1.5 it replaces the white
        // set above with purple. After that frame the bands are skipped.
        if(Timer >= SequenceTime)
        {
            SequencePlaying = false;
            SpriteSetColor(Text, ref litUpColor);
        }

        if(Timer >= TextTime && played1 == false)
        {
            played1 = true;
            SoundPlay("Doors, Wood, Slam, Squeak SND1508", "UISFX", false, 1.0f);
            whiteColor = new Vec4(1f, 1f, 1f, 1f);
            SpriteSetColor(WinScreenSmallerText, ref whiteColor);
        }

        // wait 0.15 for each button, maybe a sound per button
        Vec4 buttonColor = new Vec4(0f, 1f, 1f, 1f);
        // Each button gets cyan for its true state and white for its false state.
        Vec4 buttonColor2 = new Vec4(1f, 1f, 1f, 1f);
        if(Timer >= ButtonTime && played2 == false)
        {
            played2 = true;
            SoundPlay("Doors, Wood, Slam, Squeak SND1508", "UISFX", false, 1.0f);
            ButtonSetActive(MainMenuButton, true);
            ButtonSetColor(MainMenuButton, true, buttonColor);
            ButtonSetColor(MainMenuButton, false, buttonColor2);
        }
        // The 0.15 s stagger continues from Main Menu to Quit and then to the timer, with the door
        // sound once per step.
        if (Timer > ButtonTime + 0.15f && played3 == false)
        {
            played3 = true;
            SoundPlay("Doors, Wood, Slam, Squeak SND1508", "UISFX", false, 1.0f);
            ButtonSetActive(QuitButton, true);
            ButtonSetColor(QuitButton, true, buttonColor);
            ButtonSetColor(QuitButton, false, buttonColor2);
        }
        if (Timer > ButtonTime + 0.3f && played4 == false)
        {
            played4 = true;
            SoundPlay("Doors, Wood, Slam, Squeak SND1508", "UISFX", false, 1.0f);
            SpriteSetColor(TimerEnt, ref buttonColor2);
        }

        // spooky light
        LightSetNonMouseAngle((float)(Math.Sin(Timer/2 * Math.PI) * 15.0f) - 90);
        // A roll of 40 starts a flicker: cone power drops from 0.8 to 0.75 and flickered is set to
        // 10. It counts down on the following frames, so the dim lasts 11 frames before the roll
        // decides again.
        if(RangeInt(1, 300) == 40 || flickered > 0)
        {
            float power = 0.75f;
            LightSourceSetConePower(LightSource, ref power);
            if(flickered == 0)
            {
                flickered = 10;
            }
            else
            {
                flickered--;
            }
        }
  
        else
        {
            float power = 0.8f;
            LightSourceSetConePower(LightSource, ref power);
        }
    }

    /// <summary>
    /// Reached from YES in the main-menu dialog. The scene change itself happens in Update once the
    /// fade ends.
    /// </summary>
    public void BeginFadeOut()
    {
        beginFadeOut = true;
        DestroyConfirmations();
    }

    /// <summary>
    /// Reached from YES in the quit dialog.
    /// </summary>
    public void Quit()
    {
        WindowForceClose();
    }

    public void InstantiateMainMenuConfirmation()
    {
        // The jingle plays before the slot check, so it sounds on every click, whether or not a
        // dialog gets built.
        SoundPlay("jingles_NES06", "UISFX", false, 0.25f);
        DestroyConfirmations();
        // The dialog is built only if slot 0 is still IntPtr.Zero after DestroyConfirmations has
        // run.
        if (MainMenuConf[0] == IntPtr.Zero)
        {
            MainMenuConf[0] = CreateEntity("PauseMenuBG", "Pause Menu");
            // Every piece is placed relative to InstPos, which starts at (0,0,0), with the dialog
            // centred 55 units left of it.
            Vec3 tempPos = new Vec3(-55, 0, 0);

            tempPos = AddVecThrees(tempPos, InstPos);
            TransformSetPosition(MainMenuConf[0], ref tempPos);

            // A 9x4 background behind an 8.5x3.5 foreground at the same centre leaves a border of
            // 0.25 scale units on each side.
            Vec3 tempScale = new Vec3(9, 4, 1);
            TransformSetScale(MainMenuConf[0], ref tempScale);

            int tempLayer = RenderLayer + 4;
            SpriteSetLayer(MainMenuConf[0], ref tempLayer);

            MainMenuConf[1] = CreateEntity("PauseMenuFG", "Pause Menu");
            tempPos = new Vec3(-55, 0, 0);

            tempPos = AddVecThrees(tempPos, InstPos);
            TransformSetPosition(MainMenuConf[1], ref tempPos);

            tempScale = new Vec3(8.5f, 3.5f, 1);
            TransformSetScale(MainMenuConf[1], ref tempScale);

            tempLayer = RenderLayer + 5;
            SpriteSetLayer(MainMenuConf[1], ref tempLayer);

            MainMenuConf[2] = CreateEntity("SubtitleText", "Pause Menu");
            tempPos = new Vec3(-55, 60, 1);

            tempPos = AddVecThrees(tempPos, InstPos);
            TransformSetPosition(MainMenuConf[2], ref tempPos);

            tempScale = new Vec3(1.5f, 1.5f, 1);
            TransformSetScale(MainMenuConf[2], ref tempScale);

            float rotation = 0;
            TransformSetRotation(MainMenuConf[2], rotation);

            tempLayer = RenderLayer + 6;
            SpriteSetLayer(MainMenuConf[2], ref tempLayer);

            // The question is split over two label entities, at y 60 and y 10.
            TextSetText(MainMenuConf[2], "Are you sure you", SubSubtitleFontSize);

            MainMenuConf[3] = CreateEntity("SubtitleText", "Pause Menu");
            tempPos = new Vec3(-55, 10, 1);

            tempPos = AddVecThrees(tempPos, InstPos);
            TransformSetPosition(MainMenuConf[3], ref tempPos);

            tempScale = new Vec3(1.5f, 1.5f, 1);
            TransformSetScale(MainMenuConf[3], ref tempScale);

            rotation = 0;
            TransformSetRotation(MainMenuConf[3], rotation);

            tempLayer = RenderLayer + 6;
            SpriteSetLayer(MainMenuConf[3], ref tempLayer);

            TextSetText(MainMenuConf[3], "want to go back?", SubSubtitleFontSize);

            // YES sits 100 units left of the dialog centre and NO 100 units right, both at y -60.
            MainMenuConf[4] = CreateEntity("Button", "Pause Menu");
            tempPos = new Vec3(-155, -60, 1);

            tempPos = AddVecThrees(tempPos, InstPos);
            TransformSetPosition(MainMenuConf[4], ref tempPos);

            tempScale = new Vec3(1, 1, 1);
            TransformSetScale(MainMenuConf[4], ref tempScale);

            tempLayer = RenderLayer + 6;
            SpriteSetLayer(MainMenuConf[4], ref tempLayer);

            TextSetText(MainMenuConf[4], "YES", SubtitleFontSize);

            // YES starts the fade, and NO calls DestroyConfirmations.
            MainMenuFunc = new ButtonListenerDelegate(BeginFadeOut);
            ButtonAddListener(MainMenuConf[4], Marshal.GetFunctionPointerForDelegate(MainMenuFunc));

            MainMenuConf[5] = CreateEntity("Button", "Pause Menu");
            tempPos = new Vec3(45, -60, 1);

            tempPos = AddVecThrees(tempPos, InstPos);
            TransformSetPosition(MainMenuConf[5], ref tempPos);

            tempScale = new Vec3(1, 1, 1);
            TransformSetScale(MainMenuConf[5], ref tempScale);

            tempLayer = RenderLayer + 6;
            SpriteSetLayer(MainMenuConf[5], ref tempLayer);

            TextSetText(MainMenuConf[5], "NO", SubtitleFontSize);

            DestroyMainMenuConfFunc = new ButtonListenerDelegate(DestroyConfirmations);
            ButtonAddListener(MainMenuConf[5], Marshal.GetFunctionPointerForDelegate(DestroyMainMenuConfFunc));
        }
    }

    /// <summary>
    /// Built like the main-menu dialog, but centred on the origin with no InstPos offset. Here the
    /// jingle (at 0.4) plays only when the dialog is actually built.
    /// </summary>
    public void InstantiateQuitConfirmation()
    {
        DestroyConfirmations();
        if (QuitConf[0] == IntPtr.Zero)
        {
            SoundPlay("jingles_NES06", "UISFX", false, 0.4f);
            QuitConf[0] = CreateEntity("PauseMenuBG", "Pause Menu");
            Vec3 tempPos = new Vec3(0, 0, 0);

            TransformSetPosition(QuitConf[0], ref tempPos);

            Vec3 tempScale = new Vec3(9, 4, 1);
            TransformSetScale(QuitConf[0], ref tempScale);

            int tempLayer = RenderLayer + 4;
            SpriteSetLayer(QuitConf[0], ref tempLayer);

            QuitConf[1] = CreateEntity("PauseMenuFG", "Pause Menu");
            tempPos = new Vec3(0, 0, 0);

            TransformSetPosition(QuitConf[1], ref tempPos);

            tempScale = new Vec3(8.5f, 3.5f, 1);
            TransformSetScale(QuitConf[1], ref tempScale);

            tempLayer = RenderLayer + 5;
            SpriteSetLayer(QuitConf[1], ref tempLayer);

            QuitConf[2] = CreateEntity("SubtitleText", "Pause Menu");
            tempPos = new Vec3(0, 60, 1);

            TransformSetPosition(QuitConf[2], ref tempPos);

            tempScale = new Vec3(1.5f, 1.5f, 1);
            TransformSetScale(QuitConf[2], ref tempScale);

            float rotation = 0;
            TransformSetRotation(QuitConf[2], rotation);

            tempLayer = RenderLayer + 6;
            SpriteSetLayer(QuitConf[2], ref tempLayer);

            TextSetText(QuitConf[2], "Are you sure you", SubSubtitleFontSize);

            QuitConf[3] = CreateEntity("SubtitleText", "Pause Menu");
            tempPos = new Vec3(0, 10, 1);

            TransformSetPosition(QuitConf[3], ref tempPos);

            tempScale = new Vec3(1.5f, 1.5f, 1);
            TransformSetScale(QuitConf[3], ref tempScale);

            rotation = 0;
            TransformSetRotation(QuitConf[3], rotation);

            tempLayer = RenderLayer + 6;
            SpriteSetLayer(QuitConf[3], ref tempLayer);

            TextSetText(QuitConf[3], "want to quit?", SubSubtitleFontSize);

            QuitConf[4] = CreateEntity("Button", "Pause Menu");
            tempPos = new Vec3(-100, -60, 1);

            TransformSetPosition(QuitConf[4], ref tempPos);

            tempScale = new Vec3(1, 1, 1);
            TransformSetScale(QuitConf[4], ref tempScale);

            tempLayer = RenderLayer + 6;
            SpriteSetLayer(QuitConf[4], ref tempLayer);

            TextSetText(QuitConf[4], "YES", SubtitleFontSize);

            QuitFunc = new ButtonListenerDelegate(Quit);
            ButtonAddListener(QuitConf[4], Marshal.GetFunctionPointerForDelegate(QuitFunc));

            QuitConf[5] = CreateEntity("Button", "Pause Menu");
            tempPos = new Vec3(100, -60, 1);

            TransformSetPosition(QuitConf[5], ref tempPos);

            tempScale = new Vec3(1, 1, 1);
            TransformSetScale(QuitConf[5], ref tempScale);

            tempLayer = RenderLayer + 6;
            SpriteSetLayer(QuitConf[5], ref tempLayer);

            TextSetText(QuitConf[5], "NO", SubtitleFontSize);

            DestroyQuitConfFunc = new ButtonListenerDelegate(DestroyConfirmations);
            ButtonAddListener(QuitConf[5], Marshal.GetFunctionPointerForDelegate(DestroyQuitConfFunc));
        }
    }

    /// <summary>
    /// Component-wise sum, used to offset the main-menu dialog by InstPos.
    /// </summary>
    public Vec3 AddVecThrees(Vec3 a, Vec3 b)
    {
        float x = a.x + b.x;
        float y = a.y + b.y;
        float z = a.z + b.z;

        return new Vec3(x, y, z);
    }

    public override void Exit()
    {
        // Hands the light back to the mouse, undoing the Startup setting.
        LightSetMouseFollowing(true);
    }

}
