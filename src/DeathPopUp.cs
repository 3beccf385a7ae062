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
        // Four zero placeholders are added so InstantiatedPopUp can assign slots 0 to 3 by index.
        PopUp.Add(BG);
        PopUp.Add(FG);
        PopUp.Add(GameOverText);
        PopUp.Add(Text);
    }

    public override void Update(float dt)
    {
        // Input is still read while time scale is 0, so the click can close the popup and resume
        // play.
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
        InstPos = CameraGetPos();

        // Every piece is placed relative to the camera position so the popup shows over the
        // current view wherever the player died.
        PopUp[0] = CreateEntity("TooltipBG", "DeathPopUp");
        Vec3 temp = new Vec3(0f, 0f, 1f);
        temp = AddVecThrees(temp, InstPos);
        TransformSetPosition(PopUp[0], ref temp);
        Vec3 temp1 = new Vec3(30f, 17f, 1f);
        TransformSetScale(PopUp[0], ref temp1);
        int temp2 = RenderLayer;
        SpriteSetLayer(PopUp[0], ref temp2);

        PopUp[1] = CreateEntity("TooltipFG", "DeathPopUp");
        Vec3 tempFG = new Vec3(0f, 0f, 1f);
        tempFG = AddVecThrees(tempFG, InstPos);
        TransformSetPosition(PopUp[1], ref tempFG);
        // The foreground is half a unit smaller than the background and one layer above it,
        // leaving a thin border of the background visible.
        Vec3 temp1FG = new Vec3(29.5f, 16.5f, 1f);
        TransformSetScale(PopUp[1], ref temp1FG);
        int temp2FG = RenderLayer + 1;
        SpriteSetLayer(PopUp[1], ref temp2FG);

        PopUp[2] = CreateEntity("TooltipText", "DeathPopUp");
        Vec3 temp3 = new Vec3(0, 150, 1);
        temp3 = AddVecThrees(temp3, InstPos);
        TransformSetPosition(PopUp[2], ref (temp3));
        int temp32 = RenderLayer + 2;
        SpriteSetLayer(PopUp[2], ref temp32);
        TextSetText(PopUp[2], "YOU DIED", 160);

        PopUp[3] = CreateEntity("TooltipText", "DeathPopUp");
        Vec3 temp4 = new Vec3(0, -150, 1);
        temp4 = AddVecThrees(temp4, InstPos);
        TransformSetPosition(PopUp[3], ref (temp4));
        int temp42 = RenderLayer + 2;
        SpriteSetLayer(PopUp[3], ref temp42);
        TextSetText(PopUp[3], "Left-click to respawn on your last checkpoint", 40);

        // The current time scale is saved before pausing so DestroyPopUp can restore it rather
        // than forcing 1.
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
        // Each call restores the time scale saved by the last InstantiatedPopUp.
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
