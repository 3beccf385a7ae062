partial class OutroCutscene : KL_Script
{
    /// <summary>
    /// Closes both dialogs: deletes their entities and sets the slots back to Zero, which re-arms
    /// the slot-0 guards.
    /// </summary>
    public void DestroyConfirmations()
    {
        PauseManager.DestroyMenu(MainMenuConf);
        PauseManager.DestroyMenu(QuitConf);
    }
}
