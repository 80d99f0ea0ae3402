/*
 * Checks what the player's shells and bombs do once fired or laid: bounces, hits on enemies and
 * the cannon, bomb timing, range and chains, what a bursting tank leaves behind, and that nothing
 * bursts after a battle is decided. The printed sound lines returned by Game.Run tell bounces,
 * shots and explosions apart. Destroyed objects are checked through Unity's bool conversion, which
 * turns false once an object is destroyed.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ShotTests
{
    static BattleManager Manager => GameObject.Find("BattleManager").GetComponent<BattleManager>();

    [Fact]
    public void ShellBouncesOnceThenBurstsAtTheNextWall()
    {
        Game.Battle();
        // Aimed from (-20, -15) toward (-25, 20), the shell must bounce within 3 s and then head
        // along -z, with forward.z below -0.9.
        Game.Aim(-25, 20);
        Game.Run("click");
        Transform shot = Game.Named("Player/shot_parent").transform.GetChild(0);
        string said = Game.Run("wait 3");
        Assert.Contains("sound reflect", said);
        Assert.True(shot.forward.z < -0.9f);
        said += Game.Run("wait 2");
        Assert.False(shot);
        Assert.Contains("sound shot", said);
        // Two more seconds end it at the next wall, and Single checks that only one reflect line
        // was printed in all five seconds.
        Assert.Single(said.Split('\n'), l => l == "sound reflect");
    }

    [Fact]
    public void ShellDestroysAnEnemyAndClearsTheStage()
    {
        Game.Battle(quiet: false);
        // quiet: false keeps the enemy active. Placed at (-20, -3), it stands straight ahead of
        // the player.
        Game.Place(Game.Body("Enemies/Enemy"), -20, -3);
        Game.Aim(-20, 0);
        string said = Game.Run("click", "wait 1");
        Assert.Equal(0, Game.Count("Enemies"));
        Assert.Contains("sound enemyExplosion", said);
        Assert.Contains("sound clear", said);
        Assert.Equal("STAGE\n CLEAR!", Game.Text("Canvas/EndPanel/EndText"));
        // Clearing shows the next button and hides the reset button.
        Assert.True(Game.Named("Canvas/EndPanel/NextButton").activeSelf);
        Assert.False(Game.Named("Canvas/EndPanel/ResetButton").activeSelf);
    }

    [Fact]
    public void ShellTakesOneDurabilityFromACannonAndFiveDestroyIt()
    {
        Game.Battle();
        Game.Named("Cannon").SetActive(true);
        Cannon cannon = Game.Named("Cannon/cannon").GetComponent<Cannon>();
        Game.Aim(22, -15);
        Game.Run("click", "wait 3");
        // One shell costs the cannon one point of durability, down to 4, and four more take it to
        // 0.
        Assert.Equal(4, cannon.durability);
        Game.Run("click", "click", "click", "click", "wait 3");
        Assert.Equal(0, cannon.durability);
        // At zero durability, both circles are expected at local scale (10, 0.1, 10).
        Assert.Equal(new Vector3(10, 0.1f, 10), Game.Named("Cannon/outer_circle").transform.localScale);
        Assert.Equal(new Vector3(10, 0.1f, 10), Game.Named("Cannon/inner_circle").transform.localScale);
    }

    [Fact]
    public void BombBlinksThenBurstsDestroyingWhatIsWithinEight()
    {
        Game.Battle();
        GameObject enemy = Game.Body("Enemies/Enemy");
        enemy.SetActive(true);
        // The enemy is re-enabled, then Target switches off its Tank script and sets it at (-5,
        // -9), about 5.1 from the first bomb at (0, -8).
        Game.Target(-5, -9);
        Game.Place(Game.Body("Player"), 0, -8);
        Assert.Contains("sound setBomb", Game.Run("key Space"));
        Game.Place(Game.Body("Player"), 6, -8);
        // Two more presses at (6, -8) still leave two bombs, the Bomb capacity.
        Game.Run("key Space", "key Space");
        Assert.Equal(2, Game.Count("Player/bomb_parent"));
        // At (14, 0), the player is about 16.1 from the first bomb and 11.3 from the second, both
        // beyond 8.
        Game.Place(Game.Body("Player"), 14, 0);
        Transform bomb = Game.Named("Player/bomb_parent").transform.GetChild(0);
        // After 4.5 s, the first bomb's sphere has the danger material. The loop then steps 0.02 s
        // frames until the bomb is destroyed, gathering its sounds.
        Game.Run("wait 4.5");
        Assert.Equal("danger", bomb.Find("Sphere").GetComponent<MeshRenderer>().material.name);
        string said = "";
        while (bomb) said += Game.Run("wait 0.02");
        Assert.Contains("sound explosion", said);
        Assert.Equal(0, Game.Count("Player/bomb_parent"));
        Assert.Null(GameObject.Find("BreakableWall"));
        // The enemy, within 8 of the first bomb, is gone, while the player outside that range
        // lives.
        Assert.False(enemy);
        Assert.True(Manager.alivePlayer);
    }

    [Fact]
    public void BombsInAChainBurstOnceEach()
    {
        Game.Battle();
        foreach (float x in new[] { 0f, 4f, 8f })
            Object.Instantiate((GameObject)Resources.Load("Prefabs/Bomb"), new Vector3(x, 0, -15), Quaternion.identity);
        // The three bombs stand 4 apart at z = -15. In 9.1 s, exactly three explosion lines are
        // expected, one for each bomb.
        string said = Game.Run("wait 9.1");
        Assert.Equal(3, said.Split('\n').Count(l => l == "sound explosion"));
    }

    [Fact]
    public void ABurstingTankLeavesItsShotsAndBombsBehind()
    {
        Game.Battle();
        GameObject enemy = Game.Target(0, 15);
        enemy.SetActive(true);
        var left = new[] { "Prefabs/Shell", "Prefabs/Shell", "Prefabs/Bomb", "Prefabs/Bomb" }.Select((path, i) =>
        {
            var o = Object.Instantiate((GameObject)Resources.Load(path), new Vector3(-15, 2, 5 * i - 10), Quaternion.identity);
            o.transform.parent = Game.Named(i < 2 ? "Enemies/Enemy/shot_parent" : "Enemies/Enemy/bomb_parent").transform;
            return o;
        }).ToList();
        // The tank's bomb_capacity is forced to 2, and Burst is called directly with the Tank
        // script already off.
        Game.SetField(enemy.GetComponent<Tank>(), "bomb_capacity", 2);
        enemy.GetComponent<Tank>().Burst();
        Game.Run("wait 0.02");
        // One frame later, all four objects still exist with no parent, so they outlive the tank.
        Assert.All(left, o => Assert.True(o && o.transform.parent == null));
    }

    // The enemy's last step ends the battle; in the next, a bomb's countdown runs out, an enemy missile
    // comes within 6 of the player, a shell reaches it and the player's missile has no enemy left.
    [Fact]
    public void NothingBurstsOnceTheBattleIsDecided()
    {
        Game.Battle("Stage03");
        var missile = (GameObject)Game.Field(Game.Body("Enemies/Enemy").GetComponent<AlternativeEnemy>(), "second_shot");
        Game.Run("key Space");
        // The bomb's countdown is cut to 0.03 s, and the whole Enemies/Enemy object is destroyed
        // to end the battle.
        Game.SetField(Game.Named("Player/bomb_parent").transform.GetChild(0).GetComponent<Bomb>(), "countdown", 0.03f);
        Object.Destroy(Game.Named("Enemies/Enemy"));
        // The missile, facing -z, starts about 5.8 from the player at (-20, -15). The shell at
        // (-17.3, -15), facing -x, is 2.7 from the player.
        Object.Instantiate(missile, new Vector3(-20, 2, -9.2f), Quaternion.Euler(0, 180, 0));
        Object.Instantiate((GameObject)Resources.Load("Prefabs/Shell"), new Vector3(-17.3f, 2, -15), Quaternion.Euler(0, -90, 0));
        Object.Instantiate((GameObject)Resources.Load("Prefabs/p_Missile"), new Vector3(0, 2, -20), Quaternion.identity);
        string said = Game.Run("wait 0.1");
        Assert.Equal("STAGE\n CLEAR!", Game.Text("Canvas/EndPanel/EndText"));
        // Within 0.1 s the stage reads clear, and no explosion or shot sound plays while the
        // player stays alive and active.
        Assert.DoesNotContain("sound explosion", said);
        Assert.DoesNotContain("sound shot", said);
        Assert.True(Manager.alivePlayer);
        Assert.True(Game.Body("Player").activeSelf);
    }

    [Fact]
    public void ShotSetsABombOffAndBothVanishWhenTheBattleStops()
    {
        Game.Battle();
        Game.Run("key Space");
        Game.Place(Game.Body("Player"), -20, -3);
        Game.Aim(-20, -15);
        // The bomb is laid at (-20, -15), and the player fires back at it from (-20, -3). Within
        // 0.5 s the shot sets it off, and both are gone.
        string said = Game.Run("click", "wait 0.5");
        Assert.Contains("sound explosion", said);
        Assert.Equal(0, Game.Count("Player/bomb_parent"));
        Assert.Equal(0, Game.Count("Player/shot_parent"));

        // A fresh bomb and shot are left behind as the player moves away, then the enemy is
        // destroyed. Once ongoing is false, both parents are empty.
        Game.Run("key Space", "click");
        Game.Place(Game.Body("Player"), 20, 20);
        Object.Destroy(Game.Named("Enemies/Enemy"));
        Game.Run("wait 0.1");
        Assert.False(Manager.ongoing);
        Assert.Equal(0, Game.Count("Player/bomb_parent"));
        Assert.Equal(0, Game.Count("Player/shot_parent"));
    }

    [Fact]
    public void RemoteBombGoesOffOnTheNextSpace()
    {
        // A best record of 8 lets the garage equip the remote bomb.
        Game.Equip(8, "ChangeEquipedBomb 8");
        Game.Run("key Space");
        Assert.Equal(1, Game.Count("Player/bomb_parent"));
        Game.Place(Game.Body("Player"), 10, -20);
        // Five seconds pass without the bomb bursting on its own.
        Game.Run("wait 5");
        Assert.Equal(1, Game.Count("Player/bomb_parent"));
        Game.Run("key Space");
        // The next Space lays no second bomb. It sets off the first one, which is gone within 0.1
        // s.
        Assert.Equal(1, Game.Count("Player/bomb_parent"));
        Assert.Contains("sound explosion", Game.Run("wait 0.1"));
        Assert.Equal(0, Game.Count("Player/bomb_parent"));
    }
}
