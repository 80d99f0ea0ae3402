/*
 * Checks the player tank's movement, aiming and firing in Stage01 under both camera modes. The
 * battles run with the enemy and cannon off, so the player starts alone at (-20, -15). Body and
 * Barrel look the objects up on every read because each test loads a fresh scene.
 */
using UnityEngine;
using Xunit;

public class PlayerTests
{
    static Transform Body => Game.Body("Player").transform;
    static Transform Barrel => Body.Find("barrel");

    [Fact]
    public void MovesAtItsSpeedWithTheTracksTurningOrReversing()
    {
        Game.Battle();
        Game.Run("axis Horizontal 1", "wait 1");
        // One second of full Horizontal input moves the player from x = -20 to about -10, a speed
        // near 10 per second.
        Assert.InRange(Body.position.x, -10.5f, -9.5f);
        Vector3 tracks = Body.Find("caterpillar").forward;
        Assert.True(Vector3.Angle(tracks, new Vector3(1, 0, 0)) < 1f);
        Game.Run("axis Horizontal -1", "wait 0.5");
        Assert.InRange(Body.position.x, -15.5f, -14.5f);
        // Half a second of reverse input brings it back 5 to about -15. The tracks keep their +x
        // heading, so reversing drives backwards instead of turning round.
        Assert.True(Vector3.Angle(Body.Find("caterpillar").forward, tracks) < 1f);
    }

    [Fact]
    public void FirstPersonMoveFollowsTheBarrel()
    {
        Game.Battle();
        Game.Run("call MainCamera ChangeCameraMode");
        // In first-person mode, a barrel turned 90 degrees about y faces +x. Half a second of
        // forward input then moves the body 5 along x while z stays at -15.
        Barrel.localRotation = Quaternion.Euler(0, 90, 0);
        Game.Run("axis Vertical 1", "wait 0.5");
        Assert.InRange(Body.position.x, -15.5f, -14.5f);
        Assert.InRange(Body.position.z, -15.1f, -14.9f);
    }

    [Fact]
    public void OverheadAimFollowsTheCursor()
    {
        Game.Battle();
        // From (-20, -15), the cursor over (0, -15) lies along +x and over (-20, 5) along +z. One
        // 0.02 s frame is enough for the barrel to face it.
        Game.Aim(0, -15);
        Game.Run("wait 0.02");
        Assert.True(Vector3.Angle(Barrel.forward, new Vector3(1, 0, 0)) < 1f);
        Game.Aim(-20, 5);
        Game.Run("wait 0.02");
        Assert.True(Vector3.Angle(Barrel.forward, new Vector3(0, 0, 1)) < 1f);
    }

    [Fact]
    public void FirstPersonDragTurnsTheBarrelAndAClickShoots()
    {
        Game.Battle();
        Game.Run("call MainCamera ChangeCameraMode", "mouse 960 540");
        float yaw = Barrel.eulerAngles.y;
        Game.Run("press", "mouse 1085 540", "release");
        // A 125-pixel drag right from the screen centre turns the barrel 10 degrees, about 12.5 px
        // per degree. The % 360 keeps the expected value in Unity's 0 to 360 euler range.
        Assert.Equal((yaw + 10f) % 360f, Barrel.eulerAngles.y, 1);
        // The drag itself fires nothing; only the click does.
        Assert.Equal(0, Game.Count("Player/shot_parent"));
        Game.Run("click");
        Assert.Equal(1, Game.Count("Player/shot_parent"));
    }

    [Fact]
    public void ShootsAShotAheadOfTheBarrelUpToTheCapacity()
    {
        Game.Start("Stage01");
        Game.Body("Enemies/Enemy").SetActive(false);
        Game.Run("click");
        // A click during the intro, before the 2.5 s wait, fires nothing.
        Assert.Equal(0, Game.Count("Player/shot_parent"));
        Game.Run("wait 2.5");
        Game.Aim(-20, 5);
        string said = Game.Run("press");
        Assert.Contains("sound shot", said);
        Transform shot = Game.Named("Player/shot_parent").transform.GetChild(0);
        // The shot appears 4 ahead of the player at (-20, 0, -15), toward the cursor, at height 2.
        Assert.True(Vector3.Distance(new Vector3(-20, 2, -11), shot.position) < 0.01f);
        Assert.NotNull(GameObject.Find("MuzzleFlash(Clone)"));
        Game.Run("release", "click", "click", "click", "click", "click");
        // Six attempts leave five shots, the Shell capacity, so the sixth is refused.
        Assert.Equal(5, Game.Count("Player/shot_parent"));
    }

    [Fact]
    public void NoShotFromInsideAWallOrFromTheButtonArea()
    {
        Game.Battle();
        // At (-26, -15), aimed along -x, the shot would start inside the wall, so nothing fires.
        Game.Place(Game.Body("Player"), -26, -15);
        Game.Aim(-40, -15);
        Game.Run("click");
        Assert.Equal(0, Game.Count("Player/shot_parent"));
        Game.Place(Game.Body("Player"), -20, -15);
        // A click at screen (1800, 1000) falls in the button area and is ignored, while one at
        // (1800, 900) fires.
        Game.Run("mouse 1800 1000", "click");
        Assert.Equal(0, Game.Count("Player/shot_parent"));
        Game.Run("mouse 1800 900", "click");
        Assert.Equal(1, Game.Count("Player/shot_parent"));
    }
}
