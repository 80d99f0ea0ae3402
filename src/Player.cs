/*
 * Handles the player's tank. Update reads the movement axes, recomputes the muzzle point and turns
 * mouse input into shots. In first person, a press and release with under half a pixel of
 * horizontal travel fires, and dragging turns the barrel. In third person, a click fires and the
 * cursor ray is kept for FixedUpdate. FixedUpdate applies a force that drives velocity toward the
 * input direction; in third person it also aims the barrel where the ray meets a horizontal plane
 * at barrel height. Burst hides the tank and marks the player as dead in BattleManager.
 */
using UnityEngine;

public class Player : Tank
{
    private float moveHorizontal;   // 左右移動
    private float moveVertical;    // 前後移動
    private Plane plane;
    private float distance;
    private Vector3 move_direction;
    private float down_mousePos;
    private float current_mousePos;

    void Start()
    {
        // SetMember must run before the plane is placed, because it assigns barrel.
        SetMember();
        // 一人称時の地面判定
        plane.SetNormalAndPosition(Vector3.up, barrel.transform.position);
    }

    // Update is called once per frame
    void Update()
    {
        // プレイヤー入力
        moveHorizontal = Input.GetAxis("Horizontal");
        moveVertical = Input.GetAxis("Vertical");
        // 砲口位置計算
        muzzle_pos = barrel.transform.position + Vector3.up * 2.0f + barrel.transform.forward * 4f;
        // 一人称視点
        if(GameManager.firstPersonMode)
        {
            // クリックした瞬間に座標保存
            if(Input.GetMouseButtonDown(0))
            {
                down_mousePos = Input.mousePosition.x;
                // Both marks are reset on press so the tap test and the drag rotation start from
                // the same x.
                current_mousePos = Input.mousePosition.x;
            }
            // マウスを離した瞬間
            if(Input.GetMouseButtonUp(0))
            {
                // current_mousePos changes on every held frame, but the tap test compares the
                // release x with the press x. Pressing at 400 and releasing at 401 therefore
                // cancels the shot.
                current_mousePos = Input.mousePosition.x;
                // 押してから離すまでのマウス移動量が少なければ射撃する
                if(Mathf.Abs(current_mousePos - down_mousePos) < 0.5f && bm.ongoing) Shoot();
            }
            // クリック中は動かす
            if(Input.GetMouseButton(0))
            {
                // マウスの移動量に応じて回転角度を決める
                barrel.transform.Rotate(0, (Input.mousePosition.x - current_mousePos)*0.08f, 0);
                // Storing x each frame makes the rotation above incremental at 0.08 degrees per
                // pixel, so a 50-pixel drag turns the barrel 4 degrees in total.
                current_mousePos = Input.mousePosition.x;
            }
        }
        // 三人称視点
        else
        {
            // The ray is kept in a field because FixedUpdate intersects it with the ground plane.
            ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            // クリックで射撃
            if(Input.GetMouseButtonDown(0) && bm.ongoing)
            {
                // 視点変更ボタン上でのクリックはスルー
                if(Input.mousePosition.x < 1688 || Input.mousePosition.y < 950)
                {
                    // A click is ignored only when both x >= 1688 and y >= 950 in screen pixels, a
                    // fixed region at the top right.
                    Shoot();
                }
            }
        }
        // 爆弾設置
        if(Input.GetKeyDown(KeyCode.Space)) SetBomb();
    }

    /// <summary>
    /// Axes read in Update are reused across fixed steps. The force is 50 times the gap between
    /// target velocity (direction times speed) and current velocity, so zero input brakes the tank
    /// toward rest.
    /// </summary>
    private void FixedUpdate()
    {
        // プレイヤーの入力をもとに移動方向を決める
        move_direction = new Vector3(moveHorizontal, 0, moveVertical);
        // 一人称視点
        if(GameManager.firstPersonMode)
        {
            // 移動方向を砲塔の向きと同じにする
            move_direction = Quaternion.Euler(0, barrel.transform.eulerAngles.y, 0) * move_direction;
        }
        // 三人称時の画面内にカーソルがあればそちらへ砲塔を向かせる
        else if(!GameManager.firstPersonMode && plane.Raycast(ray, out distance))
        {
            // plane.Raycast gives the distance along the ray to the barrel-height plane; rays
            // parallel to it or pointing away fail and leave the barrel as it was.
            LookDirection(barrel, ray.GetPoint(distance));
        }
        // プレイヤーの移動
        rb.AddForce((move_direction * speed - rb.velocity) * 50);
        // キャタピラの回転方向だけ移動方向と同じにする
        RotateCaterpillar(move_direction);
    }

    // メンバのセット
    public override void SetMember()
    {
        rb = GetComponent<Rigidbody>();
        barrel = transform.Find("barrel").gameObject;
        caterpillar = transform.Find("caterpillar").gameObject;
        Transform parent = transform.parent;
        shot_parent = parent.Find("shot_parent").gameObject;
        bomb_parent = parent.Find("bomb_parent").gameObject;
        // リソースから選択した弾と爆弾を取得
        string s = GameManager.equipedShot.ToString();
        // Prefabs load by the ToString names of the equipped shot and bomb, so each name must
        // match a prefab under Resources/Prefabs. reflection is then copied from the loaded shot.
        shot = (GameObject)Resources.Load("Prefabs/" + s);
        shot_capacity = GameManager.GetShotCapacity();
        s = GameManager.equipedBomb.ToString();
        bomb = (GameObject)Resources.Load("Prefabs/" + s);
        bomb_capacity = GameManager.GetBombCapacity();
        reflection = shot.GetComponent<Shot>().reflectionCount;
        bm = GameObject.Find("BattleManager").GetComponent<BattleManager>();
    }

    // キャタピラを進行方向に回転
    public void RotateCaterpillar(Vector3 direction)
    {
        // キャタピラを動いた方向へ回転させる
        if(direction != Vector3.zero){
            // Beyond 90 degrees the offset is subtracted so the tracks can reverse without turning
            // around: with forward (0,0,1) and direction (0,0,-1), the look point becomes position
            // plus 2*forward, so the facing is unchanged.
            Vector3 lookatPoint = caterpillar.transform.position + caterpillar.transform.forward;
            if(Vector3.Angle(caterpillar.transform.forward, direction) <= 90)
            {
                lookatPoint += direction;
            } else
            {
                lookatPoint -= direction;
            }
            caterpillar.transform.LookAt(lookatPoint, Vector3.up);
        }
    }

    // 被弾
    public override void Burst()
    {
        bm.PlaySE(2);
        GameObject particle = Instantiate((GameObject)Resources.Load("Prefabs/Particles/BigExplosion"), transform.position + new Vector3(0, 2.0f ,0), Quaternion.identity);
        Destroy(particle, 2.0f);
        // 一人称視点時、カメラを分離してから削除
        if(GameManager.firstPersonMode) Camera.main.transform.parent = null;
        // In first person the camera is unparented first, because deactivating this object would
        // also disable a camera parented to it.
        gameObject.SetActive(false);
        GameObject.Find("BattleManager").GetComponent<BattleManager>().alivePlayer = false;
    }
}
