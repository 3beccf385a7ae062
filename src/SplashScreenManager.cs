/*
 * Plays the startup splash by sweeping a light across three logo screens in turn, then loads the
 * main menu. Each phase eases the light angle from 270 down to 90, holds it there for showTime,
 * and eases it on toward -90. Once the angle passes -50, the phase hides its sprites, shows the
 * next screen and resets the angle and timers. The phase flags are set in order, and the if-else
 * chain runs only the first unfinished phase. Any mouse button, Space, Enter or Escape skips
 * straight to Exit, and Exit also runs when the third phase ends.
 */
using System;
using System.Collections.Generic;

class SplashScreenManager : KL_Script
{

    const float zero = 0.0f;
    const float ninety = 90.0f;
    const float oneEighty = 180.0f;
    const float twoSeventy = 270.0f;
    /// <summary>
    /// The light's aim in degrees. Every sweep starts from 270.
    /// </summary>
    float angle = twoSeventy;
    float dtMult = 2f;
    bool firstPhase = false;
    bool secondPhase = false;
    bool thirdPhase = false;
    const float showTime = 1.5f;
    /// <summary>
    /// An eased lerp never quite reaches 90, so the angle is snapped to 90 once it drops below
    /// 90.1.
    /// </summary>
    const float stopAngle = ninety + 0.1f;
    const float offScreenAngle = -50.0f;
    IntPtr DigiLogo = IntPtr.Zero;
    IntPtr FmodLogo = IntPtr.Zero;
    IntPtr LuminosityLogo = IntPtr.Zero;
    List<IntPtr> CopyRightText = new List<IntPtr>();
    IntPtr Presents = IntPtr.Zero;
    bool lightComplete = false;
    IntPtr LightSource = IntPtr.Zero;
    bool digiShown = false;
    bool fmodShown = false;
    bool luminShown = false;
    /// <summary>
    /// Seconds the light has held at 90 in the current phase.
    /// </summary>
    float globaldt = 0;
    float timer = 0;

    public override void Startup(IntPtr parent)
    {
        Parent = parent;

        DigiLogo = GetEntityByName("DigiLogo");
        FmodLogo = GetEntityByName("FmodLogo");
        LuminosityLogo = GetEntityByName("LuminosityLogo");
        Presents = GetEntityByName("PresentsTitle");
        LightSource = GetEntityByName("LightSource");

        CopyRightText.Add(GetEntityByName("CopyrightText"));
        CopyRightText.Add(GetEntityByName("CopyrightTextCont"));

        // Only the first screen's sprites start visible. The others are enabled as the phases
        // change.
        EntityComponentSetEnabled(FmodLogo, ComponentType.eSprite, false);
        EntityComponentSetEnabled(LuminosityLogo, ComponentType.eSprite, false);
        EntityComponentSetEnabled(Presents, ComponentType.eSprite, false);

        // With mouse following off, the angle set here aims the light. Exit turns mouse following
        // back on.
        LightSetMouseFollowing(false);
        LightSetNonMouseAngle(angle);
    }

    public override void Update(float dt)
    {

        bool goAway = InputGetMouseButton(MouseButton.Button1) || InputGetMouseButton(MouseButton.Button2);
        bool goAway2 = InputGetKey(Keys.SPACE) || InputGetKey(Keys.ENTER) || InputGetKey(Keys.ESCAPE);
        if (goAway || goAway2)
        {
            MusicManager.leaving = true;
            Exit();
        }

        timer += dt;

        // Nothing moves for the first half second after load.
        if (timer > 0.5f)
        {
            if (firstPhase == false)
            {

                if (angle > stopAngle && lightComplete == false && digiShown == false)
                {
                    // dtMult grows by dt each frame, so the ease speeds up through the sweep.
                    angle = Lerp(angle, ninety, dt * dtMult);
                    dtMult += dt;
                }
                else if (angle < stopAngle && lightComplete == false && digiShown == false)
                {
                    lightComplete = true;
                    // The speed built up on the way in becomes the starting speed for the way out.
                    // For example, a dtMult of 3 becomes 1 / 0.6 ≈ 1.67, so a faster entry gives a
                    // slower exit.
                    dtMult = 1 / (dtMult / 5.0f);
                    angle = ninety;
                }

                if (lightComplete == true && digiShown == false && globaldt < showTime)
                {
                    globaldt += dt;
                }
                else if (globaldt > showTime)
                {
                    digiShown = true;
                }

                if (digiShown == true && lightComplete == true)
                {
                    // The target is -90, but the phase ends at -50, before the ease slows down
                    // near the target.
                    angle = Lerp(angle, -(ninety), dt * dtMult);
                    dtMult += dt;
                }

                if (angle < offScreenAngle)
                {
                    angle = twoSeventy;
                    globaldt = 0;
                    dtMult = 2f;
                    lightComplete = false;

                    firstPhase = true;
                    EntityComponentSetEnabled(DigiLogo, ComponentType.eSprite, false);
                    foreach (IntPtr ent in CopyRightText)
                        EntityComponentSetEnabled(ent, ComponentType.eSprite, false);
                    EntityComponentSetEnabled(FmodLogo, ComponentType.eSprite, true);
                }
            }
            else if (secondPhase == false)
            {
                if (angle > stopAngle && lightComplete == false && fmodShown == false)
                {
                    angle = Lerp(angle, ninety, dt * dtMult);
                    dtMult += dt;
                }
                else if (angle < stopAngle && lightComplete == false && fmodShown == false)
                {
                    lightComplete = true;
                    dtMult = 1 / (dtMult / 5.0f);
                    angle = ninety;
                }

                if (lightComplete == true && fmodShown == false && globaldt < showTime)
                {
                    globaldt += dt;
                }
                else if (globaldt > showTime)
                {
                    fmodShown = true;
                }

                if (fmodShown == true && lightComplete == true)
                {
                    angle = Lerp(angle, -(ninety), dt * dtMult);
                    dtMult += dt;
                }

                if (angle < offScreenAngle)
                {
                    angle = twoSeventy;
                    globaldt = 0;
                    dtMult = 2f;
                    lightComplete = false;

                    secondPhase = true;
                    EntityComponentSetEnabled(FmodLogo, ComponentType.eSprite, false);
                    EntityComponentSetEnabled(LuminosityLogo, ComponentType.eSprite, true);
                    EntityComponentSetEnabled(Presents, ComponentType.eSprite, true);
                }
            }
            else if (thirdPhase == false)
            {

                if (angle > stopAngle && lightComplete == false && luminShown == false)
                {
                    angle = Lerp(angle, ninety, dt * dtMult);
                    dtMult += dt;
                }
                else if (angle < stopAngle && lightComplete == false && luminShown == false)
                {
                    lightComplete = true;
                    dtMult = 1 / (dtMult / 5.0f);
                    angle = ninety;
                }

                if (lightComplete == true && luminShown == false && globaldt < showTime)
                {
                    // During the last hold the music is flagged to leave, the same as when the
                    // user skips.
                    MusicManager.leaving = true;
                    globaldt += dt;
                }
                else if (globaldt > showTime)
                {
                    luminShown = true;
                }

                if (luminShown == true && lightComplete == true)
                {
                    angle = Lerp(angle, -(ninety), dt * dtMult);
                    dtMult += dt;
                }

                if (angle < offScreenAngle)
                {
                    angle = twoSeventy;
                    // globaldt and dtMult are not reset here because no phase follows.
                    lightComplete = false;

                    thirdPhase = true;
                    EntityComponentSetEnabled(LuminosityLogo, ComponentType.eSprite, false);
                    EntityComponentSetEnabled(Presents, ComponentType.eSprite, false);
                }
            }

            LightSetNonMouseAngle(angle);

            if (thirdPhase == true)
            {
                Exit();
            }
        }
    }

    public override void Exit()
    {
        // Turns the scene light off and hands it back to the mouse before the main menu loads.
        LightSourceSetIsOn(LightSource, false);
        LightSetMouseFollowing(true);
        SetSceneByName("MainMenu");
    }

    public float Lerp(float a, float b, float dt)
    {
        // The factor is clamped to [0, 1], so a long frame lands on the target instead of
        // overshooting it.
        dt = Math.Clamp(dt, 0, 1);
        float x = a + (b - a) * dt;
        return x;
    }
}
