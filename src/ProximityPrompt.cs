/*
 * Shows a four-line text prompt near its parent entity and fades it by the player's distance.
 * Startup reads the parent's position once and picks the four strings from the parent's tag. It
 * then creates four text entities at fixed vertical offsets from that position. Each frame after
 * LateInit has found the PlayerManager, the prompts fade in within 250 units of the current player
 * and fade out beyond that. Alpha is kept on a 0–255 scale and divided by 255 before it is set on
 * the sprites.
 */
using System;
using System.Collections.Generic;
class ProximityPrompt : KL_Script
{
    /// <summary>
    /// Starts as four IntPtr.Zero entries, which Startup replaces with the created text entities.
    /// Indices 0–3 hold lines A–D.
    /// </summary>
    public List<IntPtr> Prompt = new List<IntPtr>();
    IntPtr PromptA = IntPtr.Zero;
    IntPtr PromptB = IntPtr.Zero;
    IntPtr PromptC = IntPtr.Zero;
    IntPtr PromptD = IntPtr.Zero;
    int RenderLayer = 100;

    /// <summary>
    /// All four prompts share this one alpha. Update steps it once per prompt, so it advances four
    /// times per frame, and each later prompt gets a slightly further-faded value.
    /// </summary>
    float PromptTextStoredAlpha = 1.0f;
    int TooltipTextSize = 40;
    string TextA = ""; string TextB = ""; string TextC = ""; string TextD = "";
    PlayerManager playerManager;
    Vec3 PlayerPos = new Vec3(0.0f, 0.0f, 0.0f);
    Vec3 PromptPos = new Vec3(0.0f, 0.0f, 0.0f);
    float TriggerDistance = 250.0f;
    bool FadeIn = true;


    string scene = "";

    /// <summary>
    /// Counts down every frame. When Level1 is entered from Intro, the prompts stay untouched for
    /// the first 2 s.
    /// </summary>
    float waitABit = 2.0f;
    public override void Startup(IntPtr parent)
    {
        Parent = parent;
        // The position is read only once, so the prompts do not follow the parent if it moves
        // later.
        TransformGetPosition(Parent, out PromptPos);

        GetCurrentSceneName(out scene);

        Prompt.Add(PromptA);
        Prompt.Add(PromptB);
        Prompt.Add(PromptC);
        Prompt.Add(PromptD);
        SetText();



        // Line A is placed 90 units above the parent, B 50 above, C 10 below at half the text
        // size, and D 90 below.
        Prompt[0] = CreateEntity("PromptText", "PromptMessage");
        Vec3 offsetA = new Vec3(0.0f, 90.0f, 1.0f);
        offsetA = AddVecThrees(offsetA, PromptPos);
        TransformSetPosition(Prompt[0], ref offsetA);
        SpriteSetLayer(Prompt[0], ref RenderLayer);
        TextSetText(Prompt[0], TextA, TooltipTextSize);

        Prompt[1] = CreateEntity("PromptText", "PromptMessage");
        Vec3 offsetB = new Vec3(0.0f, 50.0f, 1.0f);
        offsetB = AddVecThrees(offsetB, PromptPos);
        TransformSetPosition(Prompt[1], ref offsetB);
        SpriteSetLayer(Prompt[1], ref RenderLayer);
        TextSetText(Prompt[1], TextB, TooltipTextSize);

        Prompt[2] = CreateEntity("PromptText", "PromptMessage");
        Vec3 offsetC = new Vec3(0.0f, -10.0f, 1.0f);
        offsetC = AddVecThrees(offsetC, PromptPos);
        TransformSetPosition(Prompt[2], ref offsetC);
        SpriteSetLayer(Prompt[2], ref RenderLayer);
        TextSetText(Prompt[2], TextC, TooltipTextSize/2);

        Prompt[3] = CreateEntity("PromptText", "PromptMessage");
        Vec3 offsetD = new Vec3(0.0f, -90.0f, 1.0f);
        offsetD = AddVecThrees(offsetD, PromptPos);
        TransformSetPosition(Prompt[3], ref offsetD);
        SpriteSetLayer(Prompt[3], ref RenderLayer);
        TextSetText(Prompt[3], TextD, TooltipTextSize);
    }
    public override void LateInit()
    {
        EntityGetKLScript(GetEntityByTag("PlayerManager"), out KL_Script player);
        playerManager = (PlayerManager)player;
    }
    public override void Update(float dt)
    {

        waitABit -= dt;
        if (scene == "Level1" && GetPrevSceneName() == "Intro" && waitABit > 0.0f)
        {
            return;
        }
        
        TransformGetPosition(playerManager.currentPlayer, out PlayerPos);
        if (CheckDistance(PromptPos, PlayerPos) <= TriggerDistance)
        {
            FadeIn = true;
        }
        else
        {
            FadeIn = false;
        }
        if (FadeIn == true)
        {
            for (int i = 0; i < Prompt.Count; i++)
            {
                SpriteFadeIn(Prompt[i], ref PromptTextStoredAlpha, 1.0f, dt);
            }

        }
        else
        {
            for (int i = 0; i < Prompt.Count; i++)
            {
                SpriteFadeOut(Prompt[i], ref PromptTextStoredAlpha, 0.75f, dt);
            }

        }
    }
    /// <summary>
    /// Distance in the x–y plane only, ignoring z.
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
        // The factor is dt / FadeDuration, capped at 1. With dt 0.016 and a duration of 1, an
        // alpha of 1 becomes 1 + 254 × 0.016 ≈ 5.06. It approaches 255 exponentially and never
        // reaches it exactly.
        float factor = Math.Min(1.0f, dt / FadeDuration);
        float newAlpha = Lerp(StoredAlpha, 255.0f, factor);
        StoredAlpha = newAlpha;
        // RGB is kept from the sprite, and only alpha is replaced.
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
    /// Unlike the credits Lerp, this does not clamp t. The fade helpers cap it at 1 before calling.
    /// </summary>
    public float Lerp(float a, float b, float t)
    {
        return a + (b - a) * t;
    }

    public void SetText()
    {

        string TagA;
        EntityGetTag(Parent, out TagA);
        // The tags are tested independently. A tag that matches none of them leaves all four
        // strings empty, and FB, HO, R and L also set all four to empty.
        if (TagA == "AD")
        {
            TextA = "";
            TextB = "[A] & [D]";
            TextC = "";
            TextD = "";
        }
        if (TagA == "W")
        {
            TextA = "";
            TextB = "[Space]";
            TextC = "";
            TextD = "";
        }
        if (TagA == "FB")
        {
            TextA = "";
            TextB = "";
            TextC = "";
            TextD = "";
        }
        if (TagA == "S")
        {
            TextA = "";
            TextB = "[S]";
            TextC = "";
            TextD = "";
        }
        if (TagA == "HO")
        {
            TextA = "";
            TextB = "";
            TextC = "";
            TextD = "";
        }
        if (TagA == "R")
        {
            TextA = "";
            TextB = "";
            TextC = "";
            TextD = "";
        }
        if (TagA == "L")
        {
            TextA = "";
            TextB = "";
            TextC = "";
            TextD = "";
        }
    }


    public override void Exit()
    {

    }

}
