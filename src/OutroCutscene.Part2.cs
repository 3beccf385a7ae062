using System;

partial class OutroCutscene : KL_Script
{
    /// <summary>
    /// Closes both dialogs: deletes their entities and sets the slots back to Zero, which re-arms
    /// the slot-0 guards.
    /// </summary>
    public void DestroyConfirmations()
    {
        for (int i = 0; i < MainMenuConf.Count; i++)
        {
            DeleteEntity(MainMenuConf[i]);
            MainMenuConf[i] = IntPtr.Zero;
        }
        for (int i = 0; i < QuitConf.Count; i++)
        {
            DeleteEntity(QuitConf[i]);
            QuitConf[i] = IntPtr.Zero;
        }
    }
}
