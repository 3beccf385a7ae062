/*
 * Runs the credits scene by moving the camera down the credits and carrying the lights,
 * instruction sprites, particle emitter and return button along at fixed offsets. In idle scroll
 * the camera pauses 2 s at the top and 2 s at contribsPos, then stops at end. After a 1 s wait the
 * lights fade out, which sets exit, and Exit loads the main menu. Space toggles between idle
 * scroll and a free camera driven by vertical input. Holding S or Down fast-forwards at time scale
 * 4. The return button sets exitFade, which freezes the camera and only fades the lights until
 * exit is set.
 */
using System;
using System.Runtime.InteropServices;
class CreditsManager : KL_Script
{
    /// <summary>
    /// Flips movement so that idle scroll goes toward negative y. At 100 units/s and a dt of 0.016,
    /// the camera moves 1.6 units down per frame.
    /// </summary>
    private const int down = -1;
    Vec3 movement = new Vec3(0.0f, 100.0f, 0.0f);
    Vec3 origin = new Vec3(0.0f, 0.0f, 0.0f);
    /// <summary>
    /// The y where idle scroll pauses for the contributors section. end is the lowest y the camera
    /// may reach in either mode.
    /// </summary>
    float contribsPos = -1065.0f;
    float end = -5675.0f;
    Vec3 topRightCorner = new Vec3(960.0f, 540.0f, 0.0f);
    Vec3 topLeftCorner = new Vec3(-960.0f, 540, 0.0f);
    bool isActive = true;
    IntPtr idleMovementInstruction = IntPtr.Zero;
    IntPtr freecamInstruction = IntPtr.Zero;
    Vec3 sInstrPos = new Vec3(730.0f, -400.0f, 0.0f);
    Vec3 spaceInstrPos = new Vec3(730.0f, -450.0f, 0.0f);
    Vec4 idleMovementColor = new Vec4(1.0f, 1.0f, 0.0f, 1.0f);
    Vec4 freecamInstructionColor = new Vec4(1.0f, 1.0f, 0.0f, 1.0f);

    IntPtr freecamMovementInstruction = IntPtr.Zero;
    IntPtr idleInstruction = IntPtr.Zero;
    IntPtr enableBlinkInstruction = IntPtr.Zero;
    /// <summary>
    /// These start with zero alpha, so the free-camera instructions and the blink sprite are hidden
    /// until they are faded in.
    /// </summary>
    Vec4 idleInstructionColor = new Vec4(1.0f, 1.0f, 0.0f, 0.0f);
    Vec4 freecamMovementColor = new Vec4(1.0f, 1.0f, 0.0f, 0.0f);
    Vec4 blinkColor = new Vec4(1.0f, 1.0f, 1.0f, 0.0f);
    bool showIdleInstructions = true;
    float textFadeMult = 8.0f;
    bool idleFade = true;
    bool freeFade;

    ButtonListenerDelegate returnFunc;
    IntPtr leftLight = IntPtr.Zero;
    IntPtr rightLight = IntPtr.Zero;
    IntPtr returnButton = IntPtr.Zero;
    Vec3 returnButtonPos = new Vec3(-730.0f, -430.0f, 0.0f);
    IntPtr particleEmitter = IntPtr.Zero;

    /// <summary>
    /// One timer field serves all three pauses. Each stage resets it to 0 when its pause finishes.
    /// </summary>
    const float stillClock = 2.0f; // in seconds
    const float endPause = 1.0f; // in seconds
    float idleClock, timer;
    bool idleScroll = true, fastForward, oldFastForward;
    bool teamName, contribs, ended, lightFadeOut, exit = false;
    bool lightFadeIn = true, exitFade = false;
    /// <summary>
    /// Each fade frame adds dt to these multipliers, which speeds up the lerp. They are reset to 2
    /// when the fade completes.
    /// </summary>
    float dtMult = 2.0f, globaldtMult = 2.0f;





    public override void Startup(IntPtr parent)
    {
        Parent = parent;

        // Called when the script is being created

        CameraSetPosition(origin);
        LightSetMouseFollowing(false);
        // Global light starts at 0, and GlobalFadeIn raises it during the opening fade.
        LightSetGlobalPowerPrecent(0.0f);
    }

    public override void LateInit()
    {
        float lightConePower = 0.01f;
        idleMovementInstruction = GetEntityByName("IdleInstruction");
        freecamInstruction = GetEntityByName("SpaceInstruction");
        SpriteSetColor(idleMovementInstruction, ref idleMovementColor);
        SpriteSetColor(freecamInstruction, ref freecamInstructionColor);
        freecamMovementInstruction = GetEntityByName("UpwardFreecamInstructions");
        idleInstruction = GetEntityByName("IdlecamInstructions");
        SpriteSetColor(freecamMovementInstruction, ref freecamMovementColor);
        SpriteSetColor(idleInstruction, ref idleInstructionColor);
        enableBlinkInstruction = GetEntityByName("FreecamEnabled");
        SpriteSetColor(enableBlinkInstruction, ref blinkColor);

        leftLight = GetEntityByName("LeftLight");
        LightSourceSetNonMouseAngle(leftLight, -45.0f);
        LightSourceSetConePower(leftLight, ref lightConePower);
        rightLight = GetEntityByName("RightLight");
        LightSourceSetNonMouseAngle(rightLight, 225.0f);
        LightSourceSetConePower(rightLight, ref origin.y);
        returnButton = GetEntityByName("CreditsReturnButton");
        // The delegate is held in a field so that it stays referenced for as long as native code
        // holds the function pointer made from it.
        returnFunc = MainMenu;
        ButtonAddListener(returnButton, Marshal.GetFunctionPointerForDelegate(returnFunc));
        TransformSetPosition(returnButton, ref returnButtonPos);
        particleEmitter = GetEntityByName("SparkleEffect");











    }

    public override void Update(float dt)
    {
        if (!exitFade)
        {
            Vec3 cameraPos = CameraGetPos();
            // The default next position is one idle-scroll step. The stage logic below may
            // override it.
            Vec3 movePos = cameraPos + (movement * down * dt);

            // The previous frame's state is kept so that the time scale changes only on the frame
            // the key is pressed or released.
            oldFastForward = fastForward;
            // Fast-forward works only in idle scroll. While S or Down is held, the Space toggle is
            // not checked.
            if ((InputGetKey(Keys.S) || InputGetKey(Keys.DOWN)) && idleScroll)
            {
                fastForward = true;
            }
            else
            {
                fastForward = false;

                if (InputGetKeyDown(Keys.SPACE))
                {
                    // The stage flags are recomputed from the current y before the mode flips, so
                    // that idle scroll resumes at the right pause.
                    ResetIdleScroll(cameraPos);
                    idleScroll = !idleScroll;
                    showIdleInstructions = !showIdleInstructions;
                }
            }

            // Each branch runs until its visible pair reaches full alpha, and then its flag stops
            // further work. Each branch also clears the other branch's flag, so the next toggle
            // starts a new fade.
            if (showIdleInstructions && !idleFade)
            {
                freeFade = false;
                // The current alpha is read back from the sprites, so a fade that was interrupted
                // continues from where it stopped.
                SpriteGetColor(idleMovementInstruction, out idleMovementColor);
                SpriteGetColor(freecamInstruction, out freecamInstructionColor);
                TextFadeIn(ref idleMovementColor, dt);
                TextFadeIn(ref freecamInstructionColor, dt);
                TextFadeOut(ref idleInstructionColor, dt);
                TextFadeOut(ref freecamMovementColor, dt);
                // The exact comparison works because TextFadeIn clamps alpha to exactly 1.0.
                if (idleMovementColor.w == 1.0f)
                { idleFade = true; }
                SpriteSetColor(idleMovementInstruction, ref idleMovementColor);
                SpriteSetColor(freecamInstruction, ref freecamInstructionColor);
                SpriteSetColor(idleInstruction, ref idleInstructionColor);
                SpriteSetColor(freecamMovementInstruction, ref freecamMovementColor);
            }
            else if (!showIdleInstructions && !freeFade)
            {
                idleFade = false;
                SpriteGetColor(idleInstruction, out idleInstructionColor);
                SpriteGetColor(freecamMovementInstruction, out freecamMovementColor);
                TextFadeIn(ref idleInstructionColor, dt);
                TextFadeIn(ref freecamMovementColor, dt);
                TextFadeOut(ref idleMovementColor, dt);
                TextFadeOut(ref freecamInstructionColor, dt);
                if (freecamMovementColor.w == 1.0f)
                { freeFade = true; }

                SpriteSetColor(idleInstruction, ref idleInstructionColor);
                SpriteSetColor(freecamMovementInstruction, ref freecamMovementColor);
                SpriteSetColor(idleMovementInstruction, ref idleMovementColor);
                SpriteSetColor(freecamInstruction, ref freecamInstructionColor);
            }

            // The time scale is set only when fastForward changes, not on every frame it is held.
            if (fastForward && !oldFastForward)
            {
                SetTimeScale(4.0f);
            }
            else if (!fastForward && oldFastForward)
            {
                SetTimeScale(1.0f);
            }

            // if all credits have been shown, fade out
            if (lightFadeIn) { GlobalFadeIn(dt); LightFadeIn(dt); }
            if (lightFadeOut) { LightFadeOut(dt); }

            // Camera motion is held until the opening light fade ends. Until then the else branch
            // keeps the camera in place.
            if (isActive && !lightFadeIn && !exitFade)
            {
                if (idleScroll)
                {
                    if (!lightFadeIn)
                    {
                        // Startup places the camera at origin, so the exact y test matches on the
                        // first frames. movePos is held at cameraPos until the timer reaches 2 s.
                        if (!teamName && cameraPos.y == origin.y)
                        {
                            if (timer < stillClock)
                            {
                                movePos = cameraPos;
                                timer += dt;
                            }
                            else
                            {
                                timer = 0.0f;
                                teamName = true;
                            }
                        }
                        // Once the camera passes contribsPos it is snapped back onto it. For
                        // example, a y of -1066 becomes -1065, and it is held there for 2 s.
                        if (!contribs && cameraPos.y <= contribsPos)
                        {
                            if (!contribs)
                            {
                                if (timer < stillClock)
                                {
                                    movePos.y = contribsPos;
                                    timer += dt;
                                }
                                else
                                {
                                    timer = 0.0f;
                                    contribs = true;
                                }
                            }
                        }
                        // The first frame at or past end snaps the camera to end. The block below
                        // then holds it there for 1 s.
                        if (!ended && cameraPos.y <= end)
                        {
                            movePos.y = end;
                            ended = true;
                        }

                        // After 1 s the timer resets and lightFadeOut is set. LightFadeOut sets
                        // exit when the cone power reaches 0.
                        if (ended && !exit)
                        {
                            movePos.y = end;
                            if (timer < endPause)
                            {
                                movePos.y = end;
                                timer += dt;
                            }
                            else
                            {
                                timer = 0.0f;
                                lightFadeOut = true;
                            }
                        }

                        if (exit)
                        {
                            Exit();
                        }
                    }
                }
                else
                {
                    // Free camera moves at 4 times the scroll speed in the input's direction.
                    // Above y 0 it snaps to origin, and below end it is clamped to end.
                    int vertical = InputGetVertical();
                    movePos = cameraPos + (movement * 4.0F)* vertical * dt;
                    if (movePos.y > 0.0f)
                    {
                        movePos = origin;
                    }
                    else if (movePos.y < end)
                    {
                        movePos.y = end;
                    }
                }
            }
            else
            {
                movePos = cameraPos;
            }

            // move particles with camera
            TransformSetPosition(particleEmitter, ref movePos);

            // move return button with camera
            Vec3 returnButtonOffset = movePos + returnButtonPos;
            TransformSetPosition(returnButton, ref returnButtonOffset);

            // move instructions with camera
            Vec3 sIPos = movePos + sInstrPos;
            Vec3 spacePos = movePos + spaceInstrPos; ;
            // Only the instruction pair for the current mode follows the camera. The hidden pair
            // stays where it was left.
            if (showIdleInstructions)
            {
                TransformSetPosition(idleMovementInstruction, ref sIPos);
                TransformSetPosition(freecamInstruction, ref spacePos);
            }
            else if (!showIdleInstructions)
            {
                TransformSetPosition(freecamMovementInstruction, ref sIPos);
                TransformSetPosition(idleInstruction, ref spacePos);
            }

            // have light follow camera
            Vec3 lightPos1 = movePos + topLeftCorner;
            TransformSetPosition(leftLight, ref lightPos1);
            Vec3 lightPos2 = movePos + topRightCorner;
            TransformSetPosition(rightLight, ref lightPos2);

            TransformSetPosition(particleEmitter, ref movePos);

            CameraSetPosition(movePos);

        }
        else
        {
            // Exit path from the return button: the camera is frozen and the lights fade until
            // LightFadeOut sets exit.
            LightFadeOut(dt);
        }

        if (exit)
        {
            Exit();
        }

    }


    /// <summary>
    /// Restores mouse-following lights and normal time scale, then switches to the MainMenu scene.
    /// </summary>
    public override void Exit()
    {
        LightSetMouseFollowing(true);
        SetSceneByName("MainMenu");
        SetTimeScale(1.0f);

    }

    public void OnImGuiRender()
    {
        EditorCheckbox("Camera Movement", ref isActive);
        EditorCheckbox("idleScroll", ref idleScroll);
        EditorCheckbox("teamName", ref teamName);
        EditorCheckbox("contribs", ref contribs);
        EditorCheckbox("ended", ref ended);

        EditorCheckbox("fadein", ref lightFadeIn);
        EditorCheckbox("fadeout", ref lightFadeOut);

        EditorDragFloat("Movmeent", ref movement.y);
    }

    /// <summary>
    /// Listener for the return button. It only sets the flag, and Update performs the fade and the
    /// exit.
    /// </summary>
    public void MainMenu()
    {
        exitFade = true;
    }

    /// <summary>
    /// Maps the camera y to the pauses already passed. For example, at y -500 teamName is true and
    /// contribs is false, so the next pause is contribsPos. At y equal to end with the fade-out
    /// running, the fade is reversed back into a fade-in. ended and exit are cleared in every case.
    /// </summary>
    void ResetIdleScroll(Vec3 cameraPos)
    {
        timer = 0.0f;
        KL_Info("Reset");

        if (cameraPos.y >= 0.0f)
        {
            teamName = false;
            contribs = false;
        }
        else if (cameraPos.y < 0.0f && cameraPos.y >= contribsPos)
        {
            teamName = true;
            contribs = false;
        }
        else if (cameraPos.y < contribsPos && cameraPos.y > end)
        {
            teamName = true;
            contribs = true;
        }
        else if (ended && lightFadeOut)
        {
            KL_Info("Made it here");
            lightFadeOut = false;
            lightFadeIn = true;
            dtMult = 2.0f;
        }

        ended = false;
        exit = false;
    }

    /// <summary>
    /// Lerps toward 0.51, just past the 0.5 target, so that the threshold is reached in a finite
    /// number of frames. For example, a power of 0.01 with dt 0.016 and dtMult 2 gives 0.01 + 0.5 ×
    /// 0.032 ≈ 0.026.
    /// </summary>
    void LightFadeIn(float dt)
    {
        float lightConePower;
        LightSourceGetConePower(leftLight, out lightConePower);
        lightConePower = Lerp(lightConePower, 0.51f, dt * dtMult );
        dtMult += dt;
        LightSourceSetConePower(leftLight, ref lightConePower);
        LightSourceSetConePower(rightLight, ref lightConePower);
        if (lightConePower >= 0.5f)
        {
            lightConePower = 0.5f;
            LightSourceSetConePower(leftLight, ref lightConePower);
            LightSourceSetConePower(rightLight, ref lightConePower);
            lightFadeIn = false;
            dtMult = 2.0f;
        }
    }

    /// <summary>
    /// Lerps toward -0.1 so that 0 is crossed, then clamps at 0 and sets exit, which ends the
    /// scene.
    /// </summary>
    void LightFadeOut(float dt)
    {
        float lightConePower;
        LightSourceGetConePower(leftLight, out lightConePower);
        lightConePower = Lerp(lightConePower, -0.1f, dt * dtMult);
        dtMult += dt;
        LightSourceSetConePower(leftLight, ref lightConePower);
        LightSourceSetConePower(rightLight, ref lightConePower);
        if (lightConePower <= 0.0f)
        {
            lightConePower = 0.0f;
            LightSourceSetConePower(leftLight, ref lightConePower);
            LightSourceSetConePower(rightLight, ref lightConePower);
            lightFadeOut = false;
            exit = true;
            dtMult = 2.0f;
        }
    }

    /// <summary>
    /// Lerps toward 1.1 and clamps at 1. It has no flag of its own and keeps running while
    /// lightFadeIn is set.
    /// </summary>
    void GlobalFadeIn(float dt)
    {
        float globalPower;
        LightGetGlobalPowerPrecent(out globalPower);
        globalPower = Lerp(globalPower, 1.1f, dt * globaldtMult);
        globaldtMult += dt;
        LightSetGlobalPowerPrecent(globalPower);
        if (globalPower > 1f)
        {
            globalPower = 1.0f;
            LightSetGlobalPowerPrecent(1.0f);
            globaldtMult = 2.0f;
        }
    }

    /// <summary>
    /// Overshoots to a target of 2 and then clamps at 1. With textFadeMult 8 and dt 0.016, t is
    /// 0.128, so an alpha of 0 becomes 0.256 in one frame.
    /// </summary>
    void TextFadeIn(ref Vec4 color, float dt)
    {
        color.w = Lerp(color.w, 2.0f, dt * textFadeMult);
        if (color.w > 1.0f) { color.w = 1.0f; }
    }
    void TextFadeOut(ref Vec4 color, float dt)
    {
        color.w = Lerp(color.w, -1.0f, dt * textFadeMult);
        if (color.w < 0.0f) { color.w = 0.0f; }
    }
    public float Lerp(float a, float b, float dt)
    {
        // Clamping t keeps a long frame from carrying the result past b.
        dt = Math.Clamp(dt, 0, 1);
        return (a + (b - a) * dt);
    }

}
