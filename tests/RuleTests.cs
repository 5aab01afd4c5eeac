/*
 * Checks scoring, loss, card and buff rules by calling GameController, GridBuilder and
 * BuffController members directly on a game that each test's constructor has already started
 * through the host. Choose appends card records straight to Game.SelectCards without the card
 * screen, and Points sets the ball's combo level before scoring a collision with the first circle
 * of a colour, so each rule needs only a line or two of setup.
 */
using System.Linq;
using Script;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The rules the jobs rest on, each group through the scene the host builds.</summary>
public class RuleTests : Session
{
    /// <summary>
    /// xUnit builds a new instance for every fact, so each test plays on its own fresh game.
    /// </summary>
    public RuleTests() => StartGame();

    /// <summary>
    /// Cards made with new and added to SelectCards directly; only their State is set.
    /// </summary>
    static void Choose(params Cards.textState[] states) =>
        Game.SelectCards.AddRange(states.Select(s => new Cards { State = s }));

    static Circle First(Color color) => Circles.First(c => c.Color == color);

    /// <summary>
    /// Sets the ball's combo level and returns GetCollision's points for the first circle of that
    /// colour.
    /// </summary>
    static int Points(Color color, int level)
    {
        Game.MainBullet.Level = level;
        return Game.GetCollision(First(color), Game.MainBullet);
    }

    [Fact]
    public void PointsGrowWithTheComboAndTheCards()
    {
        // Yellow gives 0, 10, 15 and 22 at levels 0 to 3, red gives 30 at level 3; multiplyJellow
        // makes yellow 10, 20, 40, and speedBonus with speed 2 doubles red to 60.
        Assert.Equal(new[] { 0, 10, 15, 22 }, new[] { 0, 1, 2, 3 }.Select(l => Points(Color.yellow, l)));
        Assert.Equal(30, Points(Color.red, 3));
        Choose(Cards.textState.multiplyJellow);
        Assert.Equal(new[] { 10, 20, 40 }, new[] { 1, 2, 3 }.Select(l => Points(Color.yellow, l)));
        Choose(Cards.textState.speedBonus);
        Object.FindObjectOfType<BuffController>().Speed = 2;
        Assert.Equal(30 * 2, Points(Color.red, 3));
    }

    [Fact]
    public void ARedCircleBrokenWithinOneLifeGivesDoubleWithTheCard()
    {
        var red = First(Color.red);
        // The red circle is marked as first damaged at the current heart count; destroying it
        // earns 10 + 20 only with doubleDamage and only while no heart has been lost since.
        red.SetFirstDamage(Game.Health);
        Assert.Equal(0, Game.DestroyCircle(red));
        Choose(Cards.textState.doubleDamage);
        Assert.Equal(10 + 20, Game.DestroyCircle(red));
        Game.Health--;
        Assert.Equal(0, Game.DestroyCircle(red));
    }

    [Fact]
    public void BlueCirclesDropMoreOftenWithAddDouble()
    {
        int Drops()
        {
            // 200 blue destructions drop between 40 and 80 buffs, and between 100 and 140 with
            // addDouble; the buffs are destroyed between the two counts.
            for (var i = 0; i < 200; i++) Game.DestroyCircle(First(Color.blue));
            Run("frames 1");
            var count = Engine.Find<Buff>().Count();
            foreach (var buff in Engine.Find<Buff>()) Object.Destroy(buff.gameObject);
            Run("frames 1");
            return count;
        }

        Assert.InRange(Drops(), 40, 80);
        Choose(Cards.textState.addDouble);
        Assert.InRange(Drops(), 100, 140);
    }

    [Fact]
    public void ALostBallFollowsTheCards()
    {
        var buffs = Object.FindObjectOfType<BuffController>();
        Choose(Cards.textState.bonusSaver, Cards.textState.multiplyDamage);
        (Game.Damage, Game.MainBullet.Level, buffs.Speed) = (75, 3, 4);
        Game.GameOver(Game.MainBullet);
        Run("frames 1");
        Assert.Equal((3, 4, 37, 0, 2), (Game.MainBullet.Level, buffs.Speed, Game.Rating, Game.Damage, Game.Health));
        Assert.Equal("463", BossLabel);

        // When the boss's Damage is 0, losing the ball takes no heart.
        Object.FindObjectOfType<Boss>().Damage = 0;
        Game.GameOver(Game.MainBullet);
        Assert.Equal(2, Game.Health);
    }

    [Fact]
    public void NoCirclesLeftWhileTheBallWaitsEndsTheGame()
    {
        // Zeroing every circle while the ball waits ends the game within two frames.
        Circles.ForEach(c => c.Health = 0);
        Run("frames 2");
        Assert.Equal(GameController.EState.GameOver, Game.State);
    }

    [Fact]
    public void TheCardChoiceOffersTwoUnchosenCardsUntilTheyRunOut()
    {
        // With five cards chosen, the two offered are distinct and unchosen; once seven are
        // chosen, ShowBonus wins the game instead.
        Choose(Cards.textState.jellowMove, Cards.textState.doubleDamage, Cards.textState.addDouble, Cards.textState.multiplyJellow,
            Cards.textState.speedBonus);
        Game.ShowBonus();
        Run("frames 1");
        var offered = Engine.Find<Cards>().Select(c => c.State).ToList();
        Assert.Equal(2, offered.Distinct().Count());
        Assert.DoesNotContain(offered, s => Game.SelectCards.Any(c => c.State == s));

        Choose(Cards.textState.bonusSaver, Cards.textState.multiplyDamage);
        Game.ShowBonus();
        Run("frames 1");
        Assert.Equal(GameController.EState.Win, Game.State);
        Assert.Empty(Engine.Find<Cards>());
    }

    [Fact]
    public void ALevelPastFourWins()
    {
        Game.Level = 5;
        Run("frames 1");
        Assert.True(Game.WinUI.activeSelf);
    }

    [Fact]
    public void BuffsStopAtTenAndClearToZero()
    {
        var buffs = Object.FindObjectOfType<BuffController>();
        (buffs.Speed, buffs.Damage) = (10, 10);
        (buffs.Speed, buffs.Damage) = (11, 11);
        Assert.Equal((10, 10), (buffs.Speed, buffs.Damage));
        buffs.Magnit = true;
        buffs.Clear();
        Assert.Equal((0, 0, false), (buffs.Speed, buffs.Damage, buffs.Magnit));
    }

    [Fact]
    public void RedCirclesAddHealthAndYellowOnesSpreadTheirColour()
    {
        var grid = Object.FindObjectOfType<GridBuilder>();
        // With redAddHealth a red collision adds one health and one max health across the field;
        // SetColors turns one more circle yellow but does nothing once all are yellow.
        Choose(Cards.textState.redAddHealth);
        var health = Circles.Sum(c => c.Health);
        var maxHealth = Circles.Sum(c => c.MaxHealth);
        Game.Collision(First(Color.red), Game.MainBullet);
        Assert.Equal((health + 1, maxHealth + 1), (Circles.Sum(c => c.Health), Circles.Sum(c => c.MaxHealth)));

        var yellow = Circles.Count(c => c.Color == Color.yellow);
        grid.SetColors(Color.yellow);
        Assert.Equal(yellow + 1, Circles.Count(c => c.Color == Color.yellow));
        Circles.ForEach(c => c.Color = Color.yellow);
        grid.SetColors(Color.yellow);
        Assert.All(Circles, c => Assert.Equal(Color.yellow, c.Color));
    }
}
