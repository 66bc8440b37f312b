// Plays Unity's part for the game: runs frames from typed commands and prints what the screen would show.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    /// <summary>
    /// Both the usage text and the click check use this list, so only these names are ever passed
    /// to SendMessage.
    /// </summary>
    static readonly string[] Buttons = { "StartGame", "QuitGame", "RestartLevel", "MainMenu", "HideBeverageExplanation" };
    static readonly string Usage = "usage: right S | left S | jump S | attack S | wait S | click " + string.Join("|", Buttons);

    public static void Main()
    {
        // The invariant culture makes float.TryParse read "0.5" and the screen print a dot as the
        // decimal separator on any machine.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Scenes.Start();
        Console.WriteLine(Screen());
        string line;
        // The loop stops at the end of input or once a command made the game quit, e.g. click
        // QuitGame.
        while (!Application.hasQuit && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine(Command(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)) ? Screen() : Usage);
        }
    }

    static bool Command(string[] words)
    {
        if (words.Length != 2)
        {
            return false;
        }
        // A click goes to the menu object while the main menu is laid out, else to the UI object;
        // one frame then runs so a scene load the handler asked for takes place before the screen
        // prints.
        if (words[0] == "click" && Buttons.Contains(words[1]))
        {
            (Scenes.menu != null ? Scenes.menu.gameObject : Scenes.ui.gameObject).SendMessage(words[1]);
            Engine.Run(Engine.StepSeconds);
            return true;
        }
        // Negative or unreadable seconds give the usage text; "wait 0" runs no frames, since
        // Engine.Run rounds 0 / 0.02 to 0.
        if (!float.TryParse(words[1], out float seconds) || seconds < 0f)
        {
            return false;
        }
        switch (words[0])
        {
            case "right": Input.SetAxis("Horizontal", 1f); break;
            case "left": Input.SetAxis("Horizontal", -1f); break;
            case "jump": Input.SetAxis("Jump", 1f); break;
            case "attack": Input.SetKey(KeyCode.E, true); break;
            case "wait": break;
            default: return false;
        }
        // Input stays held for the whole span, e.g. "right 0.5" holds Horizontal at 1 for 25
        // frames; afterwards all input is released so the next command starts from rest.
        Engine.Run(seconds);
        Input.SetAxis("Horizontal", 0f);
        Input.SetAxis("Jump", 0f);
        Input.SetKey(KeyCode.E, false);
        return true;
    }

    static string Screen()
    {
        string scene = SceneManager.GetActiveScene().name;
        // Only the main menu layout sets Scenes.menu; the Tutorial layout sets it to null.
        if (Scenes.menu != null)
        {
            return scene + " | " + Scenes.menu.bestScoreText.text;
        }
        GameObject body = GameController.instance.player;
        // After the player's death its object compares equal to null, so the line reads "player
        // gone"; the face index is -1 when no face is active.
        PlayerController player = body != null ? body.GetComponent<PlayerController>() : null;
        UIController ui = Scenes.ui;
        return string.Join(" | ", scene,
            player != null ? $"player x {body.transform.position.x:0.00} y {body.transform.position.y:0.00} | says \"{player.textObject.GetComponent<TextMesh>().text}\" | face {Array.FindIndex(player.faces, face => face.activeSelf)}" : "player gone",
            $"camera x {Scenes.cameraControl.transform.position.x:0.00}",
            $"health {ui.healthBar.image.rectTransform.localScale.x * 100f:0.#}",
            $"intoxication {ui.intoxicationBar.image.rectTransform.localScale.x * 100f:0.#}",
            "killed " + ui.enemiesKilledCounText.text,
            "enemies " + Xs("Enemy"),
            "drinks " + Xs("Beverage"),
            "game over " + (ui.gameOverPanel.activeSelf ? "shown" : "hidden"),
            "drinks explanation " + (ui.beverageExplanation.activeSelf ? "shown" : "hidden"));
    }

    static string Xs(string tag)
    {
        GameObject[] found = GameObject.FindGameObjectsWithTag(tag);
        // Only active objects count, so the prefabs under the inactive Prefabs object never
        // appear.
        return found.Length == 0 ? "none" : string.Join(" ", found.Select(o => o.transform.position.x.ToString("0.00")));
    }
}
