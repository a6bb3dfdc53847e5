/*
 * Builds the single playable level out of plain objects set along the x axis: a start trigger at
 * -3, the player at 0, the enemy at 5 patrolling between spots at 3 and 7, a barrier at 10 and the
 * finish at 20. Each game script is added to its object and given its private fields through
 * Engine.Set inside the constructor, which runs before LoadScene sends any Awake, so every script
 * starts with its wiring in place. Program builds a new one on every scene load and reads its
 * public fields both to carry out commands and to print the screen.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The one level, built in code with every script wired through its serialized fields as a scene
/// file would (scenes are not written); sprites are blank placeholder objects.
/// </summary>
public class Level
{
    public readonly GameObject player, ghost, cultist, texts, enemy, barrier, winPanel, losePanel;
    public readonly Player playerScript;
    public readonly Enemy enemyScript;
    public readonly BoxCollider2D playerCollider;
    /// <summary>
    /// Colliders that the touch and leave commands can name, keyed enemy, sight, barrier, start and
    /// finish; any other name makes the command come back as a bad command.
    /// </summary>
    public readonly Dictionary<string, BoxCollider2D> colliders = new Dictionary<string, BoxCollider2D>();
    public readonly Slider manaBar, healthBar;
    public readonly TextMeshProUGUI prompt, timer, dropdownText;
    public readonly TMP_Dropdown dropdownWithoutPlaceholder, dropdownWithPlaceholder;
    public readonly ChangeSceneManager buttons;
    public readonly DropdownSample dropdown;
    public readonly TMP_PhoneNumberValidator phoneValidator = new TMP_PhoneNumberValidator();
    /// <summary>
    /// Text and caret of the phone field, changed in place by the type command through
    /// phoneValidator.
    /// </summary>
    public string phone = "";
    public int phoneCaret;

    public Level()
    {
        player = Make("Player", "Player", 0);
        var body = player.AddComponent<Rigidbody2D>();
        // No fall while a ghost; the human-form test expects the Player script to set this to 1
        // once the player turns human.
        body.gravityScale = 0;
        playerCollider = player.AddComponent<BoxCollider2D>();
        // With a trigger on the player, every contact the player makes counts as a trigger
        // contact, never a collision.
        playerCollider.isTrigger = true;
        ghost = Make("Ghost sprite");
        cultist = Make("Cultist sprite");
        // Only the ghost sprite shows at first; the tests expect the two sprites to swap when the
        // form changes.
        cultist.SetActive(false);
        manaBar = Make("Mana bar").AddComponent<Slider>();
        healthBar = Make("Health bar").AddComponent<Slider>();
        texts = Make("Texts");
        prompt = texts.AddComponent<TextMeshProUGUI>();
        // Prompt and timer are two text components on one object, so hiding Texts hides both; each
        // keeps its own reference because GetComponent would find only the first.
        timer = texts.AddComponent<TextMeshProUGUI>();
        // Each name must match a Player field exactly: GetField gives null for an unknown name,
        // and SetValue then throws, which stops the build.
        playerScript = Engine.Set(player.AddComponent<Player>(), ("_speed", 5f), ("_flySpeed", 3f), ("_damage", 10),
            ("_maxMana", 100), ("_breakDownMana", 20), ("_maxHealth", 100), ("_breakDownBarrier", true),
            ("_rigidbody", body), ("_boxCollider", playerCollider), ("_animator", player.AddComponent<Animator>()),
            ("_manaBar", manaBar), ("_healthBar", healthBar), ("_interectiveText", prompt),
            ("_ghostSprite", ghost), ("_cultistSprite", cultist));

        // At speed 2 the enemy covers 0.04 in each 0.02 s frame.
        enemy = Make("Enemy", "Enemy", 5);
        colliders["enemy"] = enemy.AddComponent<BoxCollider2D>();
        // One object carries a solid body collider and a sight trigger, handed to the enemy script
        // as _boxCollider and _boxCollider2.
        colliders["sight"] = Trigger(enemy);
        Transform[] moveSpots = { Make("Move spot", x: 3).transform, Make("Move spot", x: 7).transform };
        enemyScript = Engine.Set(enemy.AddComponent<Enemy>(), ("_maxHealth", 100), ("_damage", 10), ("_speed", 2f),
            ("_startWaitTime", 1f), ("_stopingDistance", 1.5f), ("_retreatDistance", 0.5f), ("_timeBtwAttack", 1f),
            ("_attackSpeed", 2f), ("_moveSpots", moveSpots), ("_player", player.transform),
            ("_boxCollider", colliders["enemy"]), ("_boxCollider2", colliders["sight"]));

        barrier = Make("Barrier", "Barrier", 10);
        colliders["barrier"] = Trigger(barrier);
        barrier.AddComponent<Barrier>();

        GameObject start = Make("Back to start", x: -3);
        colliders["start"] = Trigger(start);
        // Touching this trigger returns a ghost to (0, 0), where the player was built.
        Engine.Set(start.AddComponent<BackToStart>(), ("_startPosition", new Vector2(0, 0)), ("_player", player));

        GameObject finish = Make("Finish", x: 20);
        colliders["finish"] = Trigger(finish);
        winPanel = Make("Win panel");
        Engine.Set(finish.AddComponent<ChangeLevel>(), ("_winPanel", winPanel), ("_texts", texts));

        losePanel = Make("Lose panel");
        // Counts down from 60 s into the timer text and shows the lose panel when time runs out.
        Engine.Set(Make("Timer").AddComponent<LoosePanel>(), ("_maxTime", 60f), ("_loosePanel", losePanel), ("_timerText", timer));
        buttons = Make("Buttons").AddComponent<ChangeSceneManager>();

        GameObject sample = Make("Dropdown sample");
        dropdownText = sample.AddComponent<TextMeshProUGUI>();
        dropdownWithoutPlaceholder = sample.AddComponent<TMP_Dropdown>();
        dropdownWithPlaceholder = sample.AddComponent<TMP_Dropdown>();
        // -1 means nothing is chosen yet, so the dropdown button reports an error until the select
        // command sets a value.
        dropdownWithPlaceholder.value = -1;
        dropdown = Engine.Set(sample.AddComponent<DropdownSample>(), ("text", dropdownText),
            ("dropdownWithoutPlaceholder", dropdownWithoutPlaceholder), ("dropdownWithPlaceholder", dropdownWithPlaceholder));
    }

    public static GameObject Make(string name, string tag = "Untagged", float x = 0)
    {
        // Every object lies on y 0, so x alone places it along the level.
        var gameObject = new GameObject(name) { tag = tag };
        gameObject.transform.position = new Vector3(x, 0, 0);
        return gameObject;
    }

    public static BoxCollider2D Trigger(GameObject gameObject)
    {
        var collider = gameObject.AddComponent<BoxCollider2D>();
        collider.isTrigger = true;
        return collider;
    }
}
