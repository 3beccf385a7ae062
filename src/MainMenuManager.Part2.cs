using System;

partial class MainMenuManager : KL_Script
{
    public override void Update(float dt) { } //TMPSTUB

    /// <summary>
    /// Closes the quit and delete dialogs: deletes their entities and sets the slots back to Zero,
    /// which re-arms the slot-0 guards.
    /// </summary>
    public void DestroyConfirmations()
    {
        for (int i = 0; i < QuitConf.Count; i++)
        {
            KL_Script.DeleteEntity(QuitConf[i]);
            QuitConf[i] = System.IntPtr.Zero;
        }
        for (int i = 0; i < DeleteConf.Count; i++)
        {
            KL_Script.DeleteEntity(DeleteConf[i]);
            DeleteConf[i] = System.IntPtr.Zero;
        }
    }
}
