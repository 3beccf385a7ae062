using System;
using System.Runtime.CompilerServices;

/// <summary>
/// One playback handed back by KL_Script.SoundPlay. A default SoundPlayer (sound zero) is done.
/// </summary>
public struct SoundPlayer
{
    public IntPtr sound;

    public bool isDone() { return SoundPlayerIsDone(sound); }
    public void Stop() { SoundPlayerStop(sound); }
    public void SetPitch(float pitch) { SoundPlayerSetPitch(sound, pitch); }

    [MethodImpl(MethodImplOptions.InternalCall)] public extern static bool SoundPlayerIsDone(IntPtr sound);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void SoundPlayerStop(IntPtr sound);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void SoundPlayerSetPitch(IntPtr sound, float pitch);
}
