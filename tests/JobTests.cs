/*
 * Checks the game's rules by replaying command lines through Program.Do and then reading the
 * level's objects, bars and texts. Each test begins with Play, which reloads scene 0 so that
 * objects, contacts and coroutines are new. Static flags such as Player.isHuman and Time.timeScale
 * carry over from earlier tests. Waits are counted in 0.02 s frames, so expected numbers follow
 * from the speeds and amounts set in Level. Another adds a second tagged object to show that an
 * action hits the touched object rather than the level's own.
 */
using System.IO;
using UnityEngine;
using Xunit;

// The game keeps static state (Player.isHuman, Time.timeScale), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Plays the example's level through its commands, as the start does.</summary>
public class JobTests
{
    /// <summary>
    /// Touching the enemy brings the player into range to drain it, and F is the key that turns the
    /// ghost human.
    /// </summary>
    const string Drain = "touch enemy", Human = "press F";

    /// <summary>
    /// Script logs, and exceptions caught by Engine.Guard, go to standard error, which is silenced
    /// here.
    /// </summary>
    public JobTests() => System.Console.SetError(TextWriter.Null);

    static Level Play(params string[] commands)
    {
        // Clears the held direction and builds a new level, running its first frame before the
        // commands.
        Program.Start();
        foreach (string command in commands)
        {
            Program.Do(command);
        }
        return Program.level;
    }

    /// <summary>Adds a second object with the tag, after the level's own, and has the player touch it.</summary>
    static T Another<T>(string tag) where T : MonoBehaviour, new()
    {
        // It joins the scene after the load, so it gets Start on the next frame but never Awake or
        // OnEnable.
        GameObject other = Level.Make(tag + " 2", tag);
        BoxCollider2D collider = Level.Trigger(other);
        T script = other.AddComponent<T>();
        // The Enter message goes out at once, with no frame run.
        Engine.Touch(Program.level.playerCollider, collider);
        return script;
    }

    static Vector2 Velocity(Level l) => l.player.GetComponent<Rigidbody2D>().velocity;
    static bool Running(Level l) => l.player.GetComponent<Animator>().GetBool("isRuningRight");

    [Fact]
    public void Move_SetsVelocityAndMirrorsAgainstFacing()
    {
        // "move -1 1" is expected to give (-5, 3), matching _speed 5 on x and _flySpeed 3 on y,
        // with the scale flipped to -1 for leftward movement.
        Level l = Play("move -1 1");
        Assert.Equal(new Vector2(-5, 3), Velocity(l));
        Assert.Equal(-1, l.player.transform.localScale.x);
        Assert.True(Running(l));
        Program.Do("move 0 0");
        Assert.False(Running(l));
    }

    [Fact]
    public void HumanForm_IsSolidAndDrainsManaBackToGhost()
    {
        Level l = Play(Drain, "press E", "wait 0.6", "leave enemy", "move 0 1", Human, "move 1 0");
        Assert.True(Player.isHuman);
        Assert.False(l.playerCollider.isTrigger);
        Assert.Equal(1, l.player.GetComponent<Rigidbody2D>().gravityScale);
        Assert.True(l.cultist.activeSelf && !l.ghost.activeSelf);
        Assert.Equal(new Vector2(5, 3), Velocity(l));
        Assert.Equal(0.16f, l.manaBar.value, 3);
        Assert.Equal("Вы можете превратиться в призрака: R", l.prompt.text);
        // 4.1 s is 205 frames, long enough for the bar to empty, which turns the player back into
        // a ghost.
        Program.Do("wait 4.1");
        Assert.False(Player.isHuman);
        Assert.Equal(0, l.manaBar.value);
        Assert.True(l.ghost.activeSelf && !l.cultist.activeSelf);
    }

    [Fact]
    public void HumanForm_WithNoManaTurnsBackOnTheNextFrame()
    {
        // With an empty bar, the F press is undone by the frame that Do runs after it.
        Level l = Play(Human);
        Assert.False(Player.isHuman);
        Assert.True(l.playerCollider.isTrigger);
    }

    [Fact]
    public void GhostMode_RestoresTheGhostAndStopsTheDrain()
    {
        Level l = Play(Drain, "press E", "wait 0.6", "leave enemy", Human, "press R", "wait 1");
        Assert.False(Player.isHuman);
        Assert.True(l.playerCollider.isTrigger);
        Assert.Equal(0, l.player.GetComponent<Rigidbody2D>().gravityScale);
        Assert.True(l.ghost.activeSelf && !l.cultist.activeSelf);
        // The bar still reads 0.16 after a second as a ghost, so the drain stops with the human
        // form.
        Assert.Equal(0.16f, l.manaBar.value, 3);
        Program.Do(Human);
        Program.Do("wait 0.5");
        Program.Do("press R");
        Program.Do(Human);
        Program.Do("wait 1.2");
        Assert.Equal(0.04f, l.manaBar.value, 3);
    }

    [Fact]
    public void DrainMana_TakesFromTheEnemyUntilTheGhostLeaves()
    {
        // The first touch and leave, with no E press, check that the prompt comes back on the
        // second touch.
        Level l = Play(Drain, "leave enemy", Drain);
        Assert.Equal("Вы можете набрать маны: E", l.prompt.text);
        Program.Do("press E");
        Program.Do("wait 0.6");
        // 30 frames of draining fill 0.2 of the bar and take 20 health, so the enemy loses what
        // the player gains.
        Assert.Equal(0.2f, l.manaBar.value, 3);
        Assert.Equal(80, l.enemyScript._health);
        Assert.Equal("Вы можете перевоплотиться: F", l.prompt.text);
        Program.Do("leave enemy");
        Program.Do("wait 1");
        Assert.Equal(0.2f, l.manaBar.value, 3);
        Enemy other = Another<Enemy>("Enemy");
        // Disabled, so it gets no Update or FixedUpdate; contact messages still reach it, and its
        // health is set by hand because no Awake is sent to it.
        other.enabled = false;
        other._health = 100;
        Program.Do("press E");
        Program.Do("wait 0.6");
        // E drains the touched second enemy; the first, no longer touched, stays at 80.
        Assert.Equal(80, other._health);
        Assert.Equal(80, l.enemyScript._health);
    }

    [Fact]
    public void EnemyDeath_ManaStopsAtMaxAndTheEnemyLosesWhatThePlayerGains()
    {
        Level l = Play(Drain, "press E", "wait 1.6");
        // One full bar stands for 100 health, so after 1.6 s the bar times 100 plus the enemy's
        // health is still 100.
        Assert.Equal(100, l.manaBar.value * 100 + l.enemyScript._health, 3);
        l.enemyScript._health += 10;
        // Draining stops when the bar is full, so the 10 health added back are exactly what the
        // enemy keeps.
        Program.Do("wait 3");
        Assert.Equal(10, l.enemyScript._health);
        Program.Do("leave enemy");
        Program.Do(Drain);
        // Pressing E again with a full bar finishes the enemy off, while the bar stays at 1.
        Program.Do("press E");
        Assert.Equal(1, l.manaBar.value);
        Assert.False(l.enemy);
    }

    [Fact]
    public void Barrier_HumanBreaksItForMana()
    {
        Level l = Play(Drain, "press E", "wait 1.6", "leave enemy", Human, "touch barrier");
        Assert.Equal("Сломать браьер: E", l.prompt.text);
        Program.Do("press E");
        Assert.False(l.barrier);
        Assert.Equal(0.16f, l.manaBar.value, 3);
        l = Play(Drain, "press E", "wait 1.6", "leave enemy", Human);
        // With a second barrier touched, E breaks that one, and the level's untouched barrier
        // stands.
        Barrier touched = Another<Barrier>("Barrier");
        Program.Do("press E");
        Assert.False(touched);
        Assert.True(l.barrier);
    }

    [Fact]
    public void Barrier_NeedsContactAndTheFlag()
    {
        // Leaving the barrier before pressing E keeps it standing; so does setting
        // _breakDownBarrier to false.
        Level l = Play(Drain, "press E", "wait 1.6", "leave enemy", Human, "touch barrier", "leave barrier", "press E");
        Assert.True(l.barrier);
        l = Play(Drain, "press E", "wait 1.6", "leave enemy", Human);
        Engine.Set(l.playerScript, ("_breakDownBarrier", false));
        Program.Do("touch barrier");
        Program.Do("press E");
        Assert.True(l.barrier);
    }

    [Fact]
    public void Barrier_KillsAGhostAndTheLosePanelShows()
    {
        // One frame after touching the barrier the ghost is destroyed and the lose panel shows,
        // while time keeps running.
        Level l = Play("touch barrier", "wait 0.02");
        Assert.False(l.player);
        Assert.True(Player.isDeath);
        Assert.True(l.losePanel.activeSelf);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void BarrierAndBackToStart_LeaveAHumanAlone()
    {
        // A human passes both triggers unharmed: health stays full, and the player is still east
        // of x 2.5 rather than back at the start.
        Level l = Play(Drain, "press E", "wait 1.6", "leave enemy", Human, "move 1 0", "wait 0.5", "touch barrier", "touch start", "wait 0.1");
        Assert.True(l.player);
        Assert.Equal(1, l.healthBar.value);
        Assert.True(l.player.transform.position.x > 2.5f);
    }

    [Fact]
    public void BackToStart_ReturnsAGhost()
    {
        // 50 frames of moving right take the ghost off the origin, and the start trigger puts it
        // back at (0, 0, 0).
        Level l = Play("move 1 0", "wait 1", "touch start");
        Assert.Equal(new Vector3(0, 0, 0), l.player.transform.position);
    }

    [Fact]
    public void Enemy_PatrolsToASpotFacingWhereItGoesAndWaits()
    {
        Level l = Play("wait 0.5");
        float x = l.enemy.transform.position.x;
        // 26 frames (the start frame plus the 25 of "wait 0.5") at 0.04 each move the enemy 1.04
        // toward one of its two spots, facing 180 toward 3 and 0 toward 7.
        Assert.Equal(1.04f, System.Math.Abs(x - 5), 3);
        Assert.Equal(x < 5 ? 180 : 0, l.enemy.transform.rotation.eulerAngles.y);
        Program.Do("wait 1");
        Assert.Equal(x < 5 ? 3 : 7, l.enemy.transform.position.x);
        l.enemy.transform.position = new Vector3(x, 1, 0);
        float min = x, max = x;
        for (int i = 0; i < 100; i++)
        {
            Program.Do("wait 0.5");
            min = System.Math.Min(min, l.enemy.transform.position.x);
            max = System.Math.Max(max, l.enemy.transform.position.x);
        }
        // Over 50 s from that shifted start, the enemy is expected to come within 0.2 of both
        // spots.
        Assert.True(min < 3.2f && max > 6.8f);
    }

    [Fact]
    public void Enemy_ChasesAndAttacksAHumanInSight()
    {
        // A human in sight draws the enemy past x 3 toward the player, turned to 180, and the
        // player loses health.
        Level l = Play(Drain, "press E", "wait 1.6", "leave enemy", Human, "touch sight", "wait 4");
        Assert.True(l.enemy.transform.position.x < 3);
        Assert.Equal(180, l.enemy.transform.rotation.eulerAngles.y);
        Assert.True(l.healthBar.value < 1);
    }

    [Fact]
    public void Enemy_LeavesAGhostAloneButHurtsAHumanThatBumpsIt()
    {
        Level l = Play("touch sight", Drain, "wait 3");
        Assert.Equal(1, l.healthBar.value);
        Assert.True(l.enemy.transform.position.x >= 3);
        // As a human the player's collider is solid, so bumping the enemy is a collision; one
        // frame of it takes 0.1 of the bar, which is the enemy's damage of 10 out of 100.
        l = Play(Drain, "press E", "wait 0.6", "leave enemy", Human, Drain, "wait 0.02");
        Assert.Equal(0.9f, l.healthBar.value, 3);
    }

    [Fact]
    public void Timer_CountsDownThenTheLosePanelStopsTime()
    {
        // After 1 s the 60 s timer shows 59; 59.1 s more take the total past 60, and the lose
        // panel then sets timeScale to 0.
        Level l = Play("wait 1");
        Assert.Equal("Осталось: 59 сек", l.timer.text);
        Program.Do("wait 59.1");
        Assert.True(l.losePanel.activeSelf);
        Assert.Equal(0, Time.timeScale);
    }

    [Fact]
    public void Finish_ShowsTheWinPanelAndStopsTime()
    {
        // Touching the finish needs no frame: the win panel shows, the texts hide and time stops
        // at once.
        Level l = Play("touch finish");
        Assert.True(l.winPanel.activeSelf);
        Assert.False(l.texts.activeSelf);
        Assert.Equal(0, Time.timeScale);
    }

    [Fact]
    public void SceneButtons_ReloadTheLevelAndQuit()
    {
        Level l = Play("touch finish");
        // Reloading builds a new Level whose win panel starts hidden, and timeScale reads 1 again.
        Program.Do("click scene 0");
        Assert.NotSame(l, Program.level);
        Assert.False(Program.level.winPanel.activeSelf);
        Assert.Equal(1, Time.timeScale);
        bool quit = false;
        Application.quitting += () => quit = true;
        Program.Do("click quit");
        Assert.True(quit);
    }

    [Fact]
    public void Dropdown_ShowsBothValuesOrAnError()
    {
        // Before any select, the placeholder dropdown still holds -1, so the sample reports an
        // error.
        Level l = Play("click dropdown");
        Assert.Equal("Error: Please make a selection", l.dropdownText.text);
        Program.Do("select 2 1");
        Program.Do("click dropdown");
        // The text puts both values after a line break, joined by " - ".
        Assert.Equal("Selected values:\n2 - 1", l.dropdownText.text);
    }

    [Fact]
    public void PhoneNumber_IsFormattedAndRefusesANonDigit()
    {
        // Each digit is fed in separately, and ten digits come out as (123) 456-7890.
        Level l = Play("type 1234567890");
        Assert.Equal("(123) 456-7890", l.phone);
        string text = "(1";
        int pos = 2;
        // A letter is refused: the validator returns 0 and leaves the text as it was.
        Assert.Equal(0, l.phoneValidator.Validate(ref text, ref pos, 'a'));
        Assert.Equal("(1", text);
    }
}
