/*
 * Checks the title scene: what it resets and shows for a given best record, the rules panel, the
 * camera-mode toggle, quitting on Escape, starting Stage01, and the garage panel's equip rows and
 * tabs. Row, ButtonText and Pressable read a row's texts and whether its button is interactable.
 * Their paths are built from the Shots and Bombs list roots.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TitleTests
{
    const string Shots = "Canvas/EquipPanel/ShotList/Viewport/Content/", Bombs = "Canvas/EquipPanel/BombList/Viewport/Content/";

    static string Row(string row, string child) => Game.Text(row + "/" + child);
    static string ButtonText(string row) => Game.Text(row + "/Button/Text (TMP)");
    static bool Pressable(string path) => Game.Named(path).GetComponent<Button>().interactable;

    [Theory]
    [InlineData(0, "BEST RECORD:---", false)]
    [InlineData(6, "BEST RECORD:STAGE06", true)]
    [InlineData(14, "ALL STAGE CLEAR!", true)]
    public void TitleOpens(int best, string record, bool notice)
    {
        Game.Reset(best);
        // Stage 5 and life 1 are set after Reset so that loading Title can be seen to put them
        // back to 1 and 3.
        GameManager.stage = 5;
        GameManager.life = 1;
        Game.Run("load Title");
        Assert.Equal(1, GameManager.stage);
        Assert.Equal(3, GameManager.life);
        // The title holds time stopped at timeScale 0.
        Assert.Equal(0f, Time.timeScale);
        Assert.False(Game.Named("Canvas/RulePanel").activeSelf);
        // The notice panel shows for best records 6 and 14 but not 0. Shot flag 6 and bomb flag 8
        // are set once the best record reaches 6 and 8.
        Assert.Equal(notice, Game.Named("Canvas/NoticePanel").activeSelf);
        Assert.Equal(best >= 6, GameManager.shotFlags[6]);
        Assert.Equal(best >= 8, GameManager.bombFlags[8]);
        Assert.Equal("俯瞰モード", Game.Text("Canvas/ModeText"));
        // A best of 0 shows dashes, 6 shows STAGE06 with two digits, and 14 shows the all-clear
        // text.
        Assert.Equal(record, Game.Text("Canvas/BestRecordText"));
    }

    [Fact]
    public void RulesPanelShowsAndHides()
    {
        Game.Start("Title");
        // Showing the panel plays the click sound, and hiding it plays the cancel sound.
        Assert.Contains("sound click", Game.Run("call TitleManager ShowPanel RulePanel"));
        Assert.True(Game.Named("Canvas/RulePanel").activeSelf);
        Assert.Contains("sound cancel", Game.Run("call TitleManager HiddenPanel RulePanel"));
        Assert.False(Game.Named("Canvas/RulePanel").activeSelf);
    }

    [Fact]
    public void ModeFlips()
    {
        Game.Start("Title");
        // Each ChangeCameraMode call flips firstPersonMode and switches the mode label between its
        // two texts.
        Game.Run("call TitleManager ChangeCameraMode");
        Assert.True(GameManager.firstPersonMode);
        Assert.Equal("一人称モード", Game.Text("Canvas/ModeText"));
        Game.Run("call TitleManager ChangeCameraMode");
        Assert.False(GameManager.firstPersonMode);
        Assert.Equal("俯瞰モード", Game.Text("Canvas/ModeText"));
    }

    [Fact]
    public void EscapeQuits()
    {
        Game.Start("Title");
        // A second of waiting does not quit, while Escape sets Engine.quit.
        Game.Run("wait 1");
        Assert.False(Engine.quit);
        Game.Run("key Escape");
        Assert.True(Engine.quit);
    }

    [Fact]
    public void StartGameLoadsStage01()
    {
        Game.Start("Title");
        Game.Run("call TitleManager StartGame");
        // StartGame replaces the title scene with Stage01: BattleManager exists, TitleManager is
        // gone, and the enemy's Tank is exactly the Enemy type.
        Assert.NotNull(GameObject.Find("BattleManager"));
        Assert.IsType<Enemy>(Game.Body("Enemies/Enemy").GetComponent<Tank>());
        Assert.Null(GameObject.Find("TitleManager"));
    }

    [Fact]
    public void GarageShowsEquippedAndLockedRows()
    {
        Game.Start("Title");
        Assert.False(Game.Named("Canvas/EquipPanel").activeSelf);
        Game.Run("call EquipPanel ShowPanel");
        Assert.True(Game.Named("Canvas/EquipPanel").activeSelf);
        // With a best record of 0, the equipped Shell's button is disabled. Each locked row shows
        // ??? for its name and an info line naming its unlock stage, and cannot be pressed.
        Assert.Equal("装備中", ButtonText(Shots + "Shell"));
        Assert.False(Pressable(Shots + "Shell/Button"));
        foreach (var (row, stage) in new[] { (Shots + "Rocket", "06"), (Shots + "ReflectionRocket", "11"), (Shots + "p_Missile", "13"), (Bombs + "RemoteBomb", "08") })
        {
            Assert.Equal("???", Row(row, "Name"));
            Assert.Equal("STAGE" + stage + "クリアで解放", Row(row, "Info"));
            Assert.False(Pressable(row + "/Button"));
        }
        // The tab button for the list on show is the disabled one, first the shot tab and then,
        // after switching, the bomb tab.
        Assert.True(Game.Named("Canvas/EquipPanel/ShotList").activeSelf);
        Assert.False(Pressable("Canvas/EquipPanel/ShotButton"));
        Game.Run("call EquipPanel ShowBombList");
        Assert.False(Game.Named("Canvas/EquipPanel/ShotList").activeSelf);
        Assert.True(Game.Named("Canvas/EquipPanel/BombList").activeSelf);
        Assert.True(Pressable("Canvas/EquipPanel/ShotButton"));
        Assert.False(Pressable("Canvas/EquipPanel/BombButton"));
        Game.Run("call EquipPanel ShowShotList");
        Assert.True(Game.Named("Canvas/EquipPanel/ShotList").activeSelf);
        Assert.Contains("sound cancel", Game.Run("call EquipPanel HidePanel"));
        Assert.False(Game.Named("Canvas/EquipPanel").activeSelf);
    }

    [Fact]
    public void EquippedShotIsFiredUpToItsCapacity()
    {
        Game.Start("Title", 6);
        Game.Run("call EquipPanel ShowPanel", "call EquipPanel ChangeEquipedShot 6");
        // A best record of 6 unlocks the Rocket. Equipping it swaps the button texts and states of
        // the Rocket and Shell rows.
        Assert.Equal("装備中", ButtonText(Shots + "Rocket"));
        Assert.False(Pressable(Shots + "Rocket/Button"));
        Assert.Equal("装備", ButtonText(Shots + "Shell"));
        Assert.True(Pressable(Shots + "Shell/Button"));
        Game.Run("call TitleManager StartGame");
        Game.Body("Enemies/Enemy").SetActive(false);
        Game.Run("wait 2.5", "mouse 960 540", "click", "click", "click", "click");
        // Four clicks leave three shots, all Rocket clones, matching the Rocket capacity of 3.
        Assert.Equal(3, Game.Count("Player/shot_parent"));
        foreach (Transform shot in Game.Named("Player/shot_parent").transform)
            Assert.Equal("Rocket(Clone)", shot.name);
    }
}
