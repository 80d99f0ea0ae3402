/*
 * Switches the battle camera between a perspective view attached to the player's barrel and an
 * orthographic overhead view at a fixed pose, chosen by the static GameManager.firstPersonMode
 * flag. ChangeCameraMode flips the flag and then applies it through ResetCameraPosition, which can
 * also be called alone to reapply the current mode. Awake needs an object named Player with
 * body/barrel children, and one named BattleManager.
 */
using UnityEngine;

public class CameraManager : MonoBehaviour
{   // 戦闘画面のカメラを制御
    private GameObject player;
    private GameObject p_barrel;

    private Vector3 def_position = new Vector3(0f, 50f, -40f);
    private Vector3 def_rotation = new Vector3(50f, 0f, 0f);

    private BattleManager bm;

    private void Awake()
    {
        player = GameObject.Find("Player");
        p_barrel = player.transform.Find("body").Find("barrel").gameObject;

        bm = GameObject.Find("BattleManager").GetComponent<BattleManager>();
    }

    private void Update()
    {
    }

    public void ChangeCameraMode()
    {   // 視点モードの切り替え
        bm.PlaySE(0);
        GameManager.firstPersonMode = !GameManager.firstPersonMode;

        //カメラを初期位置に移動
        ResetCameraPosition();
    }

    // カメラを視点モードに応じて初期位置にセットする
    public void ResetCameraPosition()
    {
        if (GameManager.firstPersonMode)
        {
            Camera.main.orthographic = false;
            // Parenting to the barrel makes the camera follow its turns; the pose below sits 6
            // units up and 4 back from the barrel, pitched 20 degrees down relative to it.
            transform.parent = p_barrel.transform;
            transform.localPosition = new Vector3(0f, 6f, -4f);
            transform.rotation = p_barrel.transform.rotation;
            transform.localRotation = Quaternion.Euler(new Vector3(20f, 0f, 0f));
        }
        else
        {
            Camera.main.orthographic = true;
            // Unparenting comes first, so the world pose below is not left relative to the barrel.
            transform.parent = null;
            transform.position = def_position;
            transform.rotation = Quaternion.Euler(def_rotation);
        }
    }
}
