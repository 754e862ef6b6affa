/*
 * Fades the screen out and, once the fade's callback runs, switches to a new game or to the menu.
 */
using UnityEngine;

public class GameOverScript : MonoBehaviour
{
    [SerializeField]
    private GameTimeSpeeds gameTimeSpeeds;

    [SerializeField]
    private Hotkeys hotkeys;

    [SerializeField]
    private ScreenFade fader;

    public void SwitchNewGame()
    {
        fader.StartFadeOut(() => GameInitializer.SwitchNewGame());
    }

    public void SwitchMenu()
    {
        fader.StartFadeOut(() => GameInitializer.SwitchMenu());
    }
}
