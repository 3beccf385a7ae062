/*
 * Kills the light player on contact by calling PlayerDeath on its PlayerMovement script, and
 * tracks knight contact in touchingPlayer.
 */
using System.Collections.Concurrent;
using System;

class Hazard : KL_Script
{
    /// <summary>
    /// Static, so one flag is shared by every Hazard. It is set on each stay frame with the knight
    /// and cleared on any hazard's exit.
    /// </summary>
    public static bool touchingPlayer = false;
    public override void Startup(IntPtr parent)
    {
        Parent = parent;
    }

    public override void Update(float dt)
    {
    }

    public override void Exit()
    {
    }
    public void OnCollisionEnter(IntPtr other)
    {
        string tag;
        EntityGetTag(other,out tag);
        if (tag == "LightPlayer") {
            KL_Script script;
            EntityGetKLScript(other, out script);
            ((PlayerMovement)script).PlayerDeath();
        }
    }
    public void OnCollisionStay(IntPtr other)
    {
        string tag;
        EntityGetTag(other, out tag);
        if (tag == "KnightPlayer")
        {
            touchingPlayer = true;
        }
    }

    public void OnCollisionExit(IntPtr other)
    {
        string tag;
        EntityGetTag(other, out tag);
        if(tag == "KnightPlayer")
        {
            touchingPlayer = false;
        }
    }
}
