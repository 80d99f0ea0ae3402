/*
 * Static game state shared across scenes: stage progress, lives, camera mode, volumes, the
 * equipped shot and bomb, and unlock flags. The unlock dictionaries are keyed by the int values of
 * the equipment enums, and the static constructor fills them with only value 0 unlocked.
 * CountReleased reports true once each time the number of unlocked items rises above the last
 * count, and the capacity methods turn the equipped items into limits.
 */
using System.Collections.Generic;
using UnityEngine;

// プレイヤーの装備状況や、次に遊ぶステージ番号、最高記録などの情報を保持するクラス
public static class GameManager
{
    //ステージ系
    public static int stage = 1;        // ステージ番号
    public static int bestRecord = 0;   // 最高記録
    public static int numberOfStage = 14; // ステージ数

    // プレイヤー情報
    public static int life = 3;         // プレイヤーの残機

    //カメラ
    public static bool firstPersonMode = false;    // 視点モード

    //解放されているものの管理
    public static int releasedCount = 2;           // 前回カウントした時の開示されている装備の数、初期装備2つなので初期値2
    /// <summary>
    /// These values serve both as the dictionary keys and as the stage numbers EquipManager shows
    /// in its unlock text.
    /// </summary>
    public enum equip_shot // 装備用の変数（砲弾）
    {
        Shell = 0,
        Rocket = 6,
        ReflectionRocket = 11,
        p_Missile = 13
    }
    public static Dictionary<int, bool> shotFlags = new Dictionary<int, bool>(); // 各砲弾の装備開示状態を保持するための辞書
    //最初は砲弾(キー0)だけ開示しておく
    public enum equip_bomb // 装備用変数　（爆弾）
    {
        Bomb = 0,
        RemoteBomb = 8
    }
    public static Dictionary<int, bool> bombFlags = new Dictionary<int, bool>(); // 各爆弾の装備開示状態
    //最初は爆弾(キー0)だけ開示しておく

    // 装備
    public static equip_shot equipedShot = equip_shot.Shell;    // 装備する砲弾
    public static equip_bomb equipedBomb = equip_bomb.Bomb;     // 装備する爆弾

    //音量
    public static float BGM_volume = 0.2f;
    public static float SE_volume = 0.2f;

    public static int GetShotCapacity()
    {   // 装備している砲弾に応じた同時に撃てる弾数を返すメソッド
        if (equipedShot == equip_shot.Shell)                // シェルの場合5発
        {
            return 5;
        }
        else if (equipedShot == equip_shot.Rocket)          // ロケットの場合3発
        {
            return 3;
        }
        else                                                // それ以外は2発
        {
            return 2;
        }
    }

    public static int GetBombCapacity()
    {   // 装備している爆弾に応じた同時に置ける個数を返すメソッド
        // Bomb allows 2 at once, and RemoteBomb falls to the else branch with 1.
        if (equipedBomb == equip_bomb.Bomb)
        {
            return 2;
        }
        else
        {
            return 1;
        }
    }

    /// <summary>
    /// Example: at start, key 0 is true in both dictionaries, so c is 2, equal to releasedCount,
    /// and the result is false. After shotFlags[6] becomes true, c is 3, releasedCount becomes 3
    /// and the result is true; the next call returns false again. A drop in c never lowers
    /// releasedCount.
    /// </summary>
    public static bool CountReleased()
    {   //開示数を集計するメソッド
        int c = 0;

        // 砲弾の開放状況の集計
        foreach (int key in shotFlags.Keys)
        {
            if (shotFlags[key])
            {
                c += 1;
            }
        }

        // 爆弾の開放状況の集計
        foreach (int key in bombFlags.Keys)
        {
            if (bombFlags[key])
            {
                c += 1;
            }
        }

        //開放数が前回より増えたときのみtrue
        if (c > releasedCount)
        {
            releasedCount = c;
            return true;
        }

        return false;
    }

    /// <summary>
    /// The keys must cover every enum value, since EquipManager indexes these dictionaries by each
    /// value and a missing key would throw.
    /// </summary>
    static GameManager()
    {

        //砲弾の開示状態の辞書、０がデフォルト装備で開示済み
        shotFlags.Add(0, true);
        shotFlags.Add(6, false);
        shotFlags.Add(11, false);
        shotFlags.Add(13, false);
        //爆弾の開示状態の辞書、０がデフォルト装備で開示済み
        bombFlags.Add(0, true);
        bombFlags.Add(8, false);
    }
}
