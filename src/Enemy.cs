/*
 * Enemy tank AI built on Tank. searchTime doubles as a busy flag: FixedUpdate starts a new search
 * coroutine only when it is exactly 0 and no interception is running, and each search sets it
 * above 0 at the start and back to 0 at the end. A random sweep that sees the player shoots and,
 * at search level 1 or more, sets capturing so the next search swings back and forth around the
 * barrel's heading. At level 3 or more, Intercept looks for shots headed at enemies and fires at a
 * point ahead of them. CheckRay decides line of sight with sphere casts that bounce off walls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Enemy : Tank
{
    /// <summary>
    /// Thresholds used below: level 1 ends a random sweep on sighting the player, and level 2 ends
    /// a directional sweep the same way. Level 3 or more enables interception, with a scan radius
    /// of 3.5 per level and a pause after firing of 0.8 − 0.1 per level seconds.
    /// </summary>
    [SerializeField] protected int search_level;                               // 敵キャラの索敵力
    [SerializeField] protected float shot_intervalTime = 0.7f;  // 砲撃間隔

    protected float shot_interval;  // 次の砲撃までの残り時間
    protected float searchTime;     // 索敵時間の残量、0までカウントダウンする
    /// <summary>
    /// Degrees turned per search tick; its sign carries over between searches, so each random
    /// search may reverse the direction left by the last one.
    /// </summary>
    protected float barrel_rotate_speed = 1.5f; // 砲台回転速度

    protected bool capturing;      // 捜索中に誘導可能な対象を捉えたか
    protected bool intercepting;   // 迎撃中

    protected float shot_speed;    // 使う弾の速さ

    protected Coroutine cor;    // 実行した捜索コルーチンを保存しておくことで、迎撃の際中断できるように

    private void Start()
    {
        SetMember();
    }
    private void FixedUpdate()
    {
        // 索敵中でなく、迎撃中でもない時
        if (searchTime == 0f && !intercepting)
        {
            if (capturing)
            {
                cor = StartCoroutine(DirectionalSearch(barrel.transform.position + barrel.transform.forward));
            }
            else
            {
                cor = StartCoroutine(RandomSearch());
            }
        }

        if (shot_interval > 0f)
        {   //　砲撃間隔を進行
            shot_interval -= Time.deltaTime;
        }

        // 迎撃中でなく、索敵レベルが3以上なら迎撃を開始する
        if(!intercepting && search_level >= 3)
        {
            // When no threatening shot is found, Intercept sets intercepting true and back to
            // false without yielding, so it effectively runs once per step.
            StartCoroutine(Intercept());
        }
    }

    public override void SetMember()
    {   //敵キャラになったブロック内のセットアップ
        rb = GetComponent<Rigidbody>();

        // 敵味方識別用に親のオブジェクト内のタグ共通のオブジェクトを取得
        barrel = transform.Find("barrel").gameObject;
        caterpillar = transform.Find("caterpillar").gameObject;
        Transform parent = transform.parent;
        shot_parent = parent.Find("shot_parent").gameObject;
        bomb_parent = parent.Find("bomb_parent").gameObject;
        // The reflection count is copied from the shot prefab, so sight checks see through as many
        // wall bounces as the shot can make.
        reflection = shot.GetComponent<Shot>().reflectionCount;

        bm = GameObject.Find("BattleManager").GetComponent<BattleManager>();
        // Starting the cooldown full means the first shot waits shot_intervalTime (0.7 seconds by
        // default).
        shot_interval = shot_intervalTime;
        shot_speed = shot.GetComponent<Shot>().speed;
    }

    public virtual  IEnumerator RandomSearch()
    {   // 索敵中でない時、一定間隔でその場で砲台を回転させて索敵を行う
        // 1.5 ~ 2.5秒の索敵時間を設定
        searchTime = Random.Range(1.5f, 2.5f);
        int rnd = Random.Range(0, 3);

        // ランダムで右周りか左周りを決める
        barrel_rotate_speed = rnd == 0 ? barrel_rotate_speed : barrel_rotate_speed * -1f;

        // 索敵時間がなくなるまで繰り返しレイをうって対象がいないか探す
        while(searchTime > 0f)
        {
            barrel.transform.Rotate(0f, barrel_rotate_speed, 0f);

            //弾の発射位置を指定
            muzzle_pos = barrel.transform.position + new Vector3(0f, 2f, 0f) + barrel.transform.forward * 4f;

            if(CheckRay(muzzle_pos, barrel.transform.forward, reflection, "Player"))
            {
                Shoot();
                // プレイヤーを捉えたら索敵レベル1以上の時は対象を捉えた状態にして終了
                if(search_level >= 1)
                {
                    capturing = true;
                    // With capturing set and searchTime at 0, the next FixedUpdate starts
                    // DirectionalSearch at the barrel's current heading.
                    searchTime = 0;
                    yield break;
                }
            }
            // １レイごとに索敵時間を減衰
            searchTime -= Time.deltaTime;
            yield return new WaitForSeconds(0.01f);
        }
        // The loop can leave searchTime slightly negative; resetting it to exactly 0 is what lets
        // FixedUpdate's equality test start the next search.
        searchTime = 0f;
    }

    public virtual IEnumerator DirectionalSearch(Vector3 target)
    {   // はじめに対象を捉えた方向を見て、その周囲を探索する
        //対象を捉えた瞬間は索敵時間を長めに取る
        searchTime = 1.0f;

        // 目標の方向に砲台を向ける
        LookDirection(barrel, target);

        // 最初と最後は一方向に、中間は逆方向に砲台を回転させる
        for(int i = 0; i < 100; i++)
        {
            // At the default speed of 1.5, each tick turns 1.8 degrees. The first 25 ticks go 45
            // degrees one way, the next 50 go 90 degrees back, and the last 25 return 45. That
            // covers ±45 degrees around the target and ends where the sweep started.
            if(i < 25 || i >= 75)
            {
                barrel.transform.Rotate(0f, barrel_rotate_speed * 1.2f, 0f);
            }
            else
            {
                barrel.transform.Rotate(0f, barrel_rotate_speed * -1.2f, 0f);
            }

            // 4m先から弾を発射するとして、位置を指定
            muzzle_pos = barrel.transform.position + new Vector3(0f, 2f, 0f) + barrel.transform.forward * 4f;
            // プレイヤーを確認したら射撃し、レベル2以上なら索敵を終了する
            if (CheckRay(muzzle_pos, barrel.transform.forward, reflection, "Player"))
            {
                Shoot();
                // Breaking out here skips the reset below, so capturing stays true and the next
                // search is directional again; below level 2 the sweep continues after firing.
                if(search_level >= 2)
                {
                    searchTime = 0.0f;
                    yield break;
                }
            }
            yield return new WaitForSeconds(0.01f);

            
        }
        // 捕捉に失敗したら対象を捉えた判定を消し、索敵を終了
        capturing = false;
        searchTime = 0f;
    }

    public virtual bool CheckRay(Vector3 origin, Vector3 direction, int reflection, string tag)
    {   
        //起点、向き、反射回数、対象のタグを指定し、対象を狙えるか判定
        if(Physics.SphereCast(origin, 0.4f, direction, out hit))
        {   //半径0.4mの球をレイとして利用
            if(hit.collider.gameObject.CompareTag(tag))
            {   // 指定したタグを持つ対象に当たった場合、trueを返す
                return true;
            }
            if (hit.collider.gameObject.CompareTag("Wall") || hit.collider.gameObject.CompareTag("BreakableWall"))
            {   //　壁に当たった場合、当たった地点起点で反射した向きを計算し、改めてCheckRay()を呼び出す
                if (reflection > 0)
                {   // 残り反射回数分、反射先での判定を呼び出す
                    Vector3 normal = hit.normal;
                    // This is direction − 2(direction·normal)normal. Example: direction (1,0,0)
                    // meeting a wall with normal (−1,0,0) gives a dot product of 1, so 2 ×
                    // (−1,0,0) + (1,0,0) = (−1,0,0), straight back.
                    Vector3 reflectDirection = 2f * normal * Vector3.Dot(normal, -direction) + direction;
                    // Each bounce uses up one reflection, so at most reflection + 1 casts are
                    // made.
                    return CheckRay(hit.point, reflectDirection, reflection - 1, tag);
                }
                else
                {   // 残り反射回数が0の場合は反射先を判定せずに終了する
                    return false;
                }
            }
            // 上記以外の物に当たったら打っても当たらないのでfalse
            return false;
        }
        // 当たるものがない場合もfalse
        return false;
    }

    public virtual IEnumerator Intercept()
    {
        intercepting = true;

        //自機を中心に、索敵レベルに比例した半径で球を飛ばす
        foreach (RaycastHit target in Physics.SphereCastAll(transform.position,
            search_level * 3.5f, // 半径
            Vector3.up))           // 向き
        {
            if (target.collider.gameObject.CompareTag("Shot"))
            {   // 弾を発見した場合
                Transform t = target.transform;
                // 弾の進行方向に敵キャラがいるか調べる
                if (CheckRay(t.position, t.forward, 0, "Enemy"))
                {   // 敵キャラに向かう弾を発見したら、その進路に向けて射撃する
                    if (cor != null)
                    {   // 実行中の索敵コルーチンをあれば強制終了しておく
                        StopCoroutine(cor);
                    }

                    // 自機の砲身と弾のy座標が同じ値になるように調整
                    Vector3 target_position = t.position;
                    target_position.y = barrel.transform.position.y;

                    // 標的との距離と弾の速さから、迎撃弾が届く頃の標的の位置を予測し、
                    // そこに砲台を向けて射撃することで迎撃する
                    Vector3 d = t.forward * t.gameObject.GetComponent<Shot>().speed * 0.3f; // 1秒当たりの移動距離
                    float distance = Vector3.Distance(target_position, barrel.transform.position);  // 標的と自機の距離
                    // Example: a target shot of speed 10 and an own shot_speed of 10 at distance
                    // 15 give d a length of 3, and a lead of 3 × 15 / 10 × 0.3 = 1.35 units along
                    // the shot's heading.
                    Vector3 t_position = target_position + d * distance / shot_speed * 0.3f;    // t秒後の弾の位置を求める

                    LookDirection(barrel, t_position);  // 砲台をt秒後の弾の位置にあわせる
                    shot_interval = 0.0f;               // 射撃間隔0にする
                    muzzle_pos = barrel.transform.position + new Vector3(0f, 2f, 0f) + barrel.transform.forward * 4f;
                    Shoot();                            // 射撃
                    yield return new WaitForSeconds(0.8f - search_level * 0.1f);   // 索敵レベルに基づいた迎撃後の待機時間

                    // StopCoroutine leaves searchTime above 0, so it must be reset here or
                    // FixedUpdate would never start another search.
                    searchTime = 0.0f;                  // 索敵を再開し、迎撃を終了
                    intercepting = false;
                    yield break;
                }
            }
        }

        intercepting=false;
    }

    public override void Shoot()
    {   
        if (shot_parent.transform.childCount < shot_capacity && !CheckInsideCollider(muzzle_pos) && shot_interval <= 0)
        {   // 弾の親オブジェクト内の弾の数が装填数未満で、弾を置こうとしている地点にオブジェクトが存在せず、砲撃間隔が経過している場合、
            //そこに弾を発射して、纏められるように親オブジェクトを弾の親オブジェクトに設定する
            bm.PlaySE(5);
            // Parenting new shots under shot_parent is what makes its childCount the number of
            // live shots checked against shot_capacity.
            Instantiate(shot, muzzle_pos, barrel.transform.rotation).transform.parent = shot_parent.transform;
            Destroy(Instantiate(muzzleFlash, muzzle_pos, Quaternion.identity), 2f);

            shot_interval = shot_intervalTime;
        }
    }
}
