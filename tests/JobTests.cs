/*
 * Plays the game end to end through a Host that replays text commands such as cursor moves,
 * clicks, button presses, hits between named objects and frame steps, then checks the resulting
 * scene through Unity lookups. Session owns one Host and offers static finders that query Object
 * and Engine directly, not through that Host, so checks made after a second Session or Host starts
 * in the same test go through the same finders. Each JobTests fact follows one player-facing
 * feature from start to finish. Test parallelization is switched off for the assembly because the
 * tests share one scene and its global state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Script;
using TMPro;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A program started as the host starts it (example/), with ways to play it.</summary>
public abstract class Session
{
    /// <summary>
    /// Commands reach the game only through this Host, while the static finders below do not go
    /// through it.
    /// </summary>
    internal readonly Host host = new Host();

    /// <summary>
    /// Lines run in order; a command that throws stops the rest, which the Exit button check
    /// depends on.
    /// </summary>
    internal void Run(params string[] lines)
    {
        foreach (var line in lines) host.Run(line);
    }

    internal static GameController Game => Object.FindObjectOfType<GameController>();
    /// <summary>
    /// The list is rebuilt on every access, so an index taken from one read is only good until the
    /// scene changes.
    /// </summary>
    internal static List<Circle> Circles => Engine.Find<Circle>().ToList();
    /// <summary>
    /// Only active objects with an exact name match count, and Instantiate adds "(Clone)" to the
    /// name, which is why callers search for names like "Point(Clone)".
    /// </summary>
    internal static List<GameObject> Named(string name) => Engine.Objects.Where(o => o.activeInHierarchy && o.name == name).ToList();
    /// <summary>
    /// Throws once no Boss exists, so call it only while a boss is alive.
    /// </summary>
    internal static string BossLabel => Object.FindObjectOfType<Boss>().transform.Find("Canvas/Damage").GetComponent<TextMeshProUGUI>().text;

    internal void StartGame() => Run("button Play", "frames 1");

    /// <summary>The ball hits the first live circle of that colour, and a frame passes.</summary>
    internal Circle Hit(Color color)
    {
        // FindIndex gives -1 when no circle has the colour, and the indexer then throws before any
        // command runs.
        var index = Circles.FindIndex(c => c.Color == color);
        // The circle is captured before the hit because the hit can destroy it; callers test it
        // with == null, which Unity reports as true for destroyed objects.
        var circle = Circles[index];
        Run($"hit Ball Circle {index}", "frames 1");
        return circle;
    }

    internal void BeatBoss()
    {
        // Copying the boss's remaining Damage into the game's damage makes the next boss hit
        // exactly enough: a 120 hit takes the label from 500 to 380 in the boss test.
        Game.Damage = Object.FindObjectOfType<Boss>().Damage;
        Run("hit Ball Boss", "frames 2");
    }
}

/// <summary>One test for each job of shared/jobs.md.</summary>
public class JobTests : Session
{
    [Fact]
    public void MenuDrawsMarkersTowardTheCursorPlaysAndExits()
    {
        // With the cursor at x 960, the middle of the 1920-wide screen, ten markers line up
        // straight above the start: marker 0 at (0, -4) and marker 9 at -4 + 9 * 0.9 = 4.1.
        Run("mouse 960 1080", "frames 1");
        var markers = Named("Point(Clone)");
        Assert.Equal(10, markers.Count);
        Assert.Equal(new Vector3(0, -4), markers[0].transform.position);
        Assert.Equal(-4 + 9 * 0.9f, markers[9].transform.position.y, 3);
        Run("button Play");
        Assert.Equal(1, Engine.Scene);
        Assert.NotNull(Game);
        // After Play, pressing Exit through this Host throws ArgumentException and no quit is
        // recorded; a fresh Host that has only started does record quit.
        Assert.Throws<ArgumentException>(() => Run("button Exit"));
        Assert.False(Application.quitCalled);

        var menu = new Host();
        menu.Run("button Exit");
        Assert.True(Application.quitCalled);
    }

    [Fact]
    public void GameStartsWithTheSeededFieldABossAndTheHud()
    {
        StartGame();
        Run("frames 1");
        // World x of the point 300 pixels left of the right screen edge; no circle may lie past
        // it, and the right wall sits 0.25 beyond it.
        var edge = Camera.main.ScreenToWorldPoint(new Vector3(1920 - 300, 1080)).x;
        // The HUD starts at rating 0, damage 0, three hearts, level 1 and speed 1.
        Assert.Equal(new[] { "0", "0", "3", "1", "1" }, new[] { Game.RatingText, Game.DamageText, Game.HeartText, Game.LevelText, Game.SpeedText }.Select(t => t.text));
        Assert.Equal(48, Circles.Count);
        Assert.Equal(5, Circles.Select(c => c.transform.position.y).Distinct().Count());
        Assert.All(Circles, c => Assert.True(c.transform.position.x <= edge && c.transform.localScale.x >= 0.05f && c.transform.localScale.x < 0.15f));
        Assert.Equal(new HashSet<Color> { Color.blue, Color.red, Color.yellow }, Circles.Select(c => c.Color).ToHashSet());
        Assert.Equal("500", BossLabel);
        Assert.Equal(edge + 0.25f, Object.FindObjectOfType<RightWall>().transform.position.x, 4);

        // A second game started from a new Session must repeat every colour and position, which is
        // how the test shows the field layout does not change between starts.
        var layout = Circles.Select(c => (c.Color, c.transform.position)).ToList();
        new JobTests().StartGame();
        Assert.Equal(layout, Circles.Select(c => (c.Color, c.transform.position)));
    }

    [Fact]
    public void TheWaitingBallAimsAndLaunchesAtTheHeldSpeed()
    {
        StartGame();
        Run("mouse 1400 900", "frames 1");
        var ball = Game.MainBullet;
        Assert.Equal(new Vector3(0, -4), ball.transform.position);
        Assert.Equal(10, Named("Point(Clone)").Count);
        Run("click", "frames 2");
        var velocity = ball.GetComponent<Rigidbody2D>().velocity;
        Assert.True(ball.ballIsActive && velocity.x > 0 && velocity.y > 0);
        // Expected launch speed is (0.7 + 0.1 * 1) * 10 = 8; the aiming markers are gone once the
        // ball flies.
        Assert.Equal((0.7f + 0.1f * 1) * 10, velocity.magnitude, 3);
        Assert.Empty(Named("Point(Clone)"));

        var straightUp = new JobTests();
        straightUp.StartGame();
        straightUp.Run("mouse 960 900", "click", "frames 2");
        Assert.Equal(10, Game.MainBullet.GetComponent<Rigidbody2D>().velocity.x);
    }

    [Fact]
    public void ThePaddleFollowsTheCursorInsideThePlayAreaWhileTheBallIsInPlay()
    {
        StartGame();
        var paddle = Object.FindObjectOfType<Player>();
        Run("mouse 1919 900", "frames 1");
        // The paddle ignores the cursor while the ball waits to launch.
        Assert.Equal(0, paddle.transform.position.x);
        Run("click", "frames 2");
        // Once the ball is in play, a cursor at the far right is clamped to the world x of screen
        // x 1620, minus 1.
        Assert.Equal(Camera.main.ScreenToWorldPoint(new Vector3(1620, 0)).x - 1, paddle.transform.position.x, 4);
        Run("mouse 0 900", "frames 1");
        // At the far left the paddle stops at -16 / 9 * 5 + 1, about -7.889.
        Assert.Equal(-16f / 9 * 5 + 1, paddle.transform.position.x, 4);

        // With the magnet buff, a ball reaching the paddle stops and waits again, the paddle
        // animation plays and no heart is lost.
        Object.FindObjectOfType<BuffController>().Magnit = true;
        Run("hit Ball Paddle");
        Assert.Equal("Player", paddle.transform.Find("Player").GetComponent<Animator>().playing);
        Assert.False(Game.MainBullet.ballIsActive);
        Assert.Equal(3, Game.Health);
    }

    [Fact]
    public void HitsOnOneColourBuildACombo()
    {
        StartGame();
        // Two yellow hits in a row raise the ball level to 2 and add 10 then 15, and the second
        // hit shows a "15" particle text.
        Hit(Color.yellow);
        Hit(Color.yellow);
        Assert.Equal(2, Game.MainBullet.Level);
        Assert.Equal(10 + 15, Game.Damage);
        Assert.Contains(Engine.Find<CartoonFX.CFXR_ParticleText>(), t => t.text == "15");
        // A hit on another colour breaks the combo back to level 1 and leaves the red circle with
        // one health.
        var red = Hit(Color.red);
        Assert.Equal(1, red.Health);
        Assert.Equal(1, Game.MainBullet.Level);
        // The second red hit destroys it and adds 10 + 20, taking damage from 25 to 55; the HUD
        // text shows it only after the next frame.
        Run($"hit Ball Circle {Circles.IndexOf(red)}", "frames 1");
        Assert.True(red == null);
        Assert.Equal(25 + 10 + 20, Game.Damage);
        Run("frames 1");
        Assert.Equal("55", Game.DamageText.text);
        // A paddle touch resets the combo level to 0.
        Run("hit Ball Paddle");
        Assert.Equal(0, Game.MainBullet.Level);
    }

    [Fact]
    public void BlueCirclesDropBuffsThatFallAndWorkWhenCaught()
    {
        StartGame();
        // Blue hits only sometimes drop a buff, so up to ten are tried until one exists.
        for (var i = 0; i < 10 && !Engine.Find<Buff>().Any(); i++) Hit(Color.blue);
        var dropped = Engine.Find<Buff>().Single();
        var y = dropped.transform.position.y;
        Run("frames 2");
        // A falling buff drops 0.02 * 5 = 0.1 per frame, 0.2 over the two frames, and is gone 300
        // frames later.
        Assert.Equal(y - 2 * 0.02f * 5, dropped.transform.position.y, 3);
        Run("frames 300");
        Assert.True(dropped == null);

        var buffs = Object.FindObjectOfType<BuffController>();
        void Catch(int i)
        {
            // Each buff prefab is placed just above the paddle at y -4.5 and then touched by it,
            // so catching is tested without waiting for a fall.
            Object.Instantiate(Game.Buffs[i], new Vector3(0, -4.5f), Quaternion.identity);
            Run("frames 1", $"hit {Game.Buffs[i].name}(Clone) Paddle", "frames 1");
        }

        // Buff 4 raises damage from 5 to 7, and buffs 0, 3 and 1 together leave the BuffController
        // at damage 2, speed 2 and magnet on.
        Game.Damage = 5;
        Catch(4);
        Assert.Equal(7, Game.Damage);
        Catch(0);
        Catch(3);
        Catch(1);
        Assert.Equal((2, 2, true), (buffs.Damage, buffs.Speed, buffs.Magnit));
        var before = Circles.ToList();
        // Buff 2 destroys every circle and builds a new field of 48, and no caught buff object
        // remains.
        Catch(2);
        Assert.All(before, c => Assert.True(c == null));
        Assert.Equal(48, Circles.Count);
        Assert.Empty(Engine.Find<Buff>());
    }

    [Fact]
    public void TheBossTakesTheDamageAndFallsAtZero()
    {
        StartGame();
        // A 120 hit on the boss takes its label from 500 to 380, adds 120 to rating, resets damage
        // to 0, stops the ball and leaves one bomb.
        Run("mouse 960 900", "click", "frames 1");
        Game.Damage = 120;
        Run("hit Ball Boss", "frames 1");
        Assert.Equal("380", BossLabel);
        Assert.Equal((120, 0, false), (Game.Rating, Game.Damage, Game.MainBullet.ballIsActive));
        Assert.Single(Named("Bomb(Clone)"));

        // Once the boss falls the state becomes Card and the circles shrink away over about 50
        // frames.
        BeatBoss();
        Assert.Null(Object.FindObjectOfType<Boss>());
        Assert.Equal(GameController.EState.Card, Game.State);
        Assert.Equal(48, Circles.Count);
        Run("frames 24");
        Assert.InRange(Circles[0].transform.localScale.x, 0.01f, 0.1f);
        Run("frames 26");
        Assert.Empty(Circles);
    }

    [Fact]
    public void AChosenCardOpensTheNextLevel()
    {
        StartGame();
        BeatBoss();
        var cards = Engine.Find<Cards>().ToList();
        // The card choice shows two cards with different states and non-empty text; hovering
        // toggles each card's Highlight child.
        Assert.Equal(new[] { "Card1", "Card2" }, cards.Select(c => c.gameObject.name));
        Assert.NotEqual(cards[0].State, cards[1].State);
        Assert.All(cards, c => Assert.False(string.IsNullOrEmpty(c.TextUI.text)));
        Run("hover Card1");
        Assert.True(cards[0].transform.Find("Highlight").gameObject.activeSelf);
        Run("leave Card1");
        Assert.False(cards[0].transform.Find("Highlight").gameObject.activeSelf);
        // Choosing Card2 records its state, opens level 2 with a 750 boss and a new field of 48,
        // and removes both cards.
        Run("hover Card2", "click", "frames 2");
        Assert.Equal(cards[1].State, Game.SelectCards.Single().State);
        Assert.Equal((2, GameController.EState.Game), (Game.Level, Game.State));
        Assert.Equal("750", BossLabel);
        Assert.Equal(48, Circles.Count);
        Assert.Empty(Engine.Find<Cards>());
    }

    [Fact]
    public void AChosenCardChangesPlay()
    {
        StartGame();
        BeatBoss();
        // With the jellowMove card a yellow hit leaves the number of yellow circles unchanged.
        var card = Engine.Find<Cards>().First(c => c.State == Cards.textState.jellowMove);
        Run($"hover {card.gameObject.name}", "click", "frames 2");
        var yellow = Circles.Count(c => c.Color == Color.yellow);
        Hit(Color.yellow);
        Assert.Equal(yellow, Circles.Count(c => c.Color == Color.yellow));
    }

    [Fact]
    public void ALostBallCostsAHeartAndTheLastHeartEndsTheGame()
    {
        StartGame();
        Hit(Color.yellow);
        Object.FindObjectOfType<BuffController>().Speed = 3;
        // Aiming straight down at triple speed loses the ball within 30 frames: one heart goes,
        // damage, combo level and speed drop to 0, and the ball waits again at (0, -4).
        Run("mouse 960 0", "click", "frames 30");
        Assert.Equal((2, 0, 0, 0), (Game.Health, Game.Damage, Game.MainBullet.Level, Object.FindObjectOfType<BuffController>().Speed));
        Assert.Equal(new Vector3(0, -4), Game.MainBullet.transform.position);
        // Two more lost balls use up the last hearts and show the game-over screen.
        Run("click", "frames 30", "click", "frames 30");
        Assert.Equal(GameController.EState.GameOver, Game.State);
        Assert.True(Game.GameOverUI.activeSelf);
    }

    [Fact]
    public void EscapePausesAndContinueResumes()
    {
        StartGame();
        // Escape pauses with time scale 0, so the ball stays put through five frames until
        // Continue restores time scale 1.
        Run("mouse 960 900", "click", "frames 1", "key Escape", "frames 1");
        var position = Game.MainBullet.transform.position;
        Run("frames 5");
        Assert.Equal((true, 0f, GameController.EState.Pause), (Game.PauseUI.activeSelf, Time.timeScale, Game.State));
        Assert.Equal(position, Game.MainBullet.transform.position);
        Run("button Continue", "frames 1");
        Assert.Equal((false, 1f, GameController.EState.Game), (Game.PauseUI.activeSelf, Time.timeScale, Game.State));
        Assert.NotEqual(position, Game.MainBullet.transform.position);
    }

    [Fact]
    public void RestartStartsLevelOneAgain()
    {
        StartGame();
        BeatBoss();
        Run("hover Card1", "click", "frames 2", "mouse 960 900", "click", "frames 1");
        // Losing the ball with one heart left ends the game; damage and magnet are then set by
        // hand so Restart is seen clearing them as well.
        Game.Health = 1;
        Game.GameOver(Game.MainBullet);
        (Game.Damage, Object.FindObjectOfType<BuffController>().Magnit) = (40, true);
        Run("frames 1", "button Restart", "frames 2");
        // Restart returns three hearts, zero rating and damage, level 1, no chosen cards, no open
        // screens, a waiting ball, one 500 boss and 48 circles.
        Assert.Equal((3, 0, 0, 1, 0), (Game.Health, Game.Rating, Game.Damage, Game.Level, Game.SelectCards.Count));
        Assert.Equal((false, false, false), (Game.GameOverUI.activeSelf, Game.WinUI.activeSelf, Game.PauseUI.activeSelf));
        Assert.False(Object.FindObjectOfType<BuffController>().Magnit || Game.MainBullet.ballIsActive);
        Assert.Single(Engine.Find<Boss>());
        Assert.Equal("500", BossLabel);
        Assert.Equal(48, Circles.Count);
    }

    [Fact]
    public void BeatingTheLevelFourBossWins()
    {
        StartGame();
        // Three boss wins and card choices reach level 4, whose boss label reads 1687.
        for (var level = 1; level < 4; level++)
        {
            BeatBoss();
            Run("hover Card1", "click", "frames 2");
        }

        Assert.Equal("1687", BossLabel);
        // Beating the level four boss shows the win screen instead of cards, and the field clears
        // within 60 frames.
        BeatBoss();
        Assert.Equal(GameController.EState.Win, Game.State);
        Assert.True(Game.WinUI.activeSelf);
        Assert.Empty(Engine.Find<Cards>());
        Run("frames 60");
        Assert.Empty(Circles);
    }

    [Fact]
    public void TheBlockCreatorSpawnsABlockOneRowDown()
    {
        StartGame();
        var creator = Object.FindObjectOfType<BlockCreator>();
        // No block exists after 48 frames; by frame 50 one has appeared at grid cell (3, 9),
        // between y -2.25 and the creator.
        Run("frames 48");
        Assert.DoesNotContain(Engine.Find<Block>(), b => !(b is BlockCreator));
        Run("frames 2");
        var block = Engine.Find<Block>().Single(b => !(b is BlockCreator));
        Assert.Equal((3, 9), (block.X, block.Y));
        Assert.InRange(block.transform.position.y, -2.25f, creator.transform.position.y);
        Run("frames 26");
        // 26 frames later it has settled at 4.5 - 0.5 - 9 * 0.7 = -2.3.
        Assert.Equal(4.5f - 0.5f - 9 * 0.7f, block.transform.position.y, 3);

        // A block at zero health is gone after one frame, and 52 frames later the creator has made
        // another.
        block.Health = 0;
        Run("frames 1");
        Assert.True(block == null);
        Run("frames 52");
        var next = Engine.Find<Block>().Single(b => !(b is BlockCreator));
        // Zeroing the creator's health removes both the creator and the block it made.
        creator.Health = 0;
        Run("frames 1");
        Assert.True(creator == null && next == null);
    }
}
