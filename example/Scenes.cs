// Lays out the MainMenu and Tutorial scenes in code, as the Unity editor would in the scene files.
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    public static MainMenuController menu;
    public static UIController ui;
    public static CameraController cameraControl;

    /// <summary>A new start of the game: a fresh world, the build list handed in, and the main menu's first frame.</summary>
    public static void Start()
    {
        Engine.Reset();
        GameController.instance = null;
        SceneManager.SetBuildList(("MainMenu", LayOutMainMenu), ("Tutorial", LayOutTutorial));
        SceneManager.LoadScene(0);
        Engine.Run(Engine.StepSeconds);
    }

    static void LayOutMainMenu()
    {
        new GameObject("GameController").AddComponent<GameController>().audioControl = Audio();
        menu = new GameObject("MainMenu").AddComponent<MainMenuController>();
        menu.bestScoreText = new GameObject("BestScore").AddComponent<Text>();
        ui = null;
    }

    static void LayOutTutorial()
    {
        var game = new GameObject("GameController").AddComponent<GameController>();
        game.floor = new GameObject("Floor");
        game.floor.transform.localScale = new Vector3(50f, 1f, 1f);

        PlayerController player = Character<PlayerController>("Player", 0f);
        player.jumpForce = 400f;
        player.faces = new GameObject[4];
        for (int i = 0; i < player.faces.Length; i++)
        {
            player.faces[i] = Child(player.spritesObject, "Face" + i);
            player.faces[i].SetActive(i == 0);
        }
        player.gameObject.AddComponent<QuickAttackState>();
        Character<EnemyController>("Enemy", 10f);

        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        game.enemyPrefab = Character<EnemyController>("Enemy", 0f).gameObject;
        game.enemyPrefab.transform.parent = prefabs.transform;
        game.beverages = new[] { Child(prefabs, "Beer"), Child(prefabs, "Wine") };
        foreach (GameObject beverage in game.beverages)
        {
            beverage.tag = "Beverage";
            beverage.AddComponent<Collider2D>();
        }

        cameraControl = new GameObject("Camera").AddComponent<CameraController>();
        cameraControl.player = player.gameObject;

        ui = new GameObject("UI").AddComponent<UIController>();
        ui.intoxicationBar = Bar("IntoxicationBar");
        ui.healthBar = Bar("HealthBar");
        ui.enemiesKilledCounText = new GameObject("KillCounter").AddComponent<Text>();
        ui.enemiesKilledCounText.text = "0";
        ui.gameOverPanel = Child(ui.gameObject, "GameOverPanel");
        ui.gameOverPanel.SetActive(false);
        ui.beverageExplanation = Child(ui.gameObject, "BeverageExplanation");
        ui.beverageExplanation.SetActive(false);
        menu = null;

        game.audioControl = Audio();
    }

    /// <summary>The player or an enemy: tagged by its name, with a body, a trigger box, sprites, legs and a text.</summary>
    static T Character<T>(string name, float x) where T : GameCharacterController, new()
    {
        var body = new GameObject(name) { tag = name };
        body.transform.position = new Vector3(x, 0f, 0f);
        body.AddComponent<Rigidbody2D>();
        // An enemy's box reaches the player's from its minDistanceToTarget, so its attacks and the sword meet within 3.
        body.AddComponent<Collider2D>().size.x = name == "Enemy" ? 5f : 1f;
        body.AddComponent<Animator>();
        T character = body.AddComponent<T>();
        character.spritesObject = Child(body, "Sprites");
        character.legsObject = Child(body, "Legs");
        character.legsObject.AddComponent<Animator>();
        character.textObject = Child(body, "Text");
        character.textObject.AddComponent<TextMesh>();
        return character;
    }

    static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }

    static ProgressBarController Bar(string name)
    {
        var bar = new GameObject(name).AddComponent<ProgressBarController>();
        bar.image = bar.gameObject.AddComponent<Image>();
        bar.maxValue = 100f;
        return bar;
    }

    static AudioController Audio()
    {
        var audio = new GameObject("Audio").AddComponent<AudioController>();
        audio.effectsSource = audio.gameObject.AddComponent<AudioSource>();
        audio.musicSource = audio.gameObject.AddComponent<AudioSource>();
        audio.hitSound = new AudioClip { name = "hit" };
        audio.drinkSound = new AudioClip { name = "drink" };
        audio.jumpSound = new AudioClip { name = "jump" };
        audio.backgroundMusic = new AudioClip { name = "music" };
        return audio;
    }
}

/// <summary>
/// The animator's quick-attack state is not rebuilt: a frame after the player's animator has attackType 1,
/// the state ends and its behaviour runs, as the end of that state would.
/// </summary>
public class QuickAttackState : MonoBehaviour
{
    readonly PlayerQuickAttackBehaviour behaviour = new PlayerQuickAttackBehaviour();
    bool entered;

    void Update()
    {
        Animator animator = GetComponent<Animator>();
        if (entered)
        {
            behaviour.OnStateExit(animator, new AnimatorStateInfo(), 0);
        }
        entered = animator.GetInteger("attackType") == 1;
    }
}
