/*
 * Plays the example game through the stub engine and checks movement, jumping, combat, drinking,
 * intoxication, scene loading, the saved best score and a few classes on their own. Each test
 * starts afresh: the constructor deletes the saved preferences file, captures the game's log, and
 * calls Scenes.Start, which resets the engine and runs the main menu's first frame. The helpers
 * set input and advance whole frames of Engine.StepSeconds, so every expected number rests on that
 * 0.02 s step. Parallel runs are turned off because the engine, input, scenes and preferences are
 * static state shared by every test.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using DefaultNamespace;
using Observer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the game afresh with the example's own scenes, and plays it frame by frame.</summary>
public class GameTests
{
    const float Frame = Engine.StepSeconds;
    /// <summary>
    /// Receives everything Debug.Log writes, including the "Sound: name" lines the AudioSource stub
    /// logs, so tests can count sounds.
    /// </summary>
    readonly StringWriter log = new StringWriter();

    public GameTests()
    {
        // Without the file, PlayerPrefs.Load in Scenes.Start finds no values, so the best score
        // starts at 0.
        File.Delete("PlayerPrefs.txt");
        Console.SetError(log);
        Scenes.Start();
    }

    static GameObject Player => GameController.instance.player;
    /// <summary>
    /// FindGameObjectsWithTag skips inactive objects, so the prefab enemy under the inactive
    /// Prefabs object is never picked; this throws when no live enemy is left.
    /// </summary>
    static GameObject Enemy => GameObject.FindGameObjectsWithTag("Enemy")[0];
    static string Says => Player.GetComponent<PlayerController>().textObject.GetComponent<TextMesh>().text;
    static int Face => Array.FindIndex(Player.GetComponent<PlayerController>().faces, face => face.activeSelf);
    static float Bar(ProgressBarController bar) => bar.image.rectTransform.localScale.x * 100f;

    /// <summary>
    /// Reads the private field health declared on GameCharacterController; if that field is
    /// renamed, GetField gives null and the call throws.
    /// </summary>
    static float Health(GameObject character) => (float)typeof(GameCharacterController)
        .GetField("health", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(character.GetComponent<GameCharacterController>());

    static void Tutorial()
    {
        // StartGame only asks for the load; the scene is laid out at the start of the next frame,
        // so one frame must run before the Tutorial exists.
        Scenes.menu.StartGame();
        Engine.Run(Frame);
    }

    static void Place(GameObject target, float x, float y = 0f) => target.transform.position = new Vector3(x, y, 0f);

    static void Press(KeyCode key, float seconds)
    {
        Input.SetKey(key, true);
        Engine.Run(seconds);
        Input.SetKey(key, false);
    }

    static void Jump()
    {
        Input.SetAxis("Jump", 1f);
        Engine.Run(Frame);
        Input.SetAxis("Jump", 0f);
    }

    /// <summary>Drops one drink on the player a frame, as a killed enemy would.</summary>
    static void Drink(int count, Action afterEach = null)
    {
        for (int i = 0; i < count; i++)
        {
            // Instantiate clears the copy's parent, so the copy of the drink from the inactive
            // Prefabs object is active and its box overlaps the player's in the next frame.
            UnityEngine.Object.Instantiate(GameController.instance.beverages[0], Player.transform.position, Quaternion.identity);
            Engine.Run(Frame);
            afterEach?.Invoke();
        }
    }

    static void KillEnemyWithSword()
    {
        // At 1 unit apart the boxes overlap: the enemy's is 5 wide and the player's 1, so they
        // touch while the x distance is at most (5 + 1) / 2 = 3.
        Place(Enemy, Player.transform.position.x + 1f);
        Press(KeyCode.E, 0.5f);
    }

    [Fact]
    public void MenuShowsSavedBestScore()
    {
        // No preferences file exists, so the menu shows the default best score of 0.
        Assert.Equal("Best Score: 0", Scenes.menu.bestScoreText.text);

        PlayerPrefs.SetInt("best_score", 7);
        PlayerPrefs.Save();
        Scenes.Start();
        Assert.Equal("Best Score: 7", Scenes.menu.bestScoreText.text);
    }

    [Fact]
    public void StartGameRestartAndMainMenuLoadScenes()
    {
        // Each scene layout builds a new GameController, yet the test expects the first instance
        // to survive every load and to hold the Tutorial's floor, enemy prefab, two drinks and
        // audio.
        GameController first = GameController.instance;
        Tutorial();
        Assert.Equal("Tutorial", SceneManager.GetActiveScene().name);
        Assert.Same(first, GameController.instance);
        Assert.True(first.floor != null && first.enemyPrefab.CompareTag("Enemy") && first.beverages.Length == 2);
        Assert.Equal("hit", first.audioControl.hitSound.name);

        // At y = -11 the enemy is below the stub's ground at y = 0, which only stops bodies
        // falling from at or above it, so the enemy dies within the frame and counts as a kill.
        Place(Enemy, 10f, -11f);
        Engine.Run(Frame);
        Assert.Equal(1, first.enemiesKilled);
        GameObject oldPlayer = Player;

        // After the restart the kills are back to 0 while one enemy has been spawned, and the old
        // player object compares equal to null.
        Scenes.ui.RestartLevel();
        Engine.Run(Frame);
        Assert.Equal("Tutorial", SceneManager.GetActiveScene().name);
        Assert.Same(first, GameController.instance);
        Assert.True(oldPlayer == null && Player != null);
        Assert.Equal((0, 1), (first.enemiesKilled, first.enemiesSpawned));
        Assert.Equal("0", Scenes.ui.enemiesKilledCounText.text);

        Scenes.ui.MainMenu();
        Engine.Run(Frame);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Same(first, GameController.instance);
        Assert.Equal("Best Score: 0", Scenes.menu.bestScoreText.text);
    }

    [Fact]
    public void QuitGameQuits()
    {
        Scenes.menu.QuitGame();
        Assert.True(Application.hasQuit);
    }

    [Fact]
    public void WalkingMovesFlipsAndIsFollowedByTheCamera()
    {
        Tutorial();
        Animator legs = Player.GetComponent<PlayerController>().legsObject.GetComponent<Animator>();
        Transform sprites = Player.GetComponent<PlayerController>().spritesObject.transform;

        Input.SetAxis("Horizontal", 1f);
        Engine.Run(0.5f);
        // The expected x fits 10 units per second: 25 frames of 0.02 s hold Horizontal at 1 and
        // reach about 5.
        Assert.Equal(5f, Player.transform.position.x, 1);
        Assert.True(legs.GetBool("isMoving") && sprites.localScale.x > 0f);

        Input.SetAxis("Horizontal", -1f);
        Engine.Run(0.2f);
        // Walking left for 10 frames at the same speed takes x from 5 back to about 3, and the
        // sprites flip to a negative x scale.
        Assert.Equal(3f, Player.transform.position.x, 1);
        Assert.True(sprites.localScale.x < 0f);
        Assert.Equal(Player.transform.position.x, Scenes.cameraControl.transform.position.x);

        Input.SetAxis("Horizontal", 0f);
        Engine.Run(Frame);
        Assert.False(legs.GetBool("isMoving"));
    }

    [Fact]
    public void JumpingRisesOnceFromTheGround()
    {
        Tutorial();
        float highest = 0f;
        Input.SetAxis("Jump", 1f);
        // Jump stays held for all 60 frames, yet exactly one jump sound must appear, so holding
        // the axis must not start another jump.
        for (int frame = 0; frame < 60; frame++)
        {
            Engine.Run(Frame);
            highest = Math.Max(highest, Player.transform.position.y);
        }
        Assert.True(highest > 1f);
        Assert.Single(log.ToString().Split('\n'), line => line == "Sound: jump");
    }

    [Fact]
    public void SwordHitsEnemyInReachWhileTheAttackLasts()
    {
        Tutorial();
        Animator animator = Player.GetComponent<Animator>();
        // At 2 units apart the boxes overlap (limit 3), so the sword can reach the enemy.
        Place(Enemy, 2f);
        Press(KeyCode.E, Frame);
        Assert.Equal(1, animator.GetInteger("attackType"));

        // In this frame QuickAttackState sees that attackType was 1 and runs the quick-attack
        // behaviour's exit, which the test expects to reset attackType to 0 and leave the enemy at
        // 92.
        Engine.Run(Frame);
        Assert.Equal(0, animator.GetInteger("attackType"));
        Assert.Equal(92f, Health(Enemy));

        // Further damage lands within the next half second, and none in the half second after it,
        // so the hit is tied to the attack lasting.
        Engine.Run(0.5f);
        float afterAttack = Health(Enemy);
        Assert.True(afterAttack < 92f);
        Engine.Run(0.5f);
        Assert.Equal(afterAttack, Health(Enemy));

        // At 8 units apart the boxes are 5 further than the reach of 3, so holding E does no
        // damage.
        Place(Enemy, 8f);
        Press(KeyCode.E, 0.2f);
        Assert.Equal(afterAttack, Health(Enemy));
    }

    [Fact]
    public void EnemyChasesAttacksAndDropsThePlayer()
    {
        Tutorial();
        GameObject enemy = Enemy;
        Animator legs = enemy.GetComponent<EnemyController>().legsObject.GetComponent<Animator>();
        // With the player 10 units away the enemy stays put for a second.
        Engine.Run(1f);
        Assert.Equal(10f, enemy.transform.position.x);

        Place(Player, 4f);
        Engine.Run(0.1f);
        Assert.True(enemy.transform.position.x < 10f && legs.GetBool("isMoving"));

        Engine.Run(1f);
        // The enemy stops within the 3 units where its box reaches the player's and starts its
        // attack.
        Assert.InRange(enemy.transform.position.x - Player.transform.position.x, 0f, 3f);
        Assert.Equal(1, enemy.GetComponent<Animator>().GetInteger("attackType"));

        float before = Bar(Scenes.ui.healthBar);
        // Jumping keeps the health bar unchanged for half a second; 1.5 s more costs exactly 2
        // points.
        Jump();
        Engine.Run(0.5f);
        Assert.Equal(before, Bar(Scenes.ui.healthBar));
        Engine.Run(1.5f);
        Assert.Equal(before - 2f, Bar(Scenes.ui.healthBar), 3);

        // Eight units away is out of the enemy's chase range, so it stays still and stops its
        // walking animation.
        Place(Player, enemy.transform.position.x - 8f);
        Engine.Run(Frame);
        float x = enemy.transform.position.x;
        Engine.Run(0.5f);
        Assert.Equal(x, enemy.transform.position.x);
        Assert.False(legs.GetBool("isMoving"));
    }

    [Fact]
    public void KilledEnemyCountsSavesBeatenBestSpawnsAndDrops()
    {
        // A fixed seed makes the spawn position of the next enemy and the drink drop repeat on
        // every run.
        UnityEngine.Random.InitState(4);
        Tutorial();
        KillEnemyWithSword();
        Assert.Equal("1", Scenes.ui.enemiesKilledCounText.text);
        // Killing an enemy alone writes no preferences file.
        Assert.False(File.Exists("PlayerPrefs.txt"));
        GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
        // The new enemy appears at least 4 units from the player, and the single drink lands 3.5
        // units to its right.
        Assert.True(enemies.Length == 1 && Math.Abs(enemies[0].transform.position.x - Player.transform.position.x) >= 4f);
        GameObject drink = GameObject.FindGameObjectsWithTag("Beverage").Single();
        Assert.Equal(3.5f, drink.transform.position.x - Player.transform.position.x, 3);

        KillEnemyWithSword();
        Assert.Equal("2", Scenes.ui.enemiesKilledCounText.text);
        Assert.Equal(1, GameController.instance.GetBestScore());
    }

    [Fact]
    public void DrinkingHealsIntoxicatesAndExplainsOncePerSession()
    {
        Tutorial();
        Player.GetComponent<PlayerController>().ApplyDamage(20f);
        // The expected values fit a start at 100 health: 20 damage leaves 80, and one drink heals
        // 15 to 95 and adds 4 intoxication; the second drink's 110 is held at the bar's 100.
        Drink(1);
        Assert.Equal((95f, 4f), (Bar(Scenes.ui.healthBar), Bar(Scenes.ui.intoxicationBar)));
        Assert.Empty(GameObject.FindGameObjectsWithTag("Beverage"));
        Assert.True(Scenes.ui.beverageExplanation.activeSelf);

        Scenes.ui.HideBeverageExplanation();
        Drink(1);
        Assert.Equal(100f, Bar(Scenes.ui.healthBar));
        Assert.False(Scenes.ui.beverageExplanation.activeSelf);

        // After the restart the explanation must stay hidden, so it is shown only once in a
        // session, not once per scene.
        Scenes.ui.RestartLevel();
        Engine.Run(Frame);
        Drink(1);
        Assert.False(Scenes.ui.beverageExplanation.activeSelf);
    }

    [Fact]
    public void IntoxicationWearsOffAndFacesFollowIt()
    {
        Tutorial();
        Action faceFollows = () =>
        {
            float value = Bar(Scenes.ui.intoxicationBar);
            Assert.Equal(value >= 75f ? 3 : value >= 50f ? 2 : value >= 25f ? 1 : 0, Face);
        };
        // Twenty drinks at 4 each reach 80; after every drink the face index must match the
        // quarter the bar is in, e.g. 80 gives face 3.
        Drink(20, faceFollows);
        Assert.Equal(3, Face);

        float before = Bar(Scenes.ui.intoxicationBar);
        // Ten seconds take off 6 points, 0.6 per second.
        Engine.Run(10f);
        Assert.Equal(before - 6f, Bar(Scenes.ui.intoxicationBar), 3);
        // At 0.6 per second the remaining 74 points wear off in about 123 s, inside the 130 s run
        // here, so the face ends at 0.
        for (int second = 0; second < 130; second++)
        {
            Engine.Run(1f);
            faceFollows();
        }
        Assert.Equal(0, Face);
    }

    [Fact]
    public void DrunkPlayerStumblesAndHitsWeaker()
    {
        // The stumble and the refused jump are chance-driven, so the seed fixes when they occur.
        UnityEngine.Random.InitState(4);
        Tutorial();
        Drink(20);

        Input.SetAxis("Horizontal", 1f);
        for (int frame = 0; frame < 100 && Says == ""; frame++)
        {
            Engine.Run(Frame);
        }
        Assert.Equal("Ohoooho!!!", Says);
        float x = Player.transform.position.x;
        // While stumbling the player moves left even though Horizontal is held at 1.
        Engine.Run(0.5f);
        Assert.True(Player.transform.position.x < x);
        Input.SetAxis("Horizontal", 0f);
        Engine.Run(1f);
        Assert.Equal("", Says);

        Place(Enemy, Player.transform.position.x + 2f);
        Press(KeyCode.E, Frame);
        Engine.Run(Frame);
        // A drunk sword hit takes 2 health, where the sober one in the sword test took the enemy
        // to 92.
        Assert.Equal(98f, Health(Enemy));

        Engine.Run(8f);
        // Between 60 and 75 the hit is expected to take 4 instead.
        Assert.InRange(Bar(Scenes.ui.intoxicationBar), 60f, 75f);
        float health = Health(Enemy);
        Press(KeyCode.E, Frame);
        Assert.Equal(health - 4f, Health(Enemy));

        // Each jump try may be refused by chance, so it retries up to 20 times with 2 s between
        // tries for any jump to land.
        for (int tries = 0; tries < 20 && Says == ""; tries++)
        {
            Jump();
            if (Says == "")
            {
                Engine.Run(2f);
            }
        }
        Assert.Equal("Not sure I can jump with all those drinks...", Says);
        Assert.Equal(0f, Player.transform.position.y);
    }

    [Fact]
    public void PlayerDeathShowsGameOverSavesBestAndStopsTheWorld()
    {
        Tutorial();
        Place(Enemy, 10f, -11f);
        Engine.Run(Frame);
        Engine.Run(3f);
        float cameraX = Scenes.cameraControl.transform.position.x;
        // Below the ground the player dies in one frame, so game over shows and the one kill
        // becomes the saved best score.
        Place(Player, cameraX, -11f);
        Engine.Run(Frame);
        Assert.True(Player == null && Scenes.ui.gameOverPanel.activeSelf);
        Assert.Equal(1, GameController.instance.GetBestScore());

        float enemyX = Enemy.transform.position.x;
        Engine.Run(1f);
        // After the player's death neither the camera nor the enemy moves any further.
        Assert.Equal((cameraX, enemyX), (Scenes.cameraControl.transform.position.x, Enemy.transform.position.x));
    }

    [Fact]
    public void CharacterFallingBelowTheWorldDies()
    {
        Tutorial();
        // From y = -1 the stub's gravity reaches about -2.3 after 0.5 s, which is not yet a death,
        // and about -20.8 after 2 s, which is.
        Place(Enemy, 10f, -1f);
        Engine.Run(0.5f);
        Assert.Equal("0", Scenes.ui.enemiesKilledCounText.text);
        Engine.Run(1.5f);
        Assert.Equal("1", Scenes.ui.enemiesKilledCounText.text);
    }

    [Fact]
    public void BackgroundMusicLoopsFromTheStartOfEachScene()
    {
        foreach (int scene in new[] { 0, 1 })
        {
            if (scene == 1) Tutorial();
            AudioSource music = GameController.instance.audioControl.musicSource;
            Assert.True(music.isPlaying && music.loop && music.clip.name == "music");
        }
    }

    [Fact]
    public void IntoxicationClampsAndMeasuresProgressAndLevel()
    {
        var intoxication = new Intoxication();
        // 150 is clamped to 100, which is level 1; taking off 40 gives 60, progress 0.6 and level
        // 0; -5 is clamped to 0.
        Assert.Equal(100f, intoxication.IncreaseValue(150f));
        Assert.Equal(1, intoxication.GetLevel());
        Assert.Equal(60f, intoxication.DecreaseValue(40f));
        Assert.Equal((0.6f, 0), (intoxication.GetProgress(), intoxication.GetLevel()));
        Assert.Equal(0f, intoxication.SetValue(-5f));
    }

    class Counter : IObserver
    {
        public int events;
        public void OnEvent(Observable.Events eventId, object data) => events++;
    }

    [Fact]
    public void ObservableCountsOneRegistrationOnceAndUnregisters()
    {
        var observable = new Observable();
        var counter = new Counter();
        observable.Notify(Observable.Events.Win, null);
        observable.Register(counter, Observable.Events.Win);
        // Registering the same observer twice for one event still gives one call per Notify, and
        // the Notify before registering gives none.
        observable.Register(counter, Observable.Events.Win);
        observable.Notify(Observable.Events.Win, null);
        Assert.Equal(1, counter.events);

        observable.Unregister(counter, Observable.Events.Win);
        observable.Notify(Observable.Events.Win, null);
        Assert.Equal(1, counter.events);
    }

    [Fact]
    public void ProgressBarWithoutImageIgnoresValues()
    {
        var bar = new GameObject("Bar").AddComponent<ProgressBarController>();
        bar.maxValue = 100f;
        // A value set while the bar has no image is dropped: after a frame the image's x scale
        // reads 0, not 0.5.
        bar.SetValue(50f);
        bar.image = bar.gameObject.AddComponent<UnityEngine.UI.Image>();
        Engine.Run(Frame);
        Assert.Equal(0f, Bar(bar));
    }
}
