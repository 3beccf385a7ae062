/*
 * A chest that grants the launch ability. While the current player's collider touches it, pressing
 * W builds a seven-entity tooltip above the chest and sets the time scale to 0; pressing W again
 * deletes the tooltip and restores the recorded time scale. Startup fills the Tooltip list with
 * empty slots, LateInit finds the PlayerManager and reads the chest's position, and Update drives
 * the open/close cycle. The first close calls PlayerManager.UnlockLaunch and switches the chest to
 * its open, empty look, which LateInit also applies when launchUnlocked is already set.
 */
using System;
using System.Collections.Generic;
using KL_Scripts;
using static KL_Script;

class LaunchUnlock : KL_Script
{
    nint WLaunchPrompt = IntPtr.Zero;
    private PlayerManager playerManager;

    /// <summary>
    /// Entity handles for the tooltip, by index: 0 background, 1 foreground, 2 to 5 text lines A to
    /// D, 6 the "W" key hint. A zero handle means the slot holds no entity.
    /// </summary>
    public List<nint> Tooltip = new List<nint>(); 
    nint TooltipBG = IntPtr.Zero;
    nint TooltipFG = IntPtr.Zero;
    nint TooltipTextA = IntPtr.Zero;
    nint TooltipTextB = IntPtr.Zero;
    nint TooltipTextC = IntPtr.Zero;
    nint TooltipTextD = IntPtr.Zero;
    nint TooltipESig = IntPtr.Zero;
    int TooltipTextSize = 20;
    /// <summary>
    /// Text lines A to D are drawn top to bottom. TextC starts yellow and is switched to a white
    /// "Empty" once the launch is unlocked.
    /// </summary>
    string TextA = "...CONTENTS...";
    string TextB = "";
    string TextC = "1x Spring Part";
    string TextD = "";
    Vec4 TextCColor = new Vec4(1, 1, 0, 1);

    public bool LaunchTooltipInstantiated = false;
    /// <summary>
    /// Time scale in force before the tooltip paused the game. DestroyTooltip and Exit put it back.
    /// </summary>
    private float RecordedTimeScale;
    private Vec3 thisPos;

    int RenderLayer = 100;
    /// <summary>
    /// Set and cleared by the collision callbacks. Only gates opening the tooltip; closing works
    /// anywhere.
    /// </summary>
    bool playerAtChest = false;


    public override void Startup(nint parent)
    {
        RecordedTimeScale = GetTimeScale();

        Parent = parent;

        // The seven Adds create the slots that InstantiateLaunchTooltip assigns by index. Without
        // them, Tooltip[0] = ... would throw ArgumentOutOfRangeException.
        Tooltip.Add(TooltipBG);
        Tooltip.Add(TooltipFG);
        Tooltip.Add(TooltipTextA);
        Tooltip.Add(TooltipTextB);
        Tooltip.Add(TooltipTextC);
        Tooltip.Add(TooltipTextD);
        Tooltip.Add(TooltipESig);
    }

    public override void LateInit()
    {
        // The cast assumes the entity tagged "PlayerManager" carries a PlayerManager script; any
        // other script type makes the cast throw.
        EntityGetKLScript(GetEntityByTag("PlayerManager"), out KL_Script PManager);
        playerManager = (PlayerManager)PManager;

        ColliderSetActiveStatus(Parent, true);
        ColliderSetTag(Parent, "LaunchUnlock");
        // Read here, not in Startup: PlayerManager places the chest only after creating it.
        TransformGetPosition(Parent, out thisPos);

        if (playerManager.launchUnlocked)
        {
            SpriteSetTexture(Parent, "openchest");
            TextA = "...CONTENTS...";
            TextB = "";
            TextC = "Empty";
            TextD = "";
            TextCColor = new Vec4(1, 1, 1, 1);
        }
    }

    /// <summary>
    /// Every element is placed relative to thisPos, the chest's position. Calling this twice
    /// without DestroyTooltip overwrites the handles and loses the first set of entities.
    /// </summary>
    public void InstantiateLaunchTooltip()
    {
        // Background at 140 units above the chest, drawn one layer above RenderLayer.
        Tooltip[0] = CreateEntity("TooltipBG", "TooltipMessage"); // LaunchTooltipBG
        Vec3 pos = new Vec3(0, 140, 1);
        pos += thisPos;
        TransformSetPosition(Tooltip[0], ref pos);
        Vec3 scale = new Vec3(8, 3, 1);
        TransformSetScale(Tooltip[0], ref scale);
        int layer = RenderLayer + 1;
        SpriteSetLayer(Tooltip[0], ref layer);

        // Foreground sits at the same spot, slightly smaller and one layer higher, so a thin rim
        // of the background shows around it as a border.
        Tooltip[1] = CreateEntity("TooltipFG", "TooltipMessage"); // LaunchTooltipFG
        Vec3 pos1 = new Vec3(0, 140, 1);
        pos1 += thisPos;
        TransformSetPosition(Tooltip[1], ref pos1);
        Vec3 scale1 = new Vec3(7.75f, 2.75f, 1);
        TransformSetScale(Tooltip[1], ref scale1);
        int layer1 = RenderLayer + 2;
        SpriteSetLayer(Tooltip[1], ref layer1);

        // Text lines share layer RenderLayer + 3 and step down 40 units each: A at +200, B at
        // +160, C at +120, D at +80.
        Tooltip[2] = CreateEntity("TooltipText", "TooltipMessage"); // LaunchTooltipTextA
        Vec3 pos2 = new Vec3(0, 200, 1);
        pos2 += thisPos;
        TransformSetPosition(Tooltip[2], ref pos2);
        TransformSetRotation(Tooltip[2], 0);
        int layer2 = RenderLayer + 3;
        SpriteSetLayer(Tooltip[2], ref layer2);
        TextSetText(Tooltip[2], TextA, TooltipTextSize);

        Tooltip[3] = CreateEntity("TooltipText", "TooltipMessage"); // LaunchTooltipTextB
        Vec3 pos3 = new Vec3(0, 160, 1);
        pos3 += thisPos;
        TransformSetPosition(Tooltip[3], ref pos3);
        TransformSetRotation(Tooltip[3], 0);
        int layer3 = RenderLayer + 3;
        SpriteSetLayer(Tooltip[3], ref layer3);
        TextSetText(Tooltip[3], TextB, TooltipTextSize);

        Tooltip[4] = CreateEntity("TooltipText", "TooltipMessage"); // LaunchTooltipTextC
        Vec3 pos4 = new Vec3(0, 120, 1);
        pos4 += thisPos;
        TransformSetPosition(Tooltip[4], ref pos4);
        TransformSetRotation(Tooltip[4], 0);
        int layer4 = RenderLayer + 3;
        SpriteSetLayer(Tooltip[4], ref layer4);
        TextSetText(Tooltip[4], TextC, TooltipTextSize);
        SpriteSetColor(Tooltip[4], ref TextCColor);

        Tooltip[5] = CreateEntity("TooltipText", "TooltipMessage"); // LaunchTooltipTextD
        Vec3 pos5 = new Vec3(0, 80, 1);
        pos5 += thisPos;
        TransformSetPosition(Tooltip[5], ref pos5);
        TransformSetRotation(Tooltip[5], 0);
        int layer5 = RenderLayer + 3;
        SpriteSetLayer(Tooltip[5], ref layer5);
        TextSetText(Tooltip[5], TextD, TooltipTextSize);

        Tooltip[6] = CreateEntity("TooltipText", "TooltipMessage"); // LaunchTooltipESig
        Vec3 pos6 = new Vec3(225, 70, 1);
        pos6 += thisPos;
        TransformSetPosition(Tooltip[6], ref pos6);
        TransformSetRotation(Tooltip[6], 0);
        int layer6 = RenderLayer + 3;
        SpriteSetLayer(Tooltip[6], ref layer6);
        TextSetText(Tooltip[6], "W", 20);
        Vec4 ESigColor6 = new Vec4(1, 1, 1, 1);
        SpriteSetColor(Tooltip[6], ref ESigColor6);


        // Recorded again here so that closing restores the scale that was current when this
        // tooltip opened, not the one from Startup.
        RecordedTimeScale = GetTimeScale();
        SetTimeScale(0);
        LaunchTooltipInstantiated = true;
    }

    /// <summary>
    /// W at the chest opens the tooltip, W again closes it. The first close unlocks the launch and
    /// leaves the chest open and empty.
    /// </summary>
    public override void Update(float dt)
    {
        if (!InputGetKeyDown(Keys.W))
        {
            return;
        }
        // Checked before playerAtChest, so a W press closes an open tooltip even if the player has
        // left the chest. The else-if keeps one press from both closing and reopening it.
        if (LaunchTooltipInstantiated)
        {
            DestroyTooltip();
            // Only the first close unlocks; later opens show the "Empty" text set here.
            if (!playerManager.launchUnlocked)
            {
                playerManager.UnlockLaunch();
                SpriteSetTexture(Parent, "openchest");
                TextC = "Empty";
                TextCColor = new Vec4(1, 1, 1, 1);
            }
        }
        else if (playerAtChest)
        {
            InstantiateLaunchTooltip();
        }
    }

    /// <summary>
    /// Only the player entity counts; other colliders touching the chest are ignored.
    /// </summary>
    public void OnCollisionEnter(nint other)
    {
        if (other == playerManager.currentPlayer)
        {
            playerAtChest = true;
        }
    }

    public void OnCollisionExit(nint other)
    {
        if (other == playerManager.currentPlayer)
        {
            playerAtChest = false;
        }
    }

    public void DestroyTooltip()
    {
        // Each slot is deleted and reset to zero, so the list keeps its seven slots for the next
        // InstantiateLaunchTooltip.
        for (int i = 0; i < Tooltip.Count; i++)
        {
            DeleteEntity(Tooltip[i]);
            Tooltip[i] = IntPtr.Zero;
        }

        LaunchTooltipInstantiated = false;
        SetTimeScale(RecordedTimeScale);
    }

    public override void Exit()
    {
        // Restores the time scale in case the script exits while the tooltip still has the game
        // paused.
        SetTimeScale(RecordedTimeScale);
    }

}
