/*
 * Keeps one game manager alive across scene loads. It owns the Observable that game events pass
 * through, along with the audio controller, the current player and the kill count. Each
 * EnemyKilled event it receives may drop a random beverage near the body, publishes the new kill
 * total and spawns more enemies away from the player. Scene buttons route through it to load
 * scenes or quit, and the best score is stored in PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameController : MonoBehaviour, Observer.IObserver
{
	private const string PREFS_BEST_SCORE = "best_score";
    public static GameController instance = null;

    public AudioController audioControl;
    public GameObject player;

    public GameObject floor;

    public Observer.Observable observable = new Observer.Observable();

    public GameObject enemyPrefab;
    public GameObject[] beverages;
    
    public int enemiesKilled = 0;
    
    public int enemiesSpawned = 1;
    
    public bool didShowBeverageInfo = false;

    void Awake()
    {
	    if (instance == null)
	    {
		    instance = this;
		    instance.observable.Register(this, Observer.Observable.Events.EnemyKilled);

		    DontDestroyOnLoad(gameObject);
		    // original GameController
	    }

	    // A later scene's copy hands its scene references to the surviving instance, resets the
	    // counters for the new level and destroys itself. Only the first instance ever registers
	    // for events.
	    if (instance != this)
	    {
		    instance.floor = this.floor;
		    instance.enemyPrefab = this.enemyPrefab;
		    instance.beverages = this.beverages;

		    instance.audioControl = this.audioControl;

		    instance.enemiesKilled = 0;
		    instance.enemiesSpawned = 1;

		    Destroy(gameObject);
	    }
    }

    public void RestartLevel()
    {
	    SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }
    
    public void QuitGame()
    {
	    Debug.Log("Quit game!");
	    Application.Quit();
    }

    public void MainMenu()
    {
	    SceneManager.LoadScene("MainMenu");
    }

    public void StartGame()
    {
	    Debug.Log("Start game!");
	    SceneManager.LoadScene("Tutorial");
    }

    public void GameOver()
    {
	    CheckBestScore();
	    instance.observable.Notify(Observer.Observable.Events.GameOver, this.gameObject);
    }

    void CheckBestScore()
    {
	    // Only a strictly higher count is written, and GetBestScore yields 0 when nothing is
	    // stored yet.
	    if (enemiesKilled <= GetBestScore())
	    {
		    return;
	    }
	    
	    PlayerPrefs.SetInt(PREFS_BEST_SCORE, enemiesKilled);
	    PlayerPrefs.Save();
    }
    
    public int GetBestScore()
    {
	    return PlayerPrefs.GetInt(PREFS_BEST_SCORE);
    }

    void SpawnEnemies(int count)
    {
	    if (player == null)
	    {
		    return;
	    }

	    // Spawns within the middle 80% of the floor, e.g. a floor scaled 50 wide at x = 0 gives x
	    // from -20 to 20.
	    float halfSpawnWidth = floor.transform.localScale.x / 2 * 0.8f;
	    float leftEdge = floor.transform.position.x - halfSpawnWidth;
	    float rightEdge = floor.transform.position.x + halfSpawnWidth;

	    for (int i = 0; i < count; i++)
	    {
		    // Generate random x coordinate within a part of the floor
		    float randomX = Random.Range(leftEdge, rightEdge);

		    if (Mathf.Abs(randomX - player.transform.position.x) < 4f)
		    {
			    // A position within 4 units of the player is rolled again without counting toward
			    // count. The loop also stops once spawned minus killed reaches 40.
			    i--;
			    continue;
		    }
		    
		    // Instantiate enemy at the random x coordinate and y = 15
		    GameObject enemy = Instantiate(enemyPrefab, new Vector3(randomX, 15f, 0f), Quaternion.identity);

		    GameCharacterController enemyController = enemy.GetComponent<GameCharacterController>();
		    enemyController.isFacingRight = Random.Range(0, 2) == 1 ? true : false;
		    
		    enemiesSpawned++;
		    
		    if ((enemiesSpawned - enemiesKilled) >= 40)
		    {
			    break;
		    }
	    }

    }

    public void OnEvent(Observer.Observable.Events eventId, object data)
    {
	    if (eventId == Observer.Observable.Events.EnemyKilled)
	    {
		    Debug.Log("GameController: Enemy Killed");
		    
		    CheckBestScore();
		    
		    // Random.value above 0.4 gives roughly a 60% chance of a drop.
		    if (player != null && Random.value > 0.4)
		    {
			    GameObject enemyKilled = data as GameObject;
			    Vector3 position = enemyKilled.transform.position;
			    
			    
			    float distanceToPlayer = player.transform.position.x - position.x;
			    
			    if (Mathf.Abs(distanceToPlayer) < 4f)
			    {
				    // Pushes the drop 2.5 units away from the player, e.g. a player at 10 and an
				    // enemy at 8 put it at 5.5.
				    position.x += 2.5f * (distanceToPlayer > 0 ? -1f : 1f);
			    }
			    
			    int beverageIndex = Random.Range(0, beverages.Length);
			    GameObject beverage = beverages[beverageIndex];
			    
			    Instantiate(beverage, position, Quaternion.identity);   
		    }
		    
		    enemiesKilled++;
	    
		    observable.Notify(Observer.Observable.Events.TotalEnemiesKilledCount, enemiesKilled);
	    
		    int count = Random.Range(1, 2);
		    Debug.Log("Spawning " + count + " enemies.");
		    SpawnEnemies(count);
	    }
    }
}
