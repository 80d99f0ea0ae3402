/*
 * Drives whole battles through Game's command helpers and checks how they end: a homing player
 * missile clears a stage, an enemy missile defeats the player, the cannon aims and fires a timed
 * ball, and lives count down across defeats. Each test starts its own scene through Game.Battle or
 * Game.Equip, so Game.Reset first restores GameManager's static state and seeds Random. Manager
 * and EndText look their objects up again on every read, so they follow whichever scene is loaded.
 */
using UnityEngine;
using Xunit;

public class CombatTests
{
    static BattleManager Manager => GameObject.Find("BattleManager").GetComponent<BattleManager>();
    static string EndText => Game.Text("Canvas/EndPanel/EndText");

    [Fact]
    public void PlayerMissileHomesOnTheNearestEnemy()
    {
        // A best record of 13 is the stage that the garage's missile row names for its unlock.
        // Equip then starts a battle with the enemy and the cannon switched off.
        Game.Equip(13, "ChangeEquipedShot 13");
        Game.Body("Enemies/Enemy").SetActive(true);
        // Target turns off the enemy's Tank script, so the re-enabled enemy stands still at x =
        // -12. The shot leaves the player at (-20, -15) heading along x = -20, so only homing
        // brings it to the enemy.
        Game.Target(-12, 5);
        Game.Aim(-20, 5);
        Game.Run("click", "wait 3");
        Assert.Equal(0, Game.Count("Enemies"));
        Assert.Equal("STAGE\n CLEAR!", EndText);
    }

    [Fact]
    public void EnemyMissileHomesOnThePlayer()
    {
        Game.Battle("Stage03");
        var missile = (GameObject)Game.Field(Game.Body("Enemies/Enemy").GetComponent<AlternativeEnemy>(), "second_shot");
        // The missile prefab comes from the enemy's private second_shot field. Euler(0, 180, 0)
        // points it along -z from (-5, 5), and the player at (-20, -15) lies off that line.
        Object.Instantiate(missile, new Vector3(-5, 2, 5), Quaternion.Euler(0, 180, 0));
        Game.Run("wait 3");
        Assert.Equal("DEFEAT", EndText);
    }

    [Fact]
    public void CannonAimsLobsAndItsBallBurstsWhereItLands()
    {
        Game.Battle();
        Game.Named("Cannon").SetActive(true);
        Game.Place(Game.Body("Player"), 2, -15);
        // The two half-second waits bracket the first enemyExplosion sound: none in the first 0.5
        // s after the cannon is switched on, one by 1 s.
        Assert.DoesNotContain("sound enemyExplosion", Game.Run("wait 0.5"));
        Assert.Contains("sound enemyExplosion", Game.Run("wait 0.5"));
        Transform cannon = Game.Named("Cannon/cannon").transform;
        // A local x rotation between 333 and 334 degrees tilts the barrel about 26 to 27 degrees
        // upward, since a negative x rotation in Unity tips forward upward.
        Assert.True(Vector3.Angle(cannon.forward, new Vector3(-1, 0, 0)) < 1f);
        Assert.InRange(cannon.Find("barrel").localRotation.eulerAngles.x, 333f, 334f);
        Assert.NotNull(GameObject.Find("CannonBall(Clone)"));
        Assert.Contains("sound explosion", Game.Run("wait 2"));
        Assert.Equal("DEFEAT", EndText);
        // After the defeat, the next enemyExplosion sound is expected only between 2 and 3.5 s
        // later.
        Assert.DoesNotContain("sound enemyExplosion", Game.Run("wait 2"));
        Assert.Contains("sound enemyExplosion", Game.Run("wait 1.5"));
    }

    [Fact]
    public void DefeatCostsALifeResetReplaysAndTheLastLifeEndsTheGame()
    {
        Game.Battle();
        GameObject enemy = Game.Body("Enemies/Enemy");
        // life is the value GameManager.life should hold after each defeat, counting down from the
        // 3 set by Game.Reset.
        for (int life = 2; life >= 0; life--)
        {
            // Space lays a bomb at the player, and 9.1 s covers its burst and the defeat. The
            // inactive enemy body is moved only so that the reset can be seen to put it back at
            // (20, 15).
            Game.Place(enemy, 0, 15);
            Game.Run("key Space", "wait 9.1");
            Assert.Equal(life, GameManager.life);
            Assert.Equal(life > 0 ? "DEFEAT" : "GAME OVER", EndText);
            Assert.Equal(life > 0, Game.Named("Canvas/EndPanel/ResetButton").activeSelf);
            Assert.Equal(life == 0, Game.Named("Canvas/EndPanel/TitleButton").activeSelf);
            Assert.False(Game.Named("Canvas/EndPanel/NextButton").activeSelf);
            // On the last life only the title button is shown, so there is no reset to replay.
            if (life == 0) break;
            // ResetPosition replays the stage. After 2.5 s the battle is ongoing again, with the
            // life text lowered and both tanks back at their start points.
            Game.Run("call BattleManager ResetPosition", "wait 2.5");
            Assert.True(Manager.ongoing);
            Assert.Equal("LIFE:" + life, Game.Text("Canvas/LifeText"));
            Assert.Equal(new Vector3(-20, 0, -15), Game.Body("Player").transform.position);
            Assert.True(Game.Body("Player").activeSelf);
            Assert.Equal(new Vector3(20, 0, 15), enemy.transform.position);
        }
    }
}
