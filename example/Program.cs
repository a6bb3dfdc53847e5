/*
 * Runs the level as a text game: it loads scene 0, prints the screen, then turns each input line
 * into a command and prints one status line after it, until input ends or the game quits. Commands
 * that change input or press a button get one frame before the screen is read. Contact, wait,
 * select and type commands print right after their own effect. Screen reads only the current Level
 * and the game's static Player flags.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: plays the engine's part. Builds the level, then reads one command a line from standard
/// input and prints one line of what the screen shows after each (see the README).
/// </summary>
public static class Program
{
    public static Level level;
    static bool _quit;

    public static void Main()
    {
        // Once the quitting event fires, the loop stops after printing the reply to the current
        // line.
        Application.quitting += () => _quit = true;
        Start();
        Console.WriteLine(Screen());
        string line;
        while (!_quit && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine(Do(line));
        }
    }

    /// <summary>Loads scene 0 afresh and runs its first frame.</summary>
    public static void Start()
    {
        // The index is ignored: any scene number builds a fresh Level, and level then points at
        // it.
        Engine.sceneBuilder = _ => level = new Level();
        // The held direction is static input state, so it is cleared here; otherwise a move from
        // an earlier run would keep pushing the player.
        Engine.Hold(default);
        SceneManager.LoadScene(0);
        Engine.Frame();
    }

    /// <summary>Key presses, moves and clicks are followed by one frame; touch and leave by none.</summary>
    public static string Do(string command)
    {
        // Extra spaces are dropped; an empty line leaves no words, so words[0] throws and the line
        // is reported as a bad command.
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            // Click commands are keyed on their second word as well: "click scene 2" matches
            // "click scene", while "click foo" matches no case and is unknown.
            switch (words[0] + (words[0] == "click" ? " " + words[1] : ""))
            {
                case "move":
                    // Only sets the held direction, which the frame at the end applies; "move 0 0"
                    // lets go.
                    Engine.Hold(new Vector2(Number(words[1]), Number(words[2])));
                    break;
                case "press":
                    Engine.Press(words[1].ToUpperInvariant());
                    break;
                case "touch":
                    Engine.Touch(level.playerCollider, level.colliders[words[1]]);
                    return Screen();
                case "leave":
                    Engine.Leave(level.playerCollider, level.colliders[words[1]]);
                    return Screen();
                case "wait":
                    // Runs round(seconds / 0.02) frames, so "wait 0.6" is 30 frames.
                    Engine.Wait(Number(words[1]));
                    return Screen();
                case "click scene":
                    level.buttons.ChangeScene(int.Parse(words[2]));
                    break;
                case "click quit":
                    level.buttons.QuitGame();
                    return "quit";
                case "click dropdown":
                    level.dropdown.OnButtonClick();
                    break;
                case "select":
                    level.dropdownWithoutPlaceholder.value = int.Parse(words[1]);
                    level.dropdownWithPlaceholder.value = int.Parse(words[2]);
                    return Screen();
                case "type":
                    foreach (char ch in words[1])
                    {
                        level.phoneValidator.Validate(ref level.phone, ref level.phoneCaret, ch);
                    }
                    return Screen();
                default:
                    return "unknown command: " + command;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is System.Collections.Generic.KeyNotFoundException)
        {
            return "bad command: " + command;
        }
        // move, press, click scene and click dropdown reach this frame, which applies their effect
        // before the screen is read.
        Engine.Frame();
        return Screen();
    }

    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    static string Screen()
    {
        Level l = level;
        Transform player = l.player.transform;
        string form = !l.player ? "gone" : Player.isHuman ? "human" : "ghost";
        string enemy = l.enemy ? $"enemy health {l.enemyScript._health} at {Show(l.enemy.transform.position)} turned {l.enemy.transform.rotation.eulerAngles.y}" : "enemy gone";
        return $"t {Time.time:0.00} | {form} mana {l.manaBar.value:0.00} health {l.healthBar.value:0.00}"
            + $" at {Show(player.position)} velocity {Show(l.player.GetComponent<Rigidbody2D>().velocity)}"
            + $" scale {player.localScale.x} running {l.player.GetComponent<Animator>().GetBool("isRuningRight")}"
            + $" | prompt \"{l.prompt.text}\" | timer \"{l.timer.text}\"{(l.texts.activeSelf ? "" : " (texts hidden)")}"
            + $" | win {l.winPanel.activeSelf} lose {l.losePanel.activeSelf} | {enemy} | barrier {(l.barrier ? "stands" : "gone")}"
            + $" | dropdown \"{l.dropdownText.text?.Replace("\n", "\\n")}\" | phone \"{l.phone}\"";
    }

    /// <summary>
    /// Two decimals with a dot, so (-5, 3) prints as (-5.00, 3.00).
    /// </summary>
    static string Show(Vector2 v) => FormattableString.Invariant($"({v.x:0.00}, {v.y:0.00})");
}
