/*
 * Shows a sign's message when the player comes within range. Startup picks four text lines from
 * the parent's tag, Update checks the player's distance each step, and InstantiateTooltip builds a
 * framed panel above the sign and sets the time scale to 0. Wait holds the panel open until W is
 * pressed. DestroyTooltip then deletes it and restores the recorded time scale, and the sign stays
 * shut until the player leaves range. A static unseen-tag list and count are shared by every sign,
 * feed an achievement stat and go through save files. LateInit must run before Update, which
 * reaches the player through the manager it finds.
 */
using System;
using KL_Scripts;
using System.Collections.Generic;
class TooltipSign : KL_Script
{
    nint EPrompt = IntPtr.Zero;
    /// <summary>
    /// Base sprite layer. The background draws one above it, the foreground two above and every
    /// text line three above, so text sits over both frames.
    /// </summary>
    int RenderLayer = 100;
    /// <summary>
    /// Seven slots in fixed order: background, foreground, four text lines, then the W prompt.
    /// InstantiateTooltip and DestroyTooltip index these slots, so Startup must add them first.
    /// </summary>
    public List<nint> Tooltip = new List<nint> { };
    nint TooltipBG = IntPtr.Zero;
    nint TooltipFG = IntPtr.Zero;
    nint TooltipTextA = IntPtr.Zero;
    nint TooltipTextB = IntPtr.Zero;
    nint TooltipTextC = IntPtr.Zero;
    nint TooltipTextD = IntPtr.Zero;
    nint TooltipESig = IntPtr.Zero;

    /// <summary>
    /// Font size for the four message lines; the W prompt passes its own size.
    /// </summary>
    int TooltipTextSize = 20;
    string TextA = "";
    string TextB = "";
    string TextC = "";
    string TextD = "";

    /// <summary>
    /// Time scale in effect before the panel paused the game; DestroyTooltip and Exit put it back.
    /// </summary>
    float RecordedTimeScale;

    Vec3 PlayerPos = new Vec3(0, 0, 0);
    Vec3 thisPos = new Vec3(0, 0, 0);
    public bool TooltipInstantiated = false;
    /// <summary>
    /// Set when the player closes the panel with W and cleared by Wait once the player is at least
    /// TriggerDistance away, so the sign does not reopen while the player is still standing at it.
    /// </summary>
    bool closedHere = false;

    /// <summary>
    /// Radius in world units, measured on x and y only by CheckDistance.
    /// </summary>
    float TriggerDistance = 120f;

    PlayerManager playerManager;

    /// <summary>
    /// Every tooltip tag, held per instance and never changed; it fixes which keys are saved and
    /// loaded.
    /// </summary>
    readonly List<string> alltiptags = new List<string>
    {
        "TT1A", "TT1B", "TT1C", "TT1D", "TT1E", "TT1F",
        "TT2A", "TT2B", "TT2C", "TT2D",
        "TT3A", "TT3B", "TT3C", "TT3D", "TT3E", "TT3F"
    };

    /// <summary>
    /// Tags whose tooltip has not been seen yet, shared by all signs. InstantiateTooltip removes a
    /// tag on its first showing, and GameDumpReadGlobal removes the tags a save marks as seen.
    /// </summary>
    static List<string> tipTags = new List<string>
    {
        "TT1A", "TT1B", "TT1C", "TT1D", "TT1E", "TT1F",
        "TT2A", "TT2B", "TT2C", "TT2D",
        "TT3A", "TT3B", "TT3C", "TT3D", "TT3E", "TT3F"
    };
    /// <summary>
    /// Number of tooltips seen, shared by all signs. Reaching 16, the size of the tag list, sets
    /// the achievement.
    /// </summary>
    static int tipCount = 0;

    public override void Startup(nint parent)
    {
        // Recorded here as well, so Exit has a value to restore even if no panel was ever opened.
        RecordedTimeScale = GetTimeScale();
        Parent = parent;
        // Read once, so this position anchors both the trigger test and the panel layout for the
        // sign's whole life.
        TransformGetPosition(Parent, out thisPos);

        SetText();

        // All seven handles start as zero; InstantiateTooltip fills the slots and DestroyTooltip
        // zeroes them again.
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
        // The manager is looked up here rather than in Startup; PlayerGetPosition reads its
        // current player on every distance check.
        EntityGetKLScript(GetEntityByTag("PlayerManager"), out KL_Script _playerManager);
        playerManager = (PlayerManager)_playerManager;
    }

    public void GameDumpSaveGlobal(nint writeFile)
    {
        // Writes 1 for each tag still in the unseen list and 0 for a tag already shown. For
        // example, with TT1A and TT2B seen, those two keys get 0 and the other fourteen get 1.
        for (int i = 0; i < alltiptags.Count; i++)
        {
            if (tipTags.Contains(alltiptags[i]))
            {
                SaveAddInt(writeFile, alltiptags[i], 1);
            }
            else
            {
                SaveAddInt(writeFile, alltiptags[i], 0);
            }
        }
    }

    public void GameDumpReadGlobal(nint readFile)
    {
        int seenTips = 0;

        for (int i = 0; i < alltiptags.Count; i++)
        {
            // A missing key is logged as bad data, and the tag stays in the unseen list.
            if (DeserializeContains(readFile, alltiptags[i]))
            {
                // Any value other than 1 counts as seen, so the tag leaves the shared unseen list.
                if (DeserializeInt(readFile, alltiptags[i]) != 1)
                {
                    seenTips++;
                    tipTags.Remove(alltiptags[i]);
                }
            }
            else
            {
                KL_Error("Problem: bad tooltip data");
            }

        }
        // The shared count is replaced, not added to, by the number of seen flags found in the
        // file.
        tipCount = seenTips;
    }

    /// <summary>
    /// True while this sign must not open: its tooltip is up (W closes it, and Update still runs at
    /// time scale 0), or it was closed and the player has not yet left the trigger distance.
    /// </summary>
    bool Wait(float dt)
    {
        if (TooltipInstantiated)
        {
            if (InputGetKeyDown(Keys.W))
            {
                DestroyTooltip();
                closedHere = true;
            }
            return true;
        }
        if (closedHere)
        {
            PlayerGetPosition(out PlayerPos);
            // Recomputed every step: it stays true while the player is inside TriggerDistance and
            // clears on the first step outside. After that, Update may open the panel again when
            // the player returns.
            closedHere = CheckDistance(PlayerPos, thisPos) < TriggerDistance;
            return true;
        }
        return false;
    }

    void PlayerGetPosition(out Vec3 pos)
    {
        TransformGetPosition(playerManager.currentPlayer, out pos);
    }

    public double CheckDistance(Vec3 A, Vec3 B)
    {
        // Planar distance that ignores z; for example, A at (3, 4) and B at the origin give 5.
        return System.Math.Sqrt(System.Math.Pow(A.x - B.x, 2) + System.Math.Pow(A.y - B.y, 2));
    }

    public void InstantiateTooltip()
    {
        EntityGetTag(Parent, out string parentTag);

        // Only the first showing of each tag counts; later openings of the same sign skip the stat
        // update.
        if (tipTags.Contains(parentTag))
        {
            tipCount++;
            tipTags.Remove(parentTag);

            KL_Info(parentTag + " tooltip seen. TOTAL: " + tipCount);
            AchievmentSetStat("Num_Tooltips", tipCount);
            // 16 equals the number of tags, so this fires when the last unseen tooltip is shown.
            if (tipCount == 16)
            {
                AchievmentSet("Nerd");
            }
        }


        // Every piece is offset from the sign's cached position. With the sign at (500, 300, 0),
        // this background lands at (500, 440, 1).
        Tooltip[0] = CreateEntity("TooltipBG", "TooltipMessage");
        Vec3 pos = new Vec3(0, 140, 1);
        pos = AddVecThrees(pos, thisPos);
        TransformSetPosition(Tooltip[0], ref pos);
        Vec3 size = new Vec3(8, 3, 1);
        TransformSetScale(Tooltip[0], ref size);
        int RL0 = RenderLayer + 1;
        SpriteSetLayer(Tooltip[0], ref RL0);

        Tooltip[1] = CreateEntity("TooltipFG", "TooltipMessage");
        Vec3 pos1 = new Vec3(0, 140, 1);
        pos1 = AddVecThrees(pos1, thisPos);
        TransformSetPosition(Tooltip[1], ref pos1);
        // Slightly smaller than the 8 by 3 background at the same spot, so the background shows as
        // a border around it.
        Vec3 size1 = new Vec3(7.75f, 2.75f, 1);
        TransformSetScale(Tooltip[1], ref size1);
        int RL1 = RenderLayer + 2;
        SpriteSetLayer(Tooltip[1], ref RL1);

        Tooltip[2] = CreateEntity("TooltipText", "TooltipMessage");
        // The four lines stack downward 40 units apart, at 200, 160, 120 and 80 above the sign. An
        // empty first and last line therefore puts a two-line message in the middle rows.
        Vec3 pos2 = new Vec3(0, 200, 1);
        pos2 = AddVecThrees(pos2, thisPos);
        TransformSetPosition(Tooltip[2], ref pos2);
        TransformSetRotation(Tooltip[2], 0);
        int RL2 = RenderLayer + 3;
        SpriteSetLayer(Tooltip[2], ref RL2);
        TextSetText(Tooltip[2], TextA, TooltipTextSize);

        Tooltip[3] = CreateEntity("TooltipText", "TooltipMessage");
        Vec3 pos3 = new Vec3(0, 160, 1);
        pos3 = AddVecThrees(pos3, thisPos);
        TransformSetPosition(Tooltip[3], ref pos3);
        TransformSetRotation(Tooltip[3], 0);
        int RL3 = RenderLayer + 3;
        SpriteSetLayer(Tooltip[3], ref RL3);
        TextSetText(Tooltip[3], TextB, TooltipTextSize);

        Tooltip[4] = CreateEntity("TooltipText", "TooltipMessage");
        Vec3 pos4 = new Vec3(0, 120, 1);
        pos4 = AddVecThrees(pos4, thisPos);
        TransformSetPosition(Tooltip[4], ref pos4);
        TransformSetRotation(Tooltip[4], 0);
        int RL4 = RenderLayer + 3;
        SpriteSetLayer(Tooltip[4], ref RL4);
        TextSetText(Tooltip[4], TextC, TooltipTextSize);

        Tooltip[5] = CreateEntity("TooltipText", "TooltipMessage");
        Vec3 pos5 = new Vec3(0, 80, 1);
        pos5 = AddVecThrees(pos5, thisPos);
        TransformSetPosition(Tooltip[5], ref pos5);
        TransformSetRotation(Tooltip[5], 0);
        int RL5 = RenderLayer + 3;
        SpriteSetLayer(Tooltip[5], ref RL5);
        TextSetText(Tooltip[5], TextD, TooltipTextSize);

        Tooltip[6] = CreateEntity("TooltipText", "TooltipMessage");
        // The W prompt sits to the right, just below the lowest text line, drawn in full white.
        Vec3 pos6 = new Vec3(225, 70, 1);
        pos6 = AddVecThrees(pos6, thisPos);
        TransformSetPosition(Tooltip[6], ref pos6);
        TransformSetRotation(Tooltip[6], 0);
        int RL6 = RenderLayer + 3;
        SpriteSetLayer(Tooltip[6], ref RL6);
        TextSetText(Tooltip[6], "W", 20);
        Vec4 color = new Vec4(1,1,1,1);
        SpriteSetColor(Tooltip[6], ref color);

        // The current scale is captured just before pausing, so DestroyTooltip returns to whatever
        // scale was in effect on opening.
        RecordedTimeScale = GetTimeScale();
        SetTimeScale(0);
        TooltipInstantiated = true;
    }

    public void DestroyTooltip()
    {
        // Each handle is deleted and reset to zero, keeping the seven slots in place for the next
        // opening.
        for (int i = 0; i < Tooltip.Count; i++)
        {
            DeleteEntity(Tooltip[i]);
            Tooltip[i] = IntPtr.Zero;
        }
        TooltipInstantiated = false;
        SetTimeScale(RecordedTimeScale);
    }
    public Vec3 AddVecThrees(Vec3 a, Vec3 b)
    {
        float x = a.x + b.x;
        float y = a.y + b.y;
        float z = a.z + b.z;

        return new Vec3(x, y, z);
    }
    public void SetText()
    {
        // Each known tag sets all four lines. An unknown tag matches none of the branches and
        // leaves all four empty.
        EntityGetTag(Parent, out string parentTag);

        if (parentTag == "TT1A")
        {
            TextA = "";
            TextB = "You can jump through";
            TextC = "these platforms";
            TextD = "";
        }
        if (parentTag == "TT1B")
        {
            TextA = "";
            TextB = "Always check";
            TextC = "your surroundings";
            TextD = "";
        }
        if (parentTag == "TT1C")
        {
            TextA = "You seem familiar,";
            TextB = "have I not seen";
            TextC = "you befo...";
            TextD = "Forget it";
        }
        if (parentTag == "TT1D")
        {
            TextA = "";
            TextB = "Lamps open doors,";
            TextC = "light them up";
            TextD = "";
        }
        if (parentTag == "TT1E")
        {
            TextA = "";
            TextB = "You're a strange one,";
            TextC = "how did you get here?";
            TextD = "";
        }
        if (parentTag == "TT1F")
        {
            TextA = "";
            TextB = "Now leaving,";
            TextC = "Charles' Fall";
            TextD = "";
        }
        if (parentTag == "TT2A")
        {
            TextA = "Centralized And";
            TextB = "Light-Optimized";
            TextC = "Infrastructure";
            TextD = "System";
        }
        if (parentTag == "TT2B")
        {
            TextA = "";
            TextB = "If you feel useless,";
            TextC = "remember this lamp";
            TextD = "";
        }
        if (parentTag == "TT2C")
        {
            TextA = "";
            TextB = "Quick, blame the";
            TextC = "level designer!";
            TextD = "";
        }
        if (parentTag == "TT2D")
        {
            TextA = "Honk shoo...";
            TextB = "Honk mimimi...";
            TextC = "(they're just asleep,";
            TextD = "good for them)";
        }
        if (parentTag == "TT3A")
        {
            TextA = "";
            TextB = "HAZARDOUS AREA";
            TextC = "Armor required";
            TextD = "";
        }
        if (parentTag == "TT3B")
        {
            TextA = "Life is hard and";
            TextB = "if they tell you";
            TextC = "otherwise they're";
            TextD = "lying to your face";
        }
        if (parentTag == "TT3C")
        {
            TextA = "Don't worry about me,";
            TextB = "the bridge fell but";
            TextC = "I only broke my";
            TextD = "entire skeleton";
        }
        if (parentTag == "TT3D")
        {
            TextA = "My best friend left me";
            TextB = "here, they said they'll";
            TextC = "be back, though... it's";
            TextD = "been a while";
        }
        if (parentTag == "TT3E")
        {
            TextA = "Those fireflies";
            TextB = "are so pretty...";
            TextC = "but not as pretty";
            TextD = "as Travis";
        }
        if (parentTag == "TT3F")
        {
            TextA = "";
            TextB = "I am";
            TextC = "Travis";
            TextD = "";
        }
    }
    public override void Update(float dt)
    {
        // While Wait returns true, nothing else in Update runs.
        if (Wait(dt))
        {
            return;
        }
        // Checked only while closed, so a shown tooltip does not respawn every step. Closing
        // happens in Wait, on W.
        if (!TooltipInstantiated)
        {
            // The player's position comes through the manager found in LateInit.
            PlayerGetPosition(out PlayerPos);

            if (CheckDistance(PlayerPos, thisPos) < TriggerDistance)
            {
                InstantiateTooltip();
            }
        }
    }

    public override void Exit()
    {
        // Puts back the recorded scale, so leaving with a panel open does not keep the time scale
        // at 0.
        SetTimeScale(RecordedTimeScale);
    }
}
