using System;

/// <summary>
/// Plays the scene's music (the track named in its script data), looping, in the BGM group. While
/// leaving is set, the music fades out at fadeMultiplier per second.
/// </summary>
public class MusicManager : KL_Script
{
    public static bool leaving = false;
    public static float fadeMultiplier = 1.0f;

    string track = "";
    SoundPlayer music;
    // The BGM volume the player chose, restored when the scene ends.
    float volume = 1.0f;
    float fade = 1.0f;

    public override void Startup(IntPtr parent)
    {
        Parent = parent;
        leaving = false;
        fadeMultiplier = 1.0f;
        volume = SoundGroupGetVolume("BGM");
    }

    public override void LateInit()
    {
        if (track != "")
        {
            music = SoundPlay(track, "BGM", true, 1.0f);
        }
    }

    public override void Update(float dt)
    {
        if (!leaving)
        {
            volume = SoundGroupGetVolume("BGM");
            return;
        }
        fade = Math.Max(0.0f, fade - dt * fadeMultiplier);
        SoundGroupSetVolume("BGM", volume * fade);
    }

    public override void Exit()
    {
        music.Stop();
        SoundGroupSetVolume("BGM", volume);
    }

    public void Deserialize(IntPtr readFile)
    {
        if (DeserializeContains(readFile, "Track"))
        {
            track = DeserializeString(readFile, "Track");
        }
    }

    public void Save(IntPtr writeFile)
    {
        SaveAddString(writeFile, "Track", track);
    }
}
