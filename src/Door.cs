/*
 * Slides a door open once its matching lamp is lit and briefly points the camera at it. The digits
 * in the door's tag give n, and the lamp is the entity tagged "Lamp" plus n. A tag containing "H"
 * gives a horizontal door that slides along x; any other door slides along y. Update waits
 * waitTime before looking up the lamp and end point, then opens the door once, turns the camera to
 * it for moveIn seconds and back to the current player after moveBack more. GameDumpSave and
 * GameDumpRead store the open state under "Door" + n + "Open".
 */
using System.Collections.Concurrent;
using System;
using System.Text.RegularExpressions;

class Door : KL_Script
{
    private PlayerManager playerManager;
    private IntPtr myLamp = IntPtr.Zero;
    private Vec3 endPointPosition;
    private float moveIn = 2;
    private float moveBack = 2;
    private float waitTime = 0.1f;
    string tag;
    int tagNum;
    bool opened;

    Vec3 playerPos;
    IntPtr playerEntity;
    IntPtr camParent;
    Vec3 doorPosition;
    private bool goBack;

    private float dtDoorMult = 0.5f;
    float waitToFindTimer = 0;

    private bool moveDoor;

    SoundPlayer doorSound;
    private bool done;

    public override void Startup(IntPtr parent)
    {
        Parent = parent;
        EntityGetTag(Parent, out tag);
        //changing door scale, cause the parent is weird
        if (tag.Contains("H"))
        {
            Vec3 doorScale = new Vec3(5, 1, 1);
            TransformSetScale(Parent, ref doorScale);
            SpriteSetTexture(Parent, "h5piece");
        }
        else
        {
            Vec3 doorScale = new Vec3(1, 5, 1);
            TransformSetScale(Parent, ref doorScale);
        }

        TransformGetPosition(Parent, out doorPosition);

        string num = Regex.Match(tag, @"\d+").Value;
        // Int32.Parse needs the tag to hold digits; an empty match throws FormatException.
        tagNum = Int32.Parse(num);

        waitToFindTimer = waitTime;
    }
    public override void LateInit()
    {
        KL_Script pManagerScript;
        EntityGetKLScript(GetEntityByTag("PlayerManager"), out pManagerScript);
        playerManager = (PlayerManager)pManagerScript;

        playerEntity = playerManager.currentPlayer;
    }

    public override void Update(float dt)
    {
        // The lamp is looked up once, waitTime after the start. A door loaded open is put straight
        // at its end point.
        if (waitToFindTimer > 0)
        {
            waitToFindTimer -= dt;
            if (waitToFindTimer <= 0)
            {
                myLamp = GetEntityByTag("Lamp" + tagNum.ToString());

                // The door slides by its own length: sideways for H doors, up for the others.
                Vec2 doorSize;
                ColliderGetDimensions(Parent, out doorSize);
                endPointPosition = doorPosition;
                // For example, a vertical door at y 200 with a collider 100 tall ends at y 300.
                if (tag.Contains("H"))
                {
                    endPointPosition.x += doorSize.x;
                }
                else
                {
                    endPointPosition.y += doorSize.y;
                }

                // A door loaded as open, with done set by GameDumpRead before this point, jumps to
                // its end without the camera or sound. The done check below then never reopens it.
                if (done)
                {
                    TransformSetPosition(Parent, ref endPointPosition);
                }
            }
            return;
        }

        if (!done && myLamp != IntPtr.Zero && isLit(myLamp))
        {
            // done makes this block run only once, while opened is the value that gets saved.
            done = true;
            opened = true;
            moveDoor = true;
            camParent = Parent;
            CameraSetTarget(camParent);
            doorSound = SoundPlay("DoorOpen", "SFX", false, 1.0f);
        }

        // The door slides until it reaches its end point.
        if (moveDoor)
        {
            // Each frame moves dt * 0.5 of the remaining gap, about 0.8% at 60 fps, so the door
            // slows as it nears the end. It snaps into place once within 1 unit.
            MoveAnim(Parent, endPointPosition, dt * dtDoorMult);
            if (GetDistanceToPoint(Parent, endPointPosition) < 1)
            {
                TransformSetPosition(Parent, ref endPointPosition);
                moveDoor = false;
            }
        }

        // The camera watches the door for moveIn seconds.
        if (camParent != IntPtr.Zero)
        {
            // moveIn and moveBack are never reset, so the camera hand-off plays only for the first
            // opening.
            moveIn -= dt;
            if (moveIn <= 0)
            {
                camParent = IntPtr.Zero;
                goBack = true;
            }
        }

        // After moveBack more seconds the camera goes back to the player.
        if (goBack)
        {
            moveBack -= dt;
            if (moveBack <= 0)
            {
                goBack = false;
                // Re-read from PlayerManager instead of reusing the value from LateInit, so the
                // camera follows whichever player is current now.
                playerEntity = playerManager.currentPlayer;
                CameraSetTarget(playerEntity);
            }
        }
    }

    public void MoveAnim(IntPtr Entity, Vec3 EndPos, float dt)
    {
        Vec3 doorPos;
        TransformGetPosition(Entity, out doorPos);
        Vec3 newPos = LerpPosition(doorPos, EndPos, dt);
        TransformSetPosition(Entity, ref newPos);

        // Shakes the camera on every frame the door moves.
        CameraShake(5);
    }

    public Vec3 LerpPosition(Vec3 startPos, Vec3 endPos, float t)
    {
        float x = Lerp(startPos.x, endPos.x, t);
        float y = Lerp(startPos.y, endPos.y, t);
        float z = Lerp(startPos.z, endPos.z, t);
        return new Vec3(x, y, z);
    }

    public float Lerp(float a, float b, float t)
    {
        return a + ((b - a) * t);
    }

    public float GetDistanceToPoint(IntPtr objectA, Vec3 point)
    {
        Vec3 aPos;
        TransformGetPosition(objectA, out aPos);

        float dx = aPos.x - point.x;
        float dy = aPos.y - point.y;
        return (float)Math.Sqrt((dx * dx) + (dy * dy));
    }

    public void GameDumpRead(IntPtr ReadFile)
    {
        opened = DeserializeInt(ReadFile, "Door" + tagNum.ToString() + "Open") == 1;

        done = opened;
    }

    public void GameDumpSave(IntPtr WriteFile)
    {
        SaveAddInt(WriteFile, "Door" + tagNum.ToString() + "Open", opened ? 1 : 0);
    }

    public override void Exit()
    {
    }
}
