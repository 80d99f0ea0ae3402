/*
 * Runs the title screen. Start resets the run to stage 1 with 3 lives and sets the time scale to
 * zero. It marks each gimmick flag up to the best record as unlocked, opens the notice panel when
 * GameManager reports a release, and fills in the mode and record texts. Button handlers play the
 * click or cancel sound, open or close panels, toggle the static camera mode and load the first
 * stage.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class TitleManager : MonoBehaviour
{
    public GameObject rulePanel;
    public GameObject noticePanel;
    public TextMeshProUGUI mode_text;
    public TextMeshProUGUI bestRecord_text;
    /// <summary>
    /// Index 0 holds the click sound, used for opening panels and switching modes; index 1 holds
    /// the cancel sound, used for closing panels.
    /// </summary>
    AudioClip[] se = new AudioClip[2];
    AudioSource audioSource;
    // Start is called before the first frame update
    void Start()
    {
        GameManager.stage = 1;
        GameManager.life = 3;
        // A zero time scale stops time-scaled updates and physics, but Update still runs, so
        // Escape keeps working here.
        Time.timeScale = 0f;

        audioSource = GetComponent<AudioSource>();
        audioSource.volume = 0.2f;
        se[0] = (AudioClip)Resources.Load("AudioClip/click");
        se[1] = (AudioClip)Resources.Load("AudioClip/cancel");

        // 「あそびかた」と「 NOTICE 」ステージカウント更新パネルをinactive
        rulePanel.SetActive(false);
        noticePanel.SetActive(false);

        // 到達済みのステージに対応する新ギミック取得フラグをtrue
        foreach (int stage in new List<int>(GameManager.shotFlags.Keys))
        {
            // With bestRecord 3, only stages 1 to 3 are set true. Flags are never cleared here.
            if (stage > GameManager.bestRecord) { continue; }
            GameManager.shotFlags[stage] = true;
        }
        foreach (int stage in new List<int>(GameManager.bombFlags.Keys))
        {
            if (stage > GameManager.bestRecord) { continue; }
            GameManager.bombFlags[stage] = true;
        }

        // ギミックが解放されていたら「 NOTICE 」ステージカウント更新パネルをactive
        if (GameManager.CountReleased()) { ShowPanel(noticePanel); }

        // モードテキスト設定、ベストレコード表示
        if (GameManager.firstPersonMode) { mode_text.text = "一人称モード"; }
        else { mode_text.text = "俯瞰モード"; }

        // With numberOfStage 10, a best record of 10 shows ALL STAGE CLEAR, 7 shows STAGE07
        // through the D2 format, and 0 means no stage has been reached.
        if (GameManager.bestRecord == GameManager.numberOfStage) { bestRecord_text.text = "ALL STAGE CLEAR!"; }
        else if(GameManager.bestRecord != 0) { bestRecord_text.text = "BEST RECORD:STAGE" + GameManager.bestRecord.ToString("D2"); }
        else{ bestRecord_text.text = "BEST RECORD:---"; }
    }

    void Update()
    {
        if(Input.GetKey(KeyCode.Escape))
        {
            Application.Quit();
        }
    }
    public void ShowPanel(GameObject panel)
    {
        PlaySE(0);
        panel.SetActive(true);
    }
    public void HiddenPanel(GameObject panel)
    {
        PlaySE(1);
        panel.SetActive(false);
    }
    public void StartGame()
    {
        SceneManager.LoadScene("Stage01");
    }

    // 一人称/俯瞰モード切り替えボタンの処理
    public void ChangeCameraMode() 
    { 
        PlaySE(0);
        // The flag is static on GameManager, so the choice carries into the stage scenes loaded
        // later.
        GameManager.firstPersonMode = !GameManager.firstPersonMode;
        if (GameManager.firstPersonMode) { mode_text.text = "一人称モード"; }
        else { mode_text.text = "俯瞰モード"; }
    }
    public void PlaySE(int n)
    {
        // Only 0 and 1 are valid for n, because se holds two clips.
        audioSource.PlayOneShot(se[n]);
    }
}
