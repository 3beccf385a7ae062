/*
 * Fades its own sprite in and out by the player's distance. It reads its position once at Startup,
 * flips the sprite when the parent is tagged RC, and finds the PlayerManager in LateInit. Each
 * frame it fades in over a 0.5 duration within 300 units and fades out over 0.25 beyond that.
 * Alpha is stored on a 0–255 scale and divided by 255 when it is applied.
 */
using System;
class ProximitySprite : KL_Script
{
    int RenderLayer = 100;

    /// <summary>
    /// Starting at 1 out of 255, the sprite is nearly transparent until the player first comes
    /// near.
    /// </summary>
    float SpriteStoredAlpha = 1.0f;

    PlayerManager playerManager;
    Vec3 PlayerPos = new Vec3(0.0f, 0.0f, 0.0f);
    Vec3 SpritePos = new Vec3(0.0f, 0.0f, 0.0f);
    float TriggerDistance = 300.0f;
    bool FadeIn = true;

    int Flip = -1;
    public override void Startup(IntPtr parent)
    {
        Parent = parent;
        // The position is read once, so the trigger point does not follow the entity if it moves.
        TransformGetPosition(Parent, out SpritePos);
        SetTexture();
    }
    public override void LateInit()
    {
        EntityGetKLScript(GetEntityByTag("PlayerManager"), out KL_Script player);
        playerManager = (PlayerManager)player;
    }
    public override void Update(float dt)
    {
        TransformGetPosition(playerManager.currentPlayer, out PlayerPos);
        if (CheckDistance(SpritePos, PlayerPos) <= TriggerDistance)
        {
            FadeIn = true;
        }
        else
        {
            FadeIn = false;
        }
        if (FadeIn == true)
        {
            // With dt 0.016, fading in uses a factor of 0.016 / 0.5 = 0.032 and fading out uses
            // 0.064, so the sprite disappears about twice as fast as it appears.
            SpriteFadeIn(Parent, ref SpriteStoredAlpha, 0.5f, dt);

        }
        else
        {
            SpriteFadeOut(Parent, ref SpriteStoredAlpha, 0.25f, dt);
        }
    }
    /// <summary>
    /// Distance in the x–y plane only. Z does not affect the trigger.
    /// </summary>
    public double CheckDistance(Vec3 A, Vec3 B)
    {
        return Math.Sqrt(Math.Pow((A.x - B.x), 2) + Math.Pow((A.y - B.y), 2));
    }
    public Vec3 AddVecThrees(Vec3 a, Vec3 b)
    {
        float x = a.x + b.x;
        float y = a.y + b.y;
        float z = a.z + b.z;
        return new Vec3(x, y, z);
    }


    public void SpriteFadeIn(IntPtr Sprite, ref float StoredAlpha, float FadeDuration, float dt)
    {
        Vec4 color = new Vec4(0.0f, 0.0f, 0.0f, 0.0f);
        SpriteGetColor(Sprite, out color);
        // The factor is capped at 1, so a long frame lands exactly on the target instead of
        // overshooting it.
        float factor = Math.Min(1.0f, dt / FadeDuration);
        float newAlpha = Lerp(StoredAlpha, 255.0f, factor);
        StoredAlpha = newAlpha;
        Vec4 fadeColor = new Vec4(color.x, color.y, color.z, StoredAlpha / 255.0f);
        SpriteSetColor(Sprite, ref fadeColor);

    }
    public void SpriteFadeOut(IntPtr Sprite, ref float StoredAlpha, float FadeDuration, float dt)
    {
        Vec4 color = new Vec4(0.0f, 0.0f, 0.0f, 0.0f);
        SpriteGetColor(Sprite, out color);

        float factor = Math.Min(1.0f, dt / FadeDuration);
        float newAlpha = Lerp(StoredAlpha, 0.0f, factor);
        StoredAlpha = newAlpha;
        Vec4 fadeColor = new Vec4(color.x, color.y, color.z, StoredAlpha / 255.0f);
        SpriteSetColor(Sprite, ref fadeColor);
    }
    /// <summary>
    /// No clamp here. The fade helpers cap t before calling.
    /// </summary>
    public float Lerp(float a, float b, float t)
    {
        return a + (b - a) * t;
    }
    public void SetTexture()
    {
        string Tag;
        EntityGetTag(Parent, out Tag);
        if (Tag == "RC")
        {
            // Only entities tagged RC are flipped. Any other tag leaves the sprite as it is.
            SpriteSetFlip(Parent, ref Flip);
        }
    }

    public override void Exit()
    {

    }

}
