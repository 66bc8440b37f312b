/*
 * Keeps the in-game UI in step with game state. Start sets up the intoxication and health bars and
 * subscribes to five events on GameController's Observable. OnEvent then updates the bars, the
 * kill counter, the game over panel or the one-time beverage explanation, and the public methods
 * are button handlers forwarded to GameController.
 */
using UnityEngine;
using UnityEngine.UI;
using DefaultNamespace;

public class UIController : MonoBehaviour, Observer.IObserver
{
    public ProgressBarController intoxicationBar;
    public ProgressBarController healthBar;
    public GameObject gameOverPanel;
    public GameObject beverageExplanation;
    
    public Text enemiesKilledCounText;
    
    
    // method used as event on OnClick UI event
    public void RestartLevel()
    {
        GameController.instance.RestartLevel();
    }
    
    public void QuitGame()
    {
        GameController.instance.QuitGame();
    }
    
    public void MainMenu()
    {
        GameController.instance.MainMenu();
    }

    public void HideBeverageExplanation()
    {
        beverageExplanation.SetActive(false);
    }
    
	void Start()
    {
        // The intoxication bar takes Intoxication's 0 to 100 range, so raw values can be passed
        // straight through.
        intoxicationBar.minValue = Intoxication.MIN_VALUE;
        intoxicationBar.maxValue = Intoxication.MAX_VALUE;
        intoxicationBar.SetValue(0f);

        healthBar.minValue = 0f;
        healthBar.maxValue = 100f;
        healthBar.SetValue(100f);
        
        GameController.instance.observable.Register(this, Observer.Observable.Events.IncoxicationUpdated);
        GameController.instance.observable.Register(this, Observer.Observable.Events.PlayerHealthUpdated);
        GameController.instance.observable.Register(this, Observer.Observable.Events.TotalEnemiesKilledCount);
		GameController.instance.observable.Register(this, Observer.Observable.Events.FirstBeverage);
		GameController.instance.observable.Register(this, Observer.Observable.Events.GameOver);
    }

    public void OnEvent(Observer.Observable.Events eventId, object data)
    {
	    switch (eventId)
	    {
		    case Observer.Observable.Events.IncoxicationUpdated:
			    OnIntoxicationUpdated(data as Intoxication);
			    break;
		    case Observer.Observable.Events.PlayerHealthUpdated:
			    // The payload must be a boxed float, which is what PlayerController sends as its
			    // health.
			    OnPlayerHealthUpdated((float) data);
			    break;
		    
		    case Observer.Observable.Events.GameOver:
			    if (gameOverPanel != null)
			    {
				    gameOverPanel.SetActive(true);    
			    }
			    break;
		    
		    case Observer.Observable.Events.TotalEnemiesKilledCount:
			    if (enemiesKilledCounText != null)
			    {
				    // The payload is the int kill total, e.g. 5 shows "5".
				    enemiesKilledCounText.text = data.ToString();    
			    }
			    break;
		    
		    case Observer.Observable.Events.FirstBeverage:
			    // The flag lives on the persistent GameController, so the explanation appears only
			    // once per run, even across level restarts.
			    if (GameController.instance.didShowBeverageInfo == false && beverageExplanation != null)
			    {
				    GameController.instance.didShowBeverageInfo = true;
				    beverageExplanation.SetActive(true);
			    }
			    break;
	    }
    }

    void OnPlayerHealthUpdated(float health)
    {
	    healthBar.SetValue(health);
    }

    void OnIntoxicationUpdated(Intoxication intoxication)
    {
	    if (intoxication == null)
	    {
		    return;
	    }
	    
	    intoxicationBar.SetValue(intoxication.GetValue());
    }
}
