using System;
using System.Collections.Generic;

partial class PauseManager : KL_Script {

    /// <summary>
    /// Esc pauses the game, and Esc again unpauses it. As on a focus loss, a game already frozen
    /// (time scale 0, as under a tooltip) is not paused, so a scale of 0 is never recorded.
    /// </summary>
    public override void Update(float dt) {
        if (InputGetKeyDown(Keys.ESCAPE)) {
            if (!paused) {
                if (GetTimeScale() != 0) {
                    Pause();
                }
            }
            else {
                Unpause();
            }
        }
    }

    /// <summary>
    /// Deletes every entity of the menu and sets its slots back to Zero, so slot 0 reads as "not on
    /// screen" again. The other menus' dialogs use it too.
    /// </summary>
    public static void DestroyMenu(List<IntPtr> Menu) {
        for (int i = 0; i < Menu.Count; i++) {
            if (Menu[i] != IntPtr.Zero) {
                DeleteEntity(Menu[i]);
            }
            Menu[i] = IntPtr.Zero;
        }
    }

    public void DestroyPauseMenu() {
        DestroyMenu(PauseMenu);
    }

    public void DestroySubmenus() {
        DestroyMenu(OptionsMenu);
        DestroyMenu(ControlsMenu);
    }

    public void DestroyConfirmations() {
        DestroyMenu(RestartConf);
        DestroyMenu(MainMenuConf);
        DestroyMenu(QuitConf);
    }
}
