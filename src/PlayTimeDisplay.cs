/*
 * Shows the saved play time, which is read in milliseconds, as an hh:mm:ss.mmm text placed at an
 * offset from the camera. Startup reads the scene name once. On the win screen it swaps in fixed
 * offsets, and the timer then shows every frame. Each Update runs two passes that build the same
 * string, one gated on pause and one on speedrun mode, and each pass can overwrite or clear what
 * the other wrote.
 */
using System;

class PlayTimeDisplay : KL_Script
{
    /// <summary>
    /// Subtracted from the camera x and added to the camera y on each frame the timer is shown;
    /// Startup replaces both on the win screen.
    /// </summary>
    public float xOffset = 675;
    public float yOffset = 475;

    string scene;
    /// <summary>
    /// Play time in milliseconds as returned by SaveGetPlayTime, re-read on every frame the text is
    /// shown.
    /// </summary>
    UInt64 playtime;
    public override void Startup(IntPtr parent)
    {
        Parent = parent;

        GetCurrentSceneName(out scene);
        // With -20 and -328 the text lands at camera x + 20 and camera y - 328, because Update
        // subtracts xOffset and adds yOffset.
        if (scene == "WinScreen")
        {
            xOffset = -20;
            yOffset = -328;
        }
    }

    public override void Update(float dt)
    {
        if (PauseManager.paused || scene == "WinScreen")
        {
            playtime = SaveGetPlayTime();

            // For playtime 3723045: hours 1 gives "01", minutes 62 % 60 = 2 gives "02", seconds
            // 3723 % 60 = 3 gives "03", and milliseconds 45 gives "045", so the text is
            // "01:02:03.045". Hours are not wrapped, so 100 hours or more show three digits.
            string hours = (playtime / 3600000) < 10 ? "0" : "";
            hours += (playtime / 3600000);

            string minutes = (playtime / 60000 % 60) < 10 ? "0" : "";
            minutes += (playtime / 60000 % 60);

            string seconds = (playtime / 1000 % 60) < 10 ? "0" : "";
            seconds += (playtime / 1000 % 60);

            // Pads the 0–999 remainder to three digits: one zero under 100 and a second under 10,
            // so 7 becomes "007".
            string milliseconds = ((playtime % 1000) < 100) ? "0" : "";
            milliseconds += ((playtime % 1000) < 10) ? "0" : "";
            milliseconds += (playtime % 1000).ToString();

            string timerToDisplay = hours + ":" + minutes + ":" + seconds + "." + milliseconds;
            TextSetText(Parent, timerToDisplay, 40);

            // The position is rebuilt from the camera every frame, so the text moves with the
            // camera.
            Vec3 camPos = CameraGetPos();
            camPos.x -= xOffset;
            camPos.y += yOffset;
            TransformSetPosition(Parent, ref camPos);
        }
        else
            TextSetText(Parent, "", 0);
        
        // This block runs after the pause block. With speedrun on or on the win screen it shows the
        // timer whether paused or not; otherwise it clears the text only when not paused, so the
        // pause block's timer stays.
        if (PauseManager.Speedrun == 1 || scene == "WinScreen")
        {
            playtime = SaveGetPlayTime();

            string hours = (playtime / 3600000) < 10 ? "0" : "";
            hours += (playtime / 3600000);

            string minutes = (playtime / 60000 % 60) < 10 ? "0" : "";
            minutes += (playtime / 60000 % 60);

            string seconds = (playtime / 1000 % 60) < 10 ? "0" : "";
            seconds += (playtime / 1000 % 60);

            string milliseconds = ((playtime % 1000) < 100) ? "0" : "";
            milliseconds += ((playtime % 1000) < 10) ? "0" : "";
            milliseconds += (playtime % 1000).ToString();

            string timerToDisplay = hours + ":" + minutes + ":" + seconds + "." + milliseconds;
            TextSetText(Parent, timerToDisplay, 40);

            Vec3 camPos = CameraGetPos();
            camPos.x -= xOffset;
            camPos.y += yOffset;
            TransformSetPosition(Parent, ref camPos);
        }
        else if (!PauseManager.paused)
            TextSetText(Parent, "", 0);
    }
    public override void Exit()
    {
        
    }

}
