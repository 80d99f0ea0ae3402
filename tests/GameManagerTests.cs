/*
 * Checks GameManager's static capacity lookups for each shot and bomb kind, and how CountReleased
 * reports unlock flags. The equipment set here is left as it is, and Game.Reset restores it when
 * the next test starts.
 */
using Xunit;

public class GameManagerTests
{
    [Fact]
    public void CapacitiesFollowTheEquipment()
    {
        var shots = new[] { (GameManager.equip_shot.Shell, 5), (GameManager.equip_shot.Rocket, 3),
                            (GameManager.equip_shot.ReflectionRocket, 2), (GameManager.equip_shot.p_Missile, 2) };
        foreach (var (shot, capacity) in shots)
        {
            GameManager.equipedShot = shot;
            Assert.Equal(capacity, GameManager.GetShotCapacity());
        }
        GameManager.equipedBomb = GameManager.equip_bomb.Bomb;
        Assert.Equal(2, GameManager.GetBombCapacity());
        GameManager.equipedBomb = GameManager.equip_bomb.RemoteBomb;
        Assert.Equal(1, GameManager.GetBombCapacity());
    }

    [Fact]
    public void CountReleasedReportsANewUnlockOnce()
    {
        Game.Start("Title");
        // Start resets releasedCount to 2 with only flag 0 set in each table, so nothing is new
        // yet.
        Assert.False(GameManager.CountReleased());
        GameManager.shotFlags[6] = true;
        Assert.True(GameManager.CountReleased());
        // Setting shot flag 6 is reported once. The repeat call with nothing new yields false, and
        // bomb flag 8 is reported in turn.
        Assert.False(GameManager.CountReleased());
        GameManager.bombFlags[8] = true;
        Assert.True(GameManager.CountReleased());
    }
}
