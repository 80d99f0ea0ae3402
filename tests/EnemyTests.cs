/*
 * Checks the enemy scripts in the stage scenes: sighting by rays that may bounce, firing, the
 * barrel's sweep after a sighting, shooting down a shot, wandering, chasing, laying bombs, and
 * choosing between a first and a second shot. Battle starts a quiet stage and then re-activates
 * the enemy that Game.Battle switched off, so each enemy faces the player with the cannon still
 * off. Until steps the game in 0.02 s frames and gathers what they print. Private tuning fields
 * are read or forced through Game.Field and Game.SetField.
 */
using System;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class EnemyTests
{
    static GameObject Enemy => Game.Body("Enemies/Enemy");
    static Transform Barrel => Enemy.transform.Find("barrel");

    // Runs frames until the condition holds, for at most that long.
    static string Until(Func<bool> done, float seconds)
    {
        string said = "";
        // The loop stops as soon as done holds. Its cap of seconds / 0.02 frames gives 500 frames
        // for 10 s, and the assert below fails the test if time runs out first.
        for (int i = 0; i < seconds / 0.02f && !done(); i++) said += Game.Run("wait 0.02");
        Assert.True(done());
        return said;
    }

    static GameObject Battle(string stage)
    {
        Game.Battle(stage);
        // Game.Battle has already waited out the 2.5 s intro with the enemy inactive, so the enemy
        // acts only from here on.
        Enemy.SetActive(true);
        return Enemy;
    }

    [Fact]
    public void TurretFindsThePlayerInAStraightLineAndFiresAtIt()
    {
        Battle("Stage01");
        // The enemy starts at (20, 15), so a player at (20, -15) is on a straight line down x =
        // 20.
        Game.Place(Game.Body("Player"), 20, -15);
        Until(() => Game.Count("Enemies/Enemy/shot_parent") > 0, 10);
        // The first Until waits for an enemy shot to exist, the second for the defeat that follows
        // it.
        Until(() => Game.Text("Canvas/EndPanel/EndText") == "DEFEAT", 5);
    }

    [Fact]
    public void SightingFollowsBouncesUpToTheShotsOwn()
    {
        var enemy = Battle("Stage01").GetComponent<Enemy>();
        var origin = new Vector3(-20, 2, 5);
        // From (-20, 2, 5), a ray along +z with no bounce allowed misses the player. Allowing one
        // bounce it reaches the player, and along -z the player at (-20, -15) is hit directly.
        Assert.False(enemy.CheckRay(origin, Vector3.forward, 0, "Player"));
        Assert.True(enemy.CheckRay(origin, Vector3.forward, 1, "Player"));
        Assert.True(enemy.CheckRay(origin, new Vector3(0, 0, -1), 0, "Player"));
    }

    // The fixed turret, the moving enemy and the boss, with the player beyond their chase range: each
    // search after a sighting starts on the barrel's line, so the barrel never jumps off it.
    [Theory]
    [InlineData("Stage01")]
    [InlineData("Stage02")]
    [InlineData("Stage04")]
    public void AfterASightingTheTurretSweepsAroundThatLine(string stage)
    {
        var enemy = Battle(stage).GetComponent<Enemy>();
        // Zero agent speed keeps a moving enemy at its placed corner, so only the barrel turns.
        if (enemy is MoveEnemy) Enemy.GetComponent<NavMeshAgent>().speed = 0;
        Game.Place(Enemy, 24, 19);
        // Both tanks are on x = 24, so the enemy can sight the player from 38 apart.
        Game.Place(Game.Body("Player"), 24, -19);
        Until(() => (bool)Game.Field(enemy, "capturing"), 10);
        float step = 1.25f * Math.Abs((float)Game.Field(enemy, "barrel_rotate_speed")); // a sweep step is 1.2 times it
        // 75 frames of 0.02 s cover 1.5 s of searching. Each frame's turn must stay within the
        // bound, which a jump back to some other direction would exceed.
        for (int i = 0; i < 75; i++)
        {
            Vector3 before = Barrel.forward;
            Game.Run("wait 0.02");
            Assert.InRange(Vector3.Angle(Barrel.forward, before), 0f, step);
        }
    }

    [Fact]
    public void LevelThreeShootsDownAShotHeadingForAnEnemy()
    {
        // search_level is forced to 3. The player at (20, -5), aiming at (20, 15), fires straight
        // at the enemy's start point.
        Game.SetField(Battle("Stage01").GetComponent<Enemy>(), "search_level", 3);
        Game.Place(Game.Body("Player"), 20, -5);
        Game.Aim(20, 15);
        Game.Run("click");
        Transform shot = Game.Named("Player/shot_parent").transform.GetChild(0);
        Game.Run("wait 2");
        // A destroyed Unity object converts to false, so this checks that the shot is gone while
        // the one enemy remains.
        Assert.False(shot);
        Assert.Equal(1, Game.Count("Enemies"));
    }

    [Fact]
    public void MovingEnemyWandersWithinItsRange()
    {
        Battle("Stage02");
        Game.Run("wait 1");
        // Random is seeded with 1 in Game.Reset, so after one second the enemy is repeatably 3.5
        // to 4.5 from its start (20, 15), in the direction (-10, -5).
        Assert.InRange(Vector3.Distance(Enemy.transform.position, new Vector3(20, 0, 15)), 3.5f, 4.5f);
        Assert.True(Vector3.Angle(Enemy.transform.position - new Vector3(20, 0, 15), new Vector3(-10, 0, -5)) < 1f);
        for (int i = 0; i < 20; i++)
        {
            Game.Run("wait 1");
            Vector3 p = Enemy.transform.position;
            // For 20 seconds, checked once a second, the enemy stays within x of ±25 and z of ±20.
            Assert.InRange(p.x, -25f, 25f);
            Assert.InRange(p.z, -20f, 20f);
        }
        Assert.True(Vector3.Distance(Enemy.transform.position, new Vector3(10, 0, 10)) > 5f);
    }

    [Fact]
    public void MovingEnemyChasesAPlayerInSightAndLosesItBehindCover()
    {
        var enemy = Battle("Stage02").GetComponent<MoveEnemy>();
        var mark = (TMPro.TMP_Text)Game.Field(enemy, "tracking_mark");
        Game.Place(Enemy, 10, 0);
        Game.Place(Game.Body("Player"), 10, -20);
        Game.Run("wait 0.1");
        Assert.True(mark.enabled);
        // Both tanks are on x = 10. Within 0.1 s the tracking mark shows, and the agent's
        // destination is the player's exact position.
        Assert.Equal(new Vector3(10, 0, -20), Enemy.GetComponent<NavMeshAgent>().destination);
        Game.Place(Game.Body("Player"), -12, 0);
        Game.Place(Enemy, 10, 0);
        Game.Run("wait 0.3");
        // With the player moved to (-12, 0) and the enemy put back, the mark is hidden again
        // within 0.3 s.
        Assert.False(mark.enabled);
    }

    [Fact]
    public void MovingEnemyLaysBombs()
    {
        var enemy = Battle("Stage02").GetComponent<MoveEnemy>();
        // With bomb_frequency forced to 14, a bomb is expected within 0.1 s, under the enemy's own
        // bomb_parent.
        Game.SetField(enemy, "bomb_frequency", 14);
        Assert.Contains("sound setBomb", Game.Run("wait 0.1"));
        Assert.Equal(1, Game.Count("Enemies/Enemy/bomb_parent"));
    }

    [Fact]
    public void AlternativeEnemyTakesTheShotThatCanBounceThere()
    {
        var enemy = Battle("Stage03").GetComponent<AlternativeEnemy>();
        // attack_rate 0 with zero speed makes the enemy at (10, 0) pick the Shell rather than the
        // missile held in second_shot.
        Game.SetField(enemy, "attack_rate", 0f);
        Enemy.GetComponent<NavMeshAgent>().speed = 0;
        Game.Place(Enemy, 10, 0);
        Game.Place(Game.Body("Player"), -10, 0);
        Until(() => Game.Count("Enemies/Enemy/shot_parent") > 0, 20);
        Assert.Equal("Shell(Clone)", Game.Named("Enemies/Enemy/shot_parent").transform.GetChild(0).name);
    }

    [Fact]
    public void BossTakesItsSecondShotByAttackRateOnAStraightLine()
    {
        var enemy = Battle("Stage04").GetComponent<BossEnemy>();
        // Under the same attack_rate 0, the boss on a straight line to the player at (20, -15)
        // fires a Missile instead.
        Game.SetField(enemy, "attack_rate", 0f);
        Enemy.GetComponent<NavMeshAgent>().speed = 0;
        Game.Place(Game.Body("Player"), 20, -15);
        Until(() => Game.Count("Enemies/Enemy/shot_parent") > 0, 10);
        Assert.Equal("Missile(Clone)", Game.Named("Enemies/Enemy/shot_parent").transform.GetChild(0).name);
    }
}
