using UnityEngine;

/// <summary>
/// Starts a new game from the menu; the start buttons of the new game and custom game pages call
/// StartNewGame (the custom page after CustomGameMenu.CalculateValues has stored its values).
/// </summary>
public class NewGameBehaviour : MonoBehaviour
{
    public void StartNewGame()
    {
        GameInitializer.SwitchNewGame();
    }
}
