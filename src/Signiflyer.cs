/*
 * A glowing collectible bobs up and down around its spawn point while its light radius pulses and
 * three sparks trace a looping figure around it. Startup numbers the flyer and sets the bob and
 * light values. LateInit, which needs the managers in the scene, spawns the sparks and registers
 * the flyer. Each Update animates the flyer until the player comes close, then reports the pickup
 * once and runs a timed sequence: the sparks burst outward, pause, then fly into the player while
 * fading, and the light fades with them. When all three sparks are done the flyer deletes its own
 * entity, and Exit deletes the sparks.
 */
using System;


public class Signiflyer : KL_Script
{

    // IDs
    static int IDCounter = 0;
    public int ID = 0;
    IntPtr firstLilGuy = IntPtr.Zero;
    IntPtr secondLilGuy = IntPtr.Zero;
    IntPtr thirdLilGuy = IntPtr.Zero;
    
    // animations
    Vec3 partSize = new Vec3(0.25f, 0.25f, 1);

    /// <summary>
    /// Phase of the spark figure, wrapped back to 0 after 2π. The two offsets place the second and
    /// third spark 1 and 3 units of t further along the same curve.
    /// </summary>
    float t = 0;
    float tFirstOffset = 1;
    float tSecondOffset = 3f;
    float scaleMult = 15;
    Vec3 myPos = new Vec3();

    Vec3 startingPos = new Vec3();

    Vec3 bobPointA = new Vec3();
    Vec3 bobPointB = new Vec3();

    /// <summary>
    /// The bob points lie this far above and below the start, and the same value widens the pickup
    /// range in Update.
    /// </summary>
    float bobbingDist = 25;

    bool moveToA = false;
    bool moveToB = false;

    float radiusA = 30f;
    float radiusB = 20f;
    float currentRad = 0;
    float lerpedRad = 0;
    bool lerpToB = true;
    bool lerpToA = false;

    bool doThisOnce = true;
    /// <summary>
    /// After a pickup the sparks burst outward for this many seconds, then wait out pauseTime.
    /// pauseTime is counted down in place, so the pause happens only once.
    /// </summary>
    float moveAwayTime = 0.15f;
    float awayTimer = 0;
    float awaySpeed = 12;
    bool pauseMovement = false;
    float pauseTime = 0.2f;

    bool goToPlayer = false;
    float dtMultATowards = 7;
    bool grabbedA = false;
    Vec3 currentScaleA = new Vec3();
    Vec3 lerpScaleA = new Vec3();
    Vec4 lerpColorA = new Vec4();
    float dtMultBTowards = 7;
    bool grabbedB = false;
    Vec3 currentScaleB = new Vec3();
    Vec3 lerpScaleB = new Vec3();
    Vec4 lerpColorB = new Vec4();
    float dtMultCTowards = 7;
    bool grabbedC = false;
    Vec3 currentScaleC = new Vec3();
    Vec3 lerpScaleC = new Vec3();
    Vec4 lerpColorC = new Vec4();

    bool completeA = false;
    bool completeB = false;
    bool completeC = false;
    /// <summary>
    /// Both bounds are 10, so FlyToPlayer raises every towards value of 7 to 10. At 60 fps each
    /// spark then closes about a sixth of its gap per frame.
    /// </summary>
    float minTowardsSpeed = 10f;
    float maxTowardsSpeed = 10f;
    Vec4 endColor = new Vec4(1, 1, 1, 0);
    float scaleSpeed = 7;
    float colorSpeed = 3.5f;
    Vec4 currentColorA = new Vec4(0, 1, 1, 1);
    Vec4 currentColorB = new Vec4(0, 1, 1, 1);
    Vec4 currentColorC = new Vec4(0, 1, 1, 1);

    float currentLightPower = 0;
    float lerpedLightPower = 0;
    

    bool collected = false;
    // Set when the flyer is deleted: one collected before is deleted as it registers, and then
    // gets this frame's Update all the same.
    bool deleted = false;

    CollectibleManager collectManager;
    PlayerManager playerManager;

    Vec3 playerPos;

    public void ResetIDCounter()
    {
        IDCounter = 0;
    }

    public override void Startup(IntPtr parent)
    {

        // Gets ID
        ID = IDCounter;
        IDCounter++;

        Parent = parent;

        TransformGetPosition(Parent, out startingPos);

        // Only y differs between the two points, by ±25, and z is fixed at 1. For example, a start
        // y of 100 gives 125 and 75.
        bobPointA = new Vec3(startingPos.x, startingPos.y + bobbingDist, 1);
        bobPointB = new Vec3(startingPos.x, startingPos.y - bobbingDist, 1);

        // The radius starts at 30 with lerpToB set, so the first pulse shrinks toward 20.
        currentRad = radiusA;
        // The light power at spawn is where the fade after collection starts from.
        LightSourceGetLightPower(Parent, out currentLightPower);
   
        currentScaleA = partSize;
        currentScaleB = partSize;
        currentScaleC = partSize;

        // The roll picks the first bob direction. From here on exactly one of moveToA and moveToB
        // is true, because AnimateSigniflyer only ever swaps them.
        if(RangeInt(0, 1) == 1)
        {
            moveToA = true;
        }
        else
        {
            moveToB = true;
        }
    }

    /// <summary>
    /// Finds the two managers, makes the three sparks and registers the flyer. Every flyer of the
    /// scene has its ID by now, so the counter starts again from 0 for the next scene.
    /// </summary>
    public override void LateInit()
    {
        KL_Script script;
        EntityGetKLScript(GetEntityByTag("CollectibleManager"), out script);
        collectManager = (CollectibleManager)script;
        EntityGetKLScript(GetEntityByTag("PlayerManager"), out script);
        playerManager = (PlayerManager)script;

        firstLilGuy = MakeLilGuy(currentColorA);
        secondLilGuy = MakeLilGuy(currentColorB);
        thirdLilGuy = MakeLilGuy(currentColorC);

        collectManager.SigniflyerRegister(this);
        ResetIDCounter();
    }

    /// <summary>
    /// Spawns one spark at partSize scale with the given tint. AnimateSigniflyer sets its position
    /// each frame.
    /// </summary>
    IntPtr MakeLilGuy(Vec4 color)
    {
        IntPtr lilGuy = CreateEntity("FlyerPart", "csharpobjects");
        TransformSetScale(lilGuy, ref partSize);
        SpriteSetColor(lilGuy, ref color);
        return lilGuy;
    }

    public override void Update(float dt)
    {
        if (deleted)
            return;
        // myPos is read before this frame's animation moves the parent. MoveAway and the spark
        // figure therefore use the position left by the previous frame.
        TransformGetPosition(Parent, out myPos);

        if (!collected)
        {
            AnimateSigniflyer(dt);

            TransformGetPosition(playerManager.currentPlayer, out playerPos);
            // The pickup range is radiusA + bobbingDist = 55 units, measured in x and y only.
            // collected flips once, so the manager call and the sound happen a single time.
            if (GetDistanceToPoint(Parent, playerPos) < radiusA + bobbingDist)
            {
                collected = true;
                collectManager.SigniflyerCollected(this);
                SoundPlay("Collect", "SFX", false, 0.5f);
            }
            return;
        }

        // Collected: the sparks first burst away from the centre, pause, then fly to the player,
        // shrinking and fading, while the flyer's light fades.
        TransformGetPosition(playerManager.currentPlayer, out playerPos);
        // Three stages run in order: about 0.15 s of MoveAway, then the 0.2 s pause, then
        // FlyToPlayer until each spark is done.
        if (awayTimer < moveAwayTime)
        {
            awayTimer += dt;
            MoveAway(firstLilGuy, dt);
            MoveAway(secondLilGuy, dt);
            MoveAway(thirdLilGuy, dt);
        }
        else if (!goToPlayer)
        {
            pauseTime -= dt;
            goToPlayer = pauseTime <= 0;
        }
        else
        {
            // The || short-circuits, so a spark that has finished is no longer moved, scaled or
            // recoloured.
            completeA = completeA || FlyToPlayer(firstLilGuy, ref currentScaleA, ref currentColorA, dtMultATowards, dt);
            completeB = completeB || FlyToPlayer(secondLilGuy, ref currentScaleB, ref currentColorB, dtMultBTowards, dt);
            completeC = completeC || FlyToPlayer(thirdLilGuy, ref currentScaleC, ref currentColorC, dtMultCTowards, dt);
        }

        // The power fades exponentially. Each frame keeps 1 - dt*3.5 of it, about 94% at 60 fps,
        // so it nears 0 without reaching it.
        lerpedLightPower = Lerp(currentLightPower, 0, dt * colorSpeed);
        currentLightPower = lerpedLightPower;
        LightSourceSetLightPower(Parent, ref currentLightPower);

        // The parent stays alive until all three sparks have reported done.
        if (completeA && completeB && completeC)
        {
            DeleteEntity(Parent);
        }
    }

    void MoveAway(IntPtr lilGuy, float dt)
    {
        TransformGetPosition(lilGuy, out Vec3 lilGuyPos);
        // The target is the spark's own offset from the centre, doubled. With a factor of dt*12
        // (0.2 at 60 fps), a spark 10 units right of the centre moves 2 units further right, so
        // the burst speeds up each frame.
        Vec3 away = lilGuyPos + (lilGuyPos - myPos);
        MoveAnim(lilGuy, away, dt * awaySpeed);
    }

    /// <summary>
    /// True once the spark has reached the player or faded out.
    /// </summary>
    bool FlyToPlayer(IntPtr lilGuy, ref Vec3 scale, ref Vec4 color, float towards, float dt)
    {
        MoveAnim(lilGuy, playerPos, dt * Math.Max(minTowardsSpeed, Math.Min(maxTowardsSpeed, towards)));
        // x and y shrink toward 0 while z stays at 1.
        scale = LerpVec3(scale, new Vec3(0, 0, 1), dt * scaleSpeed);
        TransformSetScale(lilGuy, ref scale);
        color = LerpVec4(color, endColor, dt * colorSpeed);
        SpriteSetColor(lilGuy, ref color);
        // From an alpha of 1, each frame keeps 1 - dt*3.5 of the alpha. At 60 fps it passes 0.05
        // after about 50 frames (0.83 s), which ends the spark even if it never gets within 10
        // units.
        return GetDistanceToPoint(lilGuy, playerPos) <= 10f || color.w <= 0.05f;
    }

    public void AnimateSigniflyer(float dt)
    {

        

        



        // Both direction blocks run in the same call, so a switch from A to B already moves toward
        // B in that frame. The switch happens within 10 units of a point, and the two points are
        // 50 apart.
        if (moveToA)
        {
            MoveAnim(Parent, bobPointA, dt * 0.5f);
            if (GetDistanceToPoint(Parent, bobPointA) <= 10f)
            {
                moveToB = true;
                moveToA = false;
            }
        }

        if (moveToB)
        {
            MoveAnim(Parent, bobPointB, dt * 0.5f);
            
            if (GetDistanceToPoint(Parent, bobPointB) <= 10f)
            {
                moveToA = true;
                moveToB = false;
            }

        }

        // The radius eases toward 20, then back toward 30. An eased lerp slows near its target, so
        // the swap happens within 1 unit of it instead of at the exact value.
        if (lerpToB)
        {
            lerpedRad = Lerp(currentRad, radiusB, dt * 1.5f);

            currentRad = lerpedRad;
            LightSourceSetLightRadius(Parent, ref currentRad);

            if (currentRad <= radiusB + 1)
            {
                lerpToA = true;
                lerpToB = false;
            }
        }

        if (lerpToA)
        {
            lerpedRad = Lerp(currentRad, radiusA, dt * 1.5f);

            currentRad = lerpedRad;
            LightSourceSetLightRadius(Parent, ref currentRad);

            if (currentRad >= radiusA - 1)
            {
                lerpToB = true;
                lerpToA = false;
            }
        }
            

        // Wrapping at 2π keeps the figure continuous because sin(3t) and sin(4t) both repeat over
        // that span. Only the small overshoot past 2π is lost.
        t += dt;
        if (t > Math.PI * 2)
            t = 0;

        // Each spark follows x = sin(3t + π/4), y = sin(4t), scaled to ±15 units around myPos. At
        // t = 0, for example, the first spark sits at (10.6, 0) from the centre.
        Vec3 firstPos = new Vec3((float)Math.Sin(3 * t + Math.PI / 4), (float)Math.Sin(4 * t), 0) * scaleMult + myPos;
        Vec3 secondPos = new Vec3((float)Math.Sin(3 * (t + tFirstOffset) + Math.PI / 4), (float)Math.Sin(4 * (t + tFirstOffset)), 0) * scaleMult + myPos;
        Vec3 thirdPos = new Vec3((float)Math.Sin(3 * (t + tSecondOffset) + Math.PI / 4), (float)Math.Sin(4 * (t + tSecondOffset)), 0) * scaleMult + myPos;

        TransformSetPosition(firstLilGuy, ref firstPos);
        TransformSetPosition(secondLilGuy, ref secondPos);
        TransformSetPosition(thirdLilGuy, ref thirdPos);
    }

    public float GetDistanceToPoint(IntPtr entityA, Vec3 pos)
    {
        TransformGetPosition(entityA, out Vec3 posA);

        // The distance is planar: z is ignored for the 10-unit arrival checks and the pickup
        // range.
        return (float)Math.Sqrt(Math.Pow(posA.x - pos.x, 2) + Math.Pow(posA.y - pos.y, 2));
    }

    public void MoveAnim(IntPtr Entity, Vec3 EndPos, float dt)
    {
        TransformGetPosition(Entity, out Vec3 startPos);

        // The fraction is not clamped: 0 leaves the entity in place and 1 lands it on EndPos.
        Vec3 currentPos = LerpVec3(startPos, EndPos, dt);

        TransformSetPosition(Entity, ref currentPos);
    }

    public Vec3 LerpVec3(Vec3 startPos, Vec3 endPos, float t)
    {
        float x = Lerp(startPos.x, endPos.x, t);
        float y = Lerp(startPos.y, endPos.y, t);
        float z = Lerp(startPos.z, endPos.z, t);

        return new Vec3(x, y, z);
    }

    public Vec4 LerpVec4(Vec4 startVec, Vec4 endVec, float t)
    {
        float x = Lerp(startVec.x, endVec.x, t);
        float y = Lerp(startVec.y, endVec.y, t);
        float z = Lerp(startVec.z, endVec.z, t);
        float w = Lerp(startVec.w, endVec.w, t);

        return new Vec4(x, y, z, w);
    }

    public float Lerp(float a, float b, float t)
    {
        // This lerp is unclamped. For example, t = 0.25 between 30 and 20 gives 27.5.
        return a + (b - a) * t;
    }

    public override void Exit()
    {
        deleted = true;
        DeleteEntity(firstLilGuy);
        DeleteEntity(secondLilGuy);
        DeleteEntity(thirdLilGuy);
    }
}
