using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BattleFlowTests
{
    static BattleManager Manager => GameObject.Find("BattleManager").GetComponent<BattleManager>();
    // Whether the example's show lists that text without `off`.
    static bool Shown(string path) => !Game.Run("show").Split('\n').Single(l => l.StartsWith(path + " ")).EndsWith(" off");

    [Fact]
    public void IntroBlinksThePointerThenStartsTheBattle()
    {
        Assert.Contains("sound battle", Game.Start("Stage01"));
        Assert.Equal("LIFE:3", Game.Text("Canvas/LifeText"));
        Assert.Equal(0f, Time.timeScale);
        Assert.False(Shown("Canvas/PlayerPointer"));
        Game.Run("wait 0.5");
        Assert.True(Shown("Canvas/PlayerPointer"));
        Vector2 player = RectTransformUtility.WorldToScreenPoint(Camera.main, Game.Named("Player").transform.position);
        Assert.Equal(player.y + 110f, Game.Named("Canvas/PlayerPointer").transform.position.y, 2);
        Game.Run("wait 1.6");
        Assert.False(Shown("Canvas/PlayerPointer"));
        Assert.True(Shown("Canvas/StartText"));
        Assert.True(Manager.ongoing);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Manager.pauseButton.interactable);
        Game.Run("wait 1.5");
        Assert.True(Manager.pauseButton.interactable);
        Assert.True(Manager.changeButton.interactable);
        Assert.Equal(0f, Game.Named("Canvas/StartText").GetComponent<TMP_Text>().color.a);
    }

    [Fact]
    public void PauseStopsTimeUntilThePanelIsHidden()
    {
        Game.Battle();
        Game.Run("call BattleManager ShowPausePanel");
        Assert.Equal(0f, Time.timeScale);
        Assert.False(Manager.ongoing);
        Assert.Equal("PAUSE\n------------------\n\nSTAGE01", Game.Text("Canvas/PausePanel/PauseText"));
        Game.Run("call BattleManager HidePanel PausePanel");
        Assert.Equal(1f, Time.timeScale);
        Assert.True(Manager.ongoing);
        Assert.False(Game.Named("Canvas/PausePanel").activeSelf);
    }

    [Fact]
    public void TitlePanelReturnsToTitle()
    {
        Game.Battle();
        Game.Run("call BattleManager ShowTitlePanel");
        Assert.True(Game.Named("Canvas/TitlePanel").activeSelf);
        Game.Run("call BattleManager ReturnTitle");
        Assert.NotNull(GameObject.Find("TitleManager"));
    }

    [Fact]
    public void VolumesCarryIntoTheNextStage()
    {
        Game.Battle();
        Game.Run("call BattleManager ChangeVolume_BGM 0.5", "call BattleManager ChangeVolume_SE 0.3");
        Assert.Equal(0.5f, GameManager.BGM_volume);
        Assert.Equal(0.3f, GameManager.SE_volume);
        Game.Run("call BattleManager GoToNextStage");
        Assert.Equal(0.5f, Manager.BGM_Slider.value);
        Assert.Equal(0.3f, Manager.SE_Slider.value);
        AudioSource[] sources = Manager.gameObject.GetComponents<AudioSource>();
        Assert.Equal(new[] { 0.5f, 0.3f }, new[] { sources[0].volume, sources[1].volume });
    }

    [Fact]
    public void CameraModeMovesTheCameraOntoTheBarrelAndBack()
    {
        Game.Battle();
        Game.Run("call MainCamera ChangeCameraMode");
        Transform camera = Camera.main.transform;
        Assert.True(GameManager.firstPersonMode);
        Assert.Same(Game.Body("Player").transform.Find("barrel"), camera.parent);
        Assert.False(Camera.main.orthographic);
        Game.Run("call MainCamera ChangeCameraMode");
        Assert.Null(camera.parent);
        Assert.Equal(new Vector3(0, 50, -40), camera.position);
        Assert.True(Camera.main.orthographic);
    }

    [Fact]
    public void NextStageRecordsTheBestAndTheLastReturnsToTitle()
    {
        Game.Battle();
        Game.Run("call BattleManager GoToNextStage");
        Assert.Equal(1, GameManager.bestRecord);
        Assert.Equal(2, GameManager.stage);
        Assert.IsType<MoveEnemy>(Game.Body("Enemies/Enemy").GetComponent<Tank>());

        Game.Battle("Stage14");
        GameManager.stage = 14;
        Object.Destroy(Game.Named("Enemies/Enemy"));
        Assert.Contains("sound clear", Game.Run("wait 0.1"));
        Assert.Equal("ALL STAGE\n CLEAR!", Game.Text("Canvas/EndPanel/EndText"));
        Assert.Equal("FINISH", Game.Text("Canvas/EndPanel/NextButton/Text"));
        Game.Run("call BattleManager GoToNextStage");
        Assert.Equal(14, GameManager.bestRecord);
        Assert.Equal("ALL STAGE CLEAR!", Game.Text("Canvas/BestRecordText"));
    }
}
