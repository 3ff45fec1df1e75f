/*
 * Shows the themes screen, refreshes the store each time it is enabled, and returns to the title
 * screen from its back button.
 */
using UnityEngine;

public class ThemesScreenController : MenuController
{

    protected override void OnEnable()
    {
        base.OnEnable();

        MonoSingleton<StoreController>.Instance.UpdateStore();
    }

    #region Button Callbacks
    public void ButtonBack()
    {
        Disable(() =>
        {
            MonoSingleton<CanvasController>.Instance.TransitionToTitleScreen();
        });
    }
    #endregion
}
