/*
 * Runs one stage: Start caches the player, the enemy container and the UI, creates separate music
 * and effect AudioSources, loads the clips and starts the intro. StartBattle freezes
 * Time.timeScale and waits in real time until play begins. FixedUpdate ends the battle when the
 * player is dead or no enemy children remain, and ShowEndPanel then chooses retry, game over or
 * stage clear. The remaining public methods drive the pause, title and end panels, stage changes
 * and volume, and they keep life, stage and volume in GameManager's static fields so later scenes
 * see them.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BattleManager : MonoBehaviour
{
    /// <summary>
    /// PlaySE takes an index into this array: 0 click, 1 cancel, 5 shot, 7 clear, and so on, as
    /// filled in Start.
    /// </summary>
    AudioClip[] se = new AudioClip[9];          // 効果音格納用
    // 表示要素
    public TextMeshProUGUI lifeText;
    public TextMeshProUGUI playerPointer;
    public TextMeshProUGUI startText;
    public TextMeshProUGUI pauseText;
    public TextMeshProUGUI endText;
    public TextMeshProUGUI nextButtonText;
    public GameObject pausePanel;
    public GameObject titlePanel;
    public GameObject endPanel;
    public Button pauseButton;
    public Button changeButton;
    public GameObject nextButton;
    public GameObject resetButton;
    public GameObject titleButton;
    // プレイヤー情報
    GameObject player;
    GameObject player_body;
    // 敵情報
    GameObject enemies;

    /// <summary>
    /// True only while the battle is running and not paused or ended.
    /// </summary>
    public bool ongoing;
    public bool alivePlayer;
    /// <summary>
    /// Recounted every fixed step from the Enemies object's children, so a destroyed enemy lowers
    /// it.
    /// </summary>
    public int enemy_count;

    private AudioSource BGM_Source;
    private AudioSource SE_Source;
    private AudioClip bgm;

    public Slider BGM_Slider;
    public Slider SE_Slider;

    // 初期設定
    void Start()
    {
        ongoing = false;
        alivePlayer = true;
        pauseButton.interactable = false;
        changeButton.interactable = false;
        pausePanel.SetActive(false);
        titlePanel.SetActive(false);
        endPanel.SetActive(false);
        player = GameObject.Find("Player");
        player_body = player.transform.Find("body").gameObject;
        enemies = GameObject.Find("Enemies");
        enemy_count = enemies.transform.childCount;
        // Two sources keep the looping music and the one-shot effects on separate volume controls.
        BGM_Source = gameObject.AddComponent<AudioSource>();
        SE_Source = gameObject.AddComponent<AudioSource>();
        bgm = (AudioClip)Resources.Load("AudioClip/battle");
        BGM_Source.clip = bgm;
        BGM_Source.playOnAwake = false;
        BGM_Source.loop = true;
        BGM_Source.volume = GameManager.BGM_volume;
        SE_Source.volume = GameManager.SE_volume;
        BGM_Slider.value = GameManager.BGM_volume;
        SE_Slider.value = GameManager.SE_volume;
        se[0] = (AudioClip)Resources.Load("AudioClip/click");
        se[1] = (AudioClip)Resources.Load("AudioClip/cancel");
        se[2] = (AudioClip)Resources.Load("AudioClip/playerExplosion");
        se[3] = (AudioClip)Resources.Load("AudioClip/enemyExplosion");
        se[4] = (AudioClip)Resources.Load("AudioClip/explosion");
        se[5] = (AudioClip)Resources.Load("AudioClip/shot");
        se[6] = (AudioClip)Resources.Load("AudioClip/reflect");
        se[7] = (AudioClip)Resources.Load("AudioClip/clear");
        se[8] = (AudioClip)Resources.Load("AudioClip/setBomb");
        StartCoroutine(StartBattle());
    }
    void FixedUpdate()
    {
        enemy_count = enemies.transform.childCount;
        if (!alivePlayer || enemy_count == 0)
        {
            // ShowEndPanel takes a life from GameManager, so this check makes sure it runs once
            // per battle end and not on every step.
            if (!endPanel.activeSelf)
            {
                StopBGM();
                ShowEndPanel();
            }
        }
    }
    // バトル開始演出
    public IEnumerator StartBattle()
    {
        Camera.main.gameObject.GetComponent<CameraManager>().ResetCameraPosition();
        // Game time stays frozen during the intro, which is why every wait here is
        // WaitForSecondsRealtime.
        Time.timeScale = 0.0f;
        lifeText.text = "LIFE:" + GameManager.life.ToString();
        playerPointer.enabled = false;
        startText.enabled = false;
        PlayBGM();
        if (!GameManager.firstPersonMode)
        {
            startText.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            // The pointer sits 110 pixels above the player's screen position and blinks twice
            // before the start.
            playerPointer.rectTransform.position = RectTransformUtility.WorldToScreenPoint(Camera.main, player.transform.position) + Vector2.up * 110.0f;
            yield return new WaitForSecondsRealtime(0.4f);
            playerPointer.enabled = true;
            yield return new WaitForSecondsRealtime(0.4f);
            playerPointer.enabled = false;
            yield return new WaitForSecondsRealtime(0.4f);
            playerPointer.enabled = true;
            yield return new WaitForSecondsRealtime(0.8f);
            playerPointer.enabled = false;
        }
        else
        {
            yield return new WaitForSecondsRealtime(0.5f);
        }
        startText.enabled = true;
        ongoing = true;
        Time.timeScale = 1.0f;
        yield return new WaitForSecondsRealtime(0.3f);
        pauseButton.interactable = true;
        changeButton.interactable = true;
        // The start text fades by 0.02 alpha per step, so the fade takes 50 steps of at least 0.01
        // seconds.
        float color = 1.0f;
        while (color > 0.0f)
        {
            color -= 0.02f;
            if (color < 0.0f)
            {
                color = 0.0f;
            }
            startText.color = new Color(1.0f, 1.0f, 1.0f, color);
            yield return new WaitForSecondsRealtime(0.01f);
        }
    }
    // 次のステージへ
    public void GoToNextStage()
    {
        Time.timeScale = 0.0f;
        if (GameManager.bestRecord < GameManager.stage)
        {
            GameManager.bestRecord = GameManager.stage;
        }
        // ステージ移動
        string stage;
        // The next scene name is zero-padded: clearing stage 3 loads "Stage04". After the last
        // stage the title scene loads.
        if (GameManager.stage < GameManager.numberOfStage)
        {
            GameManager.stage++;
            stage = "Stage" + GameManager.stage.ToString("D2");
        }
        else
        {
            stage = "Title"; // 全て終わったらタイトルへ
        }
        UnityEngine.SceneManagement.SceneManager.LoadScene(stage);
    }
    // ステージリセット
    public void ResetPosition()
    {
        player_body.SetActive(true);
        player_body.transform.localPosition = new Vector3(0.0f, -0.5f, 0.0f);
        player_body.transform.localRotation = Quaternion.identity;
        player_body.transform.Find("barrel").localRotation = Quaternion.identity;
        // Player shots and bombs are destroyed. The player body and every enemy body go back to
        // local (0, -0.5, 0) with no rotation.
        foreach (Transform tf in player.transform.Find("shot_parent"))
        {
            Destroy(tf.gameObject);
        }
        foreach (Transform tf in player.transform.Find("bomb_parent"))
        {
            Destroy(tf.gameObject);
        }
        foreach (Transform tf in enemies.transform)
        {
            Transform body = tf.Find("body");
            body.localPosition = new Vector3(0.0f, -0.5f, 0.0f);
            body.localRotation = Quaternion.identity;
        }
        // HidePanel also plays the cancel sound.
        HidePanel(endPanel);
        StartCoroutine(StartBattle());
    }
    // タイトルに戻る
    public void ReturnTitle()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene("Title");
    }
    // ポーズパネルを表示
    public void ShowPausePanel()
    {
        PlaySE(0);
        ongoing = false;
        Time.timeScale = 0.0f;
        pauseButton.interactable = false;
        pausePanel.SetActive(true);
        pauseText.text = "PAUSE\n------------------\n\nSTAGE" + GameManager.stage.ToString("D2");
    }
    // タイトルパネルを表示
    public void ShowTitlePanel()
    {
        PlaySE(0);
        titlePanel.SetActive(true);
    }
    // 終了パネルを表示
    public void ShowEndPanel()
    {
        ongoing = false;
        pauseButton.interactable = false;
        changeButton.interactable = false;
        // On defeat a life is used up: with 2 lives left the result is DEFEAT with a retry button,
        // and with 1 life left it is GAME OVER with only the title button.
        if (!alivePlayer)
        {
            GameManager.life--;
            if (GameManager.life > 0) // 敗北
            {
                endText.text = "DEFEAT";
                nextButton.SetActive(false);
                resetButton.SetActive(true);
                titleButton.SetActive(false);
            }
            else // ゲームオーバー
            {
                endText.text = "GAME OVER";
                nextButton.SetActive(false);
                resetButton.SetActive(false);
                titleButton.SetActive(true);
            }
            // Setting alivePlayer back keeps FixedUpdate from taking the defeat branch again after
            // a retry.
            alivePlayer = true;
        }
        else // 勝利
        {
            PlaySE(7);
            nextButton.SetActive(true);
            resetButton.SetActive(false);
            titleButton.SetActive(false);
            if (GameManager.stage == GameManager.numberOfStage)
            {
                endText.text = "ALL STAGE\n CLEAR!";
                nextButtonText.text = "FINISH";
            }
            else
            {
                endText.text = "STAGE\n CLEAR!";
                nextButtonText.text = "NEXT STAGE";
            }
        }
        endPanel.SetActive(true);
    }
    // パネルを非表示
    public void HidePanel(GameObject panel)
    {
        PlaySE(1);
        panel.SetActive(false);
        // Only the pause panel, matched by its object name, resumes time and play when hidden.
        if (panel.name == "PausePanel")
        {
            Time.timeScale = 1.0f;
            ongoing = true;
            pauseButton.interactable = true;
        }
    }
    // BGM再生
    public void PlayBGM()
    {
        BGM_Source.Play();
    }
    // BGM停止
    public void StopBGM()
    {
        BGM_Source.Stop();
    }
    // SE再生
    public void PlaySE(int n)
    {
        SE_Source.PlayOneShot(se[n]);
    }
    public void ChangeVolume_BGM(float value)
    {
        BGM_Source.volume = value;
        // The value is stored in GameManager so that Start in the next scene uses it.
        GameManager.BGM_volume = value;
    }
    public void ChangeVolume_SE(float value)
    {
        SE_Source.volume = value;
        GameManager.SE_volume = value;
    }
}
