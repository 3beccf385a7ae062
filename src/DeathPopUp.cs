/*
 * Shows a "YOU DIED" popup centred on the camera and freezes the game until a left click.
 * InstantiatedPopUp creates four entities into the PopUp slots, records the old time scale and
 * sets it to 0. DestroyPopUp deletes those entities and restores the recorded scale, and Update
 * calls DestroyPopUp on each Button1 press.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System;

class DeathPopUp : KL_Script
{
    public List<IntPtr> PopUp = new List<IntPtr>();
    private IntPtr BG = IntPtr.Zero;
    private IntPtr FG = IntPtr.Zero;
    private IntPtr GameOverText = IntPtr.Zero;
    private IntPtr Text = IntPtr.Zero;
    private int RenderLayer = 10;
    private float RecordedTimeScale = 1.0f;
    private Vec3 InstPos = new Vec3(0, 0, 0);
    public override void Startup(IntPtr parent)
    {
        Parent = parent;
        // Fills the four slots with IntPtr.Zero so InstantiatedPopUp can assign by index. Calling
        // it before Startup would index an empty list and throw ArgumentOutOfRangeException.
        PopUp.Add(BG);
        PopUp.Add(FG);
        PopUp.Add(GameOverText);
        PopUp.Add(Text);
    }

    public override void Update(float dt)
    {
        if (InputGetMouseButtonDown(MouseButton.Button1))
        {
            DestroyPopUp();
        }
    }

    public override void Exit()
    {
    }
    public void InstantiatedPopUp()
    {
        // Every piece is offset from the camera position read here, so the popup appears wherever
        // the view is.
        InstPos = CameraGetPos();

        PopUp[0] = CreateEntity("TooltipBG", "DeathPopUp");
        Vec3 bgPos = new Vec3(0f, 0f, 1f);
        bgPos = AddVecThrees(bgPos, InstPos);
        TransformSetPosition(PopUp[0], ref bgPos);
        Vec3 bgScale = new Vec3(30f, 17f, 1f);
        TransformSetScale(PopUp[0], ref bgScale);
        SpriteSetLayer(PopUp[0], ref RenderLayer);

        PopUp[1] = CreateEntity("TooltipFG", "DeathPopUp");
        Vec3 fgPos = new Vec3(0f, 0f, 1f);
        fgPos = AddVecThrees(fgPos, InstPos);
        TransformSetPosition(PopUp[1], ref fgPos);
        Vec3 fgScale = new Vec3(29.5f, 16.5f, 1f);
        TransformSetScale(PopUp[1], ref fgScale);
        // Layers step up from RenderLayer: background 10, foreground 11, and both texts 12.
        int fgLayer = RenderLayer + 1;
        SpriteSetLayer(PopUp[1], ref fgLayer);

        PopUp[2] = CreateEntity("TooltipText", "DeathPopUp");
        Vec3 titlePos = new Vec3(0, 150, 1);
        titlePos = AddVecThrees(titlePos, InstPos);
        TransformSetPosition(PopUp[2], ref titlePos);
        int titleLayer = RenderLayer + 2;
        SpriteSetLayer(PopUp[2], ref titleLayer);
        TextSetText(PopUp[2], "YOU DIED", 160);

        PopUp[3] = CreateEntity("TooltipText", "DeathPopUp");
        Vec3 hintPos = new Vec3(0, -150, 1);
        hintPos = AddVecThrees(hintPos, InstPos);
        TransformSetPosition(PopUp[3], ref hintPos);
        int hintLayer = RenderLayer + 2;
        SpriteSetLayer(PopUp[3], ref hintLayer);
        TextSetText(PopUp[3], "Left-click to respawn on your last checkpoint", 40);

        // The old scale is kept so that closing restores it. RecordedTimeScale starts at 1, so a
        // close with no earlier open sets the scale to 1.
        RecordedTimeScale = GetTimeScale();
        SetTimeScale(0.0f);
    }

    public void DestroyPopUp()
    {
        for (int i = 0; i < PopUp.Count; i++)
        {
            DeleteEntity(PopUp[i]);
            PopUp[i] = IntPtr.Zero;
        }
        SetTimeScale(RecordedTimeScale);
    }

    public Vec3 AddVecThrees(Vec3 a, Vec3 b)
    {
        float vx = a.x + b.x;
        float vy = a.y + b.y;
        float vz = a.z + b.z;
        return new Vec3(vx, vy, vz);
    }
}
