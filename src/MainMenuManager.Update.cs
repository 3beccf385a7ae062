using System;

partial class MainMenuManager : KL_Script
{
    /// <summary>
    /// Press-key stage, then the knight and the main buttons, then each frame the camera, the
    /// knight fall sprite, the load sequence after Start and the fade to Credits.
    /// </summary>
    public override void Update(float dt)
    {
        // The prompt blinks until any key or mouse button is pressed.
        if (!KeyPressed)
        {
            if (isFadingIn)
            {
                SpriteFadeIn(PressKeyPrompt, ref PKPAlpha, FadeInTime, dt);
                isFadingIn = PKPAlpha < 250f;
            }
            else
            {
                SpriteFadeOut(PressKeyPrompt, ref PKPAlpha, FadeInTime, dt);
                isFadingIn = PKPAlpha < 5f;
            }
            KeyPressed = AnyKeyDown();
            return;
        }

        // The knight wakes with its particles, and the main buttons fade in after TimeToStart.
        if (!SoundPlayed)
        {
            SoundPlayed = true;
            KL_Script.SoundPlay("jingles_NES09", "UISFX", false, 0.25f);
            KL_Script.EntityComponentSetEnabled(KnightSpriteB, ComponentType.eSprite, true);
            KL_Script.EntityComponentSetEnabled(KnightParticlesB1, ComponentType.eParticleEmitter, true);
            KL_Script.EntityComponentSetEnabled(KnightParticlesB2, ComponentType.eParticleEmitter, true);
        }
        // From the key press on, the prompt keeps fading out and the shown buttons keep fading in.
        SpriteFadeOut(PressKeyPrompt, ref PKPAlpha, FadeInTime, dt);
        if (!CanStart)
        {
            Timer += dt;
            if (Timer >= TimeToStart)
            {
                CanStart = true;
                ShowMMButton(PlayButton);
                ShowMMButton(OptionsButton);
                ShowMMButton(CreditsButton);
                ShowMMButton(QuitButton);
                ActivateMMButtons();
                CamMM = true;
            }
        }
        else
        {
            ButtonFadeIn(PlayButton, ref PlayButtonAlpha, FadeInTime, dt);
            ButtonFadeIn(OptionsButton, ref OptionsButtonAlpha, FadeInTime, dt);
            ButtonFadeIn(CreditsButton, ref CreditsButtonAlpha, FadeInTime, dt);
            ButtonFadeIn(QuitButton, ref QuitButtonAlpha, FadeInTime, dt);
        }

        if (CamMM) { KL_Script.CameraLerpToPosition(MMPos, dt * 5f); }
        if (CamStart) { KL_Script.CameraLerpToPosition(StartPos, dt * 5f); }
        if (CamOptions) { KL_Script.CameraLerpToPosition(OptionsPos, dt * 5f); }
        if (CamControls) { KL_Script.CameraLerpToPosition(ControlsPos, dt * 5f); }
        if (CamSaveFile) { KL_Script.CameraLerpToPosition(SaveFilePos, dt * 5f); }

        // The knight fall sprite stands at A on the slot list and at B beside a chosen slot,
        // hovering between YOffset and HoverPos.
        moveValue += dt * speedMultiplier;
        NewLerpPos = KnightFallSpriteReady ? KnightFallSpritePosB : KnightFallSpritePosA;
        NewLerpPos.y = YOffset + (HoverPos - YOffset) * MathF.Sin(moveValue);
        MoveAnim(KnightFallSprite, NewLerpPos, dt * movePattern);

        // After Start: the chosen slot becomes the current save and its scene loads, or Intro for
        // a new game.
        if (LoadSequence)
        {
            LoadSequenceTimer += dt;
            if (LoadSequenceTimer >= LoadSequenceTime)
            {
                LoadSequence = false;
                MonoSaveInfo info = KL_Script.GetSaveInfo(SelectedSaveFile);
                KL_Script.StartSave(SelectedSaveFile);
                KL_Script.SetSceneByName(info.mHasData && info.mScene != "" ? info.mScene : "Intro");
            }
        }

        // Credits: FadeOutBox fades in, then the Credits scene loads.
        if (leaving)
        {
            MusicManager.leaving = true;
            fadeoutBoxTimer += dt;
            Vec4 boxColor;
            KL_Script.SpriteGetColor(FadeOutBox, out boxColor);
            boxColor.w = MathF.Min(1f, fadeoutBoxTimer / FadeInTime);
            KL_Script.SpriteSetColor(FadeOutBox, ref boxColor);
            if (fadeoutBoxTimer >= FadeInTime)
            {
                leaving = false;
                KL_Script.SetSceneByName("Credits");
            }
        }
    }

    bool AnyKeyDown()
    {
        foreach (Keys key in Enum.GetValues(typeof(Keys)))
        {
            if (KL_Script.InputGetKeyDown(key)) { return true; }
        }
        return KL_Script.InputGetMouseButtonDown(MouseButton.Button1) || KL_Script.InputGetMouseButtonDown(MouseButton.Button2);
    }

    /// <summary>
    /// The main buttons wait off screen at x -69420 until they are shown.
    /// </summary>
    void ShowMMButton(nint Button)
    {
        Vec3 ButtonPos;
        KL_Script.TransformGetPosition(Button, out ButtonPos);
        ButtonPos.x = 0f;
        KL_Script.TransformSetPosition(Button, ref ButtonPos);
    }

    /// <summary>
    /// Closes the quit and delete dialogs: deletes their entities and sets the slots back to Zero,
    /// which re-arms the slot-0 guards.
    /// </summary>
    public void DestroyConfirmations()
    {
        PauseManager.DestroyMenu(QuitConf);
        PauseManager.DestroyMenu(DeleteConf);
    }
}
