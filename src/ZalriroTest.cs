using System;
using System.Collections.Generic;

class ZalriroTest : KL_Script
{
  bool isJumping;

  float jumpTimeCounter;

  /// <summary>
  /// Upward jump speed is jumpForce times jumpHeightMult, 1300 × 0.5 = 650 per jump frame; a hazard
  /// hit uses the full 1300.
  /// </summary>
  float jumpForce = 1300;
  float jumpHeightMult = 0.5f;

  bool isGrounded = true;

  /// <summary>
  /// Seconds that W can be held to keep the jump going; at dt 0.016 that is about 13 frames.
  /// </summary>
  float jumpTime = 0.2f;

  /// <summary>
  /// Scales dt in the shrink lerp, so at dt 0.016 each frame moves 0.096 of the way to zero.
  /// </summary>
  float firstSpeed = 6;

  IntPtr testLight = IntPtr.Zero;

  /// <summary>
  /// Seconds after a stun starts before the next click can start another.
  /// </summary>
  float stunCooldown = 3;

  //for ceiling contact
  bool touchingCeiling;
  /// <summary>
  /// A stun runs in two phases: preStun shrinks the player's light, then stun spawns a separate
  /// light and brings the player's light power back.
  /// </summary>
  bool preStun;
  bool stun;

  /// <summary>
  /// Radius and power read in Startup, which the stun phases shrink from and restore to.
  /// </summary>
  float firstStartRad;
  float startPow;
  float currentRad;
  float currentPow;
  float secondLerpedRad;
  float lerpedPow;

  float stunTimer;

  bool stunExists;

  //FOR DEATH POPUPS
  Vec3 spawnPoint;

  Vec3 InstPos = new Vec3(0, 0, 1);
  /// <summary>
  /// Base sorting layer for the death pop-up; the foreground draws one layer above it and both
  /// texts two above.
  /// </summary>
  int RenderLayer = 10000;
  /// <summary>
  /// Holds the four pop-up handles in a fixed order: background, foreground, title and hint.
  /// </summary>
  public List<IntPtr> PopUp = new List<IntPtr>();

  IntPtr BG = IntPtr.Zero;
  IntPtr FG = IntPtr.Zero;
  IntPtr GameOverText = IntPtr.Zero;
  IntPtr Text = IntPtr.Zero;

  bool Dead = false;

  public override void Startup(IntPtr parent)
  {
    Parent = parent;

    KL_Script.CameraUnTarget();

    Vec3 pos = new Vec3(0, 0, 0);
    KL_Script.TransformGetPosition(parent, out pos);
    KL_Script.CameraSetPosition(pos);

    KL_Script.CameraSetTarget(parent);

    // Fills the list with four empty slots, so InstantiateDeathPopUp can assign PopUp[0] to
    // PopUp[3] by index.
    PopUp.Add(BG);
    PopUp.Add(FG);
    PopUp.Add(GameOverText);
    PopUp.Add(Text);

    KL_Script.LightSourceGetLightRadius(Parent, out firstStartRad);
    KL_Script.LightSourceGetLightPower(Parent, out startPow);

    currentRad = firstStartRad;
    currentPow = startPow;

    // Until a checkpoint is touched, a respawn returns the player to this starting position.
    KL_Script.TransformGetPosition(Parent, out spawnPoint);

    // Delays the scale change by 0.1 seconds of game time.
    waitToScaleTimer = waitTime;
    RecordedTimeScale = KL_Script.GetTimeScale();
  }

  float waitToScaleTimer;
  float waitTime = 0.1f;

  public override void Update(float dt)
  {
    // Runs once: after the timer crosses zero it stays at or below zero, so the scale is set only
    // that frame.
    if (waitToScaleTimer > 0)
    {
      waitToScaleTimer -= dt;
      if (waitToScaleTimer <= 0)
      {
        Vec3 vec = new Vec3(0.5f, 0.5f, 1);
        KL_Script.TransformSetScale(Parent, ref vec);
      }
    }

    Movement(dt);
    DumbStun(dt);

    // DumbStun reads the same click earlier in the frame, so a respawn click also starts a stun if
    // the cooldown has run out.
    if (Dead && KL_Script.InputGetMouseButtonDown(MouseButton.Button1))
      DestroyPopUp();
  }

  public void Movement(float dt)
  {
    // While grounded the jump window is refilled every frame, so the 0.2 seconds only start
    // counting after the player leaves the ground.
    if (isGrounded)
    {
      isJumping = true;
      jumpTimeCounter = jumpTime;
    }

    // A fresh press restarts the window even in the air, unless the player is against a ceiling.
    if (KL_Script.InputGetKeyDown(Keys.W) && !touchingCeiling)
    {
      isJumping = true;
      jumpTimeCounter = jumpTime;
    }

    if (KL_Script.InputGetKeyUp(Keys.W))
    {
      isJumping = false;
    }

    // The set velocity replaces the whole vector, so horizontal speed is zero on each jump frame.
    if (KL_Script.InputGetKey(Keys.W) && isJumping)
    {
      if (jumpTimeCounter > 0)
      {
        float jumpVel = jumpForce * jumpHeightMult;
        Vec3 vel = new Vec3(0, jumpVel, 0);
        KL_Script.PhysicsSetVelocity(Parent, ref vel);

        jumpTimeCounter -= dt;
      }
      else
        isJumping = false;
    }
  }

  public void DumbStun(float dt)
  {
    if (KL_Script.InputGetMouseButtonDown(MouseButton.Button1) && stunTimer <= 0)
    {
      stunTimer = stunCooldown;
      preStun = true;
      // A restore still running from the last stun ends, so this stun spawns its own light.
      stun = false;
      stunExists = false;
    }

    if (stunTimer > 0)
        stunTimer -= dt;

    if (preStun)
    {
      // Example: radius 500 at t 0.096 becomes 452, then 409, and so on, until it is 50 or less.
      if (currentRad > 50f)
      {
        secondLerpedRad = Lerp(currentRad, 0, dt * firstSpeed);
        currentRad = secondLerpedRad;

        lerpedPow = Lerp(currentPow, 1f, dt * firstSpeed);
        currentPow = lerpedPow;

        KL_Script.LightSourceSetLightRadius(Parent, ref secondLerpedRad);

        KL_Script.LightSourceSetLightPower(Parent, ref lerpedPow);
      }
      else
      {
        // Resets the tracked values for the next stun; the stun phase restores the light's radius
        // and lerps its power up from zero.
        currentRad = firstStartRad;
        currentPow = 0;

        stun = true;
        preStun = false;
      }
    }

    if (stun)
    {
      if (!stunExists)
      {
        testLight = KL_Script.CreateEntity("LightStun", "Zalriro");
        // The first stun light gets the tag "stun"; while one with that tag exists, a new one is
        // tagged "stun2".
        if (KL_Script.GetEntityByTag("stun") == IntPtr.Zero)
          KL_Script.EntitySetTag(testLight, "stun");
        else
          KL_Script.EntitySetTag(testLight, "stun2");

        Vec3 playerPos;
        KL_Script.TransformGetPosition(Parent, out playerPos);
        KL_Script.TransformSetPosition(testLight, ref playerPos);

        stunExists = true;
      }

      KL_Script.LightSourceSetLightRadius(Parent, ref firstStartRad);
      
      // Lerping with t = dt only approaches startPow without reaching it, so the 0.001 margin lets
      // the phase end; with startPow 1 and dt 0.016 power goes 0, 0.016, 0.032 and so on.
      if (currentPow < startPow - 0.001f)
      {
        lerpedPow = Lerp(currentPow, startPow, dt);
        currentPow = lerpedPow;

        KL_Script.LightSourceSetLightPower(Parent, ref lerpedPow);
      }
      else
      {
        // Clearing stunExists lets the next stun spawn its own light.
        stunExists = false;
        stun = false;
      }
    }      
  }

  public void OnCollisionEnter(IntPtr other)
  {
    Section section;
    KL_Script.DynamicColliderGetCollisionInfo(Parent, other, out section);
    string tag;
    KL_Script.EntityGetTag(other, out tag);

    if (section == Section.eBottom)
    {
      isGrounded = true;
    }

    // A hazard touched while already dead doesn't open a second pop-up.
    if (tag == "Hazard" && !Dead)
    {
      Dead = true;
      Vec3 vel = new Vec3(0, jumpForce, 0);
      
      KL_Script.PhysicsSetVelocity(Parent, ref vel);

      InstantiateDeathPopUp();
    }

    if (tag == "Checkpoint")
    {
      // Stores the checkpoint's position as the respawn point, then deletes the checkpoint so it
      // can't trigger again.
      KL_Script.TransformGetPosition(other, out spawnPoint);
      KL_Script.DeleteEntity(other);
    }

    if (section == Section.eTop)
    {
      // Hitting a ceiling ends the jump, and touchingCeiling blocks a new W press until
      // OnCollisionExit clears it.
      isJumping = false;
      touchingCeiling = true;
    }
  }

  public void OnCollisionStay(IntPtr other)
  {
    Section section;
    KL_Script.DynamicColliderGetCollisionInfo(Parent, other, out section);

    if (section == Section.eTop)
      touchingCeiling = true;
  }

  public void OnCollisionExit(IntPtr other)
  {
    Section section;
    KL_Script.DynamicColliderGetCollisionInfo(Parent, other, out section);

    if (section == Section.eBottom)
    {
      // Once grounding ends, Movement stops refilling the jump window.
      isGrounded = false;
      KL_Script.KL_Info(isGrounded.ToString());
    }

    if (section == Section.eTop)
    {
      touchingCeiling = false;
    }
  }

  public void InstantiateDeathPopUp()
  {
    //Instantiate
    InstPos = KL_Script.CameraGetPos();

    //BG
    PopUp[0] = KL_Script.CreateEntity("TooltipBG", "DeathPopUp");

    Vec3 popUpPos = new Vec3(0, 0, 1);
    popUpPos = AddVecThrees(popUpPos, InstPos);
    KL_Script.TransformSetPosition(PopUp[0], ref popUpPos);
    Vec3 popUpScale = new Vec3(32, 19, 1);
    KL_Script.TransformSetScale(PopUp[0], ref popUpScale);
    KL_Script.SpriteSetLayer(PopUp[0], ref RenderLayer);

    //FG
    PopUp[1] = KL_Script.CreateEntity("TooltipFG", "DeathPopUp");

    Vec3 popUpPos2 = new Vec3(0, 0, 1);
    popUpPos2 = AddVecThrees(popUpPos2, InstPos);
    KL_Script.TransformSetPosition(PopUp[1], ref popUpPos2);
    Vec3 popUpScale2 = new Vec3(29.5f, 16.5f, 1);
    KL_Script.TransformSetScale(PopUp[1], ref popUpScale2);
    int FGLayer = RenderLayer + 1;
    KL_Script.SpriteSetLayer(PopUp[1], ref FGLayer);

    //Game Over Text
    PopUp[2] = KL_Script.CreateEntity("TooltipText", "DeathPopUp");

    Vec3 titlePos = new Vec3(0, 150, 1);
    titlePos = AddVecThrees(titlePos, InstPos);
    KL_Script.TransformSetPosition(PopUp[2], ref titlePos);
    int titleLayer = RenderLayer + 2;
    KL_Script.SpriteSetLayer(PopUp[2], ref titleLayer);
    KL_Script.TextSetText(PopUp[2], "YOU DIED", 160);

    //GameOverRetry
    PopUp[3] = KL_Script.CreateEntity("TooltipText", "DeathPopUp");

    Vec3 hintPos = new Vec3(0, -150, 1);
    hintPos = AddVecThrees(hintPos, InstPos);
    KL_Script.TransformSetPosition(PopUp[3], ref hintPos);
    int hintLayer = RenderLayer + 2;
    KL_Script.SpriteSetLayer(PopUp[3], ref hintLayer);
    KL_Script.TextSetText(PopUp[3], "Left-click to respawn on your last checkpoint", 40);

    // The current time scale is saved before time is frozen, so DestroyPopUp can restore it.
    RecordedTimeScale = KL_Script.GetTimeScale();
    KL_Script.SetTimeScale(0);
  }

  public void DestroyPopUp()
  {
    //Delete pop up and reset time
    for (int i = 0; i < PopUp.Count; i++)
    {
      KL_Script.DeleteEntity(PopUp[i]);
      // The slots are set back to zero rather than removed, so the list keeps four entries for the
      // next death.
      PopUp[i] = IntPtr.Zero;
    }

    //Reset position to last checkpoint
    KL_Script.TransformSetPosition(Parent, ref spawnPoint);

    Dead = false;
    KL_Script.SetTimeScale(RecordedTimeScale);
  }

  public Vec3 AddVecThrees(Vec3 a, Vec3 b)
  {
    float X = a.x + b.x;
    float Y = a.y + b.y;
    float Z = a.z + b.z;
    return new Vec3(X, Y, Z);
  }

  public float Lerp(float a, float b, float t)
  {
    // t is not clamped, so a t above 1 passes b; for example, Lerp(500, 0, 0.096) returns 452.
    return a + (b - a) * t;
  }

  float RecordedTimeScale;

  public override void Exit()
  {
    // Restores the time scale recorded in Startup or at death, so leaving while the pop-up is open
    // doesn't leave time frozen.
    KL_Script.SetTimeScale(RecordedTimeScale);
  }
}
