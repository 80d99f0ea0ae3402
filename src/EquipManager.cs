/*
 * Garage panel with a shot list and a bomb list, in which each row stands for one value of
 * GameManager.equip_shot or equip_bomb. Rows are matched by position: Enum.GetValues returns
 * values in ascending order, so Shell 0, Rocket 6, ReflectionRocket 11 and p_Missile 13 map to
 * child rows 0 to 3, while the unlock dictionaries are read by each value's int. UpdateEquipStatus
 * dims locked rows and marks the equipped one, UpdateButtonStatus resets the equip buttons after a
 * choice, and ShowPanel refreshes before opening on the shot list.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class EquipManager : MonoBehaviour
{
    public Button shotButton;               // 砲弾の装備変更ボタンへのリンク
    public Button bombButton;               // 爆弾の装備変更ボタンへのリンク
    private GameObject shotList;            // 砲弾のリストパネル
    private GameObject bombList;            // 爆弾のリストパネル
    private Transform shot_content;         // 砲弾のリストパネルのスクロール対象
    private Transform bomb_content;         // 爆弾のリストパネルのスクロール対象
    private TitleManager tm;


    /// <summary>セットアップ</summary>
    private void Start()
    {
        tm = GameObject.Find("TitleManager").GetComponent<TitleManager>();
        // The panel starts hidden; the lookups below still run, since deactivating the object does
        // not stop this method.
        gameObject.SetActive(false);
        shotList = transform.Find("ShotList").gameObject;
        bombList = transform.Find("BombList").gameObject;
        shot_content = shotList.transform.Find("Viewport").Find("Content");
        bomb_content = bombList.transform.Find("Viewport").Find("Content");
    }

    /// <summary>
    /// ガレージ画面に戻る際に、装備一覧パネルに関する表示状態を最新にするためのメソッド
    /// </summary>
    public void UpdateEquipStatus()
    {
        // 砲弾一覧の中でも、ボタンの状態がGameManager.shotFlagsの開示状況と一致しているかを調べる。
        int i = 0;
        foreach (GameManager.equip_shot key in System.Enum.GetValues(typeof(GameManager.equip_shot)))
        {
            // Content needs at least as many children as the enum has values, in the same order,
            // or GetChild throws.
            Transform t = shot_content.GetChild(i);
            // Among unlocked rows, only the equipped one is changed here; the others keep whatever
            // state they already had.
            if (GameManager.shotFlags[(int)key])
            {   // 開示状況が開示されている場合
                if (GameManager.equipedShot == key)
                {   // 装備中の砲弾一覧はボタンを押せないようにして、ボタン内のテキストを装備中に変更する
                    t.Find("Button").Find("Text (TMP)").gameObject.GetComponent<TextMeshProUGUI>().text = "装備中";
                    t.Find("Button").gameObject.GetComponent<Button>().interactable = false;
                }
            }
            else
            {   // 開示状況が開示されていない場合
                t.gameObject.GetComponent<Image>().color = new Color(0.85f, 0.85f, 0.85f, 1.0f);    // 欄全体の色をグレーにする
                t.Find("Name").gameObject.GetComponent<TextMeshProUGUI>().text = "???";             // 砲弾名を？？？に変更する
                // The enum value doubles as the stage number shown, so Rocket (6) reads STAGE06
                // and ReflectionRocket (11) reads STAGE11.
                t.Find("Info").gameObject.GetComponent<TextMeshProUGUI>().text = "STAGE" + ((int)key).ToString("D2") + "クリアで解放"; // 説明をキーに対応したステージクリアで解放に変更する
                t.Find("Button").gameObject.GetComponent<Button>().interactable = false;            // ボタンを押せないようにする
            }

            i += 1;
        }

        // 爆弾一覧についても同様に処理する
        i = 0;
        foreach (GameManager.equip_bomb key in System.Enum.GetValues(typeof(GameManager.equip_bomb)))
        {
            Transform t = bomb_content.GetChild(i);
            if (GameManager.bombFlags[(int)key])
            {
                if (GameManager.equipedBomb == key)
                {
                    t.Find("Button").Find("Text (TMP)").gameObject.GetComponent<TextMeshProUGUI>().text = "装備中";
                    t.Find("Button").gameObject.GetComponent<Button>().interactable = false;
                }
            }
            else
            {
                t.gameObject.GetComponent<Image>().color = new Color(0.85f, 0.85f, 0.85f, 1.0f);
                t.Find("Name").gameObject.GetComponent<TextMeshProUGUI>().text = "???";
                t.Find("Info").gameObject.GetComponent<TextMeshProUGUI>().text = "STAGE" + ((int)key).ToString("D2") + "クリアで解放";
                t.Find("Button").gameObject.GetComponent<Button>().interactable = false;
            }

            i += 1;
        }
    }

    /// <summary>
    /// 装備を変更したときにボタン押せるかなどの表示状態を変更するためのメソッド
    /// </summary>
    public void UpdateButtonStatus()
    {
        // 砲弾一覧のボタンで
        int i = 0;
        foreach (GameManager.equip_shot key in System.Enum.GetValues(typeof(GameManager.equip_shot)))
        {
            Transform t = shot_content.GetChild(i);
            // Locked rows are skipped, so their disabled buttons and grey look stay as
            // UpdateEquipStatus left them.
            if (GameManager.shotFlags[(int)key])    // 開示状況がOKになっているなら処理
            {
                if (GameManager.equipedShot == key)         // 現在装備中の時は装備中のテキストに説明を変更し、ボタンを押せないように
                {
                    t.Find("Button").Find("Text (TMP)").gameObject.GetComponent<TextMeshProUGUI>().text = "装備中";
                    t.Find("Button").gameObject.GetComponent<Button>().interactable = false;
                }
                else                                        // 装備中でなくなったとき、装備ボタンに変更して、ボタンを押せるように
                {
                    // Every unlocked row that is not equipped gets an enabled equip button, which
                    // is what clears the mark from the previously equipped item.
                    t.Find("Button").Find("Text (TMP)").gameObject.GetComponent<TextMeshProUGUI>().text = "装備";
                    t.Find("Button").gameObject.GetComponent<Button>().interactable = true;
                }
            }
            i += 1;
        }

        // 爆弾一覧のボタンで同様に処理
        i = 0;
        foreach (GameManager.equip_bomb key in System.Enum.GetValues(typeof(GameManager.equip_bomb)))
        {
            Transform t = bomb_content.GetChild(i);
            if (GameManager.bombFlags[(int)key])
            {
                if (GameManager.equipedBomb == key)
                {
                    t.Find("Button").Find("Text (TMP)").gameObject.GetComponent<TextMeshProUGUI>().text = "装備中";
                    t.Find("Button").gameObject.GetComponent<Button>().interactable = false;
                }
                else
                {
                    t.Find("Button").Find("Text (TMP)").gameObject.GetComponent<TextMeshProUGUI>().text = "装備";
                    t.Find("Button").gameObject.GetComponent<Button>().interactable = true;
                }
            }
            i += 1;
        }
    }

    /// <summary>
    /// ガレージ画面に遷移する箇所で、先に一覧パネルの表示状態を最新にしてから、砲弾一覧の表示状態にして表示するメソッド
    /// </summary>
    public void ShowPanel()
    {
        // Refreshing first makes unlocks gained since the panel was last shown appear before it
        // becomes visible.
        UpdateEquipStatus();
        ShowShotList();
        gameObject.SetActive(true);
    }

    /// <summary>
    /// 一覧パネルを閉じるためのメソッド
    /// </summary>
    public void HidePanel()
    {
        tm.PlaySE(1);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 砲弾一覧を表示する
    /// </summary>
    public void ShowShotList()
    {
        tm.PlaySE(0);
        // The button of the list being shown is disabled and the other enabled, so the two buttons
        // act as tabs.
        shotButton.interactable = false;
        bombButton.interactable = true;
        shotList.SetActive(true);
        bombList.SetActive(false);
    }

    public void ShowBombList()
    {
        tm.PlaySE(0);
        shotButton.interactable = true;
        bombButton.interactable = false;
        shotList.SetActive(false);
        bombList.SetActive(true);
    }

    public void ChangeEquipedShot(int shot)
    {
        tm.PlaySE(0);
        // The int from the button must be a declared enum value such as 0, 6, 11 or 13, not a row
        // index; the cast accepts undeclared numbers without failing.
        GameManager.equipedShot = (GameManager.equip_shot)shot;
        UpdateButtonStatus();
    }

    public void ChangeEquipedBomb(int bomb)
    {
        tm.PlaySE(0);
        // As with shots, the number must be a declared value, here 0 or 8.
        GameManager.equipedBomb = (GameManager.equip_bomb)bomb;
        UpdateButtonStatus();
    }
}
