/*
 * Switches the UI between the title, game-over, settings, themes and gameplay screens and tracks
 * which one is current in _currentScreen. Awake shows only the title screen. Each public
 * transition hides the current screen and shows the requested one, either at once or through a
 * delayed coroutine. The gameplay transitions also tell the game controller to start or revive
 * right after the swap is requested.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CanvasController : MonoSingleton<CanvasController>
{
    [SerializeField] TitleScreenController _titleScreenController;
    [SerializeField] GameOverScreenController _gameOverScreenController;
    [SerializeField] SettingsScreenController _settingsScreenController;
    [SerializeField] ThemesScreenController _themesScreenController;
    [SerializeField] GameObject _gameplayScreen;
    [SerializeField] GameController _gameController;

    GameObject _titleScreen;
    GameObject _gameOverScreen;
    GameObject _settingsScreen;
    GameObject _themesScreen;
    MenuController _currentActiveController;
    GameObject _currentScreen;

    protected override void Awake()
    {
        base.Awake();

        // Each screen is its controller's GameObject, so that controller's OnEnable runs whenever
        // its screen is shown.
        _titleScreen = _titleScreenController.gameObject;
        _titleScreen.SetActive(true);

        _gameOverScreen = _gameOverScreenController.gameObject;
        _gameOverScreen.SetActive(false);

        _settingsScreen = _settingsScreenController.gameObject;
        _settingsScreen.SetActive(false);

        _themesScreen = _themesScreenController.gameObject;
        _themesScreen.SetActive(false);

        _gameplayScreen.SetActive(false);

        // The title screen starts as current so the first transition has something to hide.
        _currentScreen = _titleScreen;
    }

    void ManageScreens(GameObject screen)
    {
         // First Option : Instant
            _currentScreen.SetActive(false);
            _currentScreen = screen;
            _currentScreen.SetActive(true);
    }

     IEnumerator ManageScreens (GameObject screen, float delay = 0.5f) // Second Option : Delayed
    {
        // The new screen is shown before the wait and the old one is hidden after it, so both are
        // visible for the delay (0.5 seconds by default).
        screen.SetActive(true); 
        yield return new WaitForSeconds(delay);
        _currentScreen.SetActive(false);
        _currentScreen = screen;

    }

    #region Public functions

    public void TransitionToSettingsScreen()
    {
        ManageScreens(_settingsScreen);
    }

    public void TransitionToTitleScreen()
    {

        ManageScreens(_titleScreen);

    }

    public void TransitionToGameOverScreen()
    {
        ManageScreens(_gameOverScreen);

    }

    public void TransitionToThemesScreen()
    {
        ManageScreens(_themesScreen);
    }

    public void TransitionToGame()
    {
        ManageScreens(_gameplayScreen);
        _gameController.StartGame();
    }

    public void TransitionToGameDelayed()
    {
        // StartGame runs at once, not after the coroutine's delay, so play begins while the old
        // screen is still showing.
        StartCoroutine(ManageScreens(_gameplayScreen, 0.5f));
        _gameController.StartGame();
    }

    public void TransitionToRevivedGame()
    {
        Debug.Log("CHETOPUTO ==========================================: SEMEN DURO");
        ManageScreens(_gameplayScreen);
        // Revive is called instead of StartGame here, for returning to play after a rewarded ad.
        _gameController.Revive();
    }

    #endregion

}
