/*
 * Main menu that shows the stored best score, e.g. "Best Score: 12", and forwards its start and
 * quit buttons to the persistent GameController.
 */
using UnityEngine;

using UnityEngine.UI;

public class MainMenuController : MonoBehaviour
{
    public Text bestScoreText;
    
    // Start is called before the first frame update
    void Start()
    {
        int bestScore = GameController.instance.GetBestScore();
        bestScoreText.text = "Best Score: " + bestScore;
    }

    public void QuitGame()
    {
        GameController.instance.QuitGame();
    }
    
    public void StartGame()
    {
        GameController.instance.StartGame();
    }
}
