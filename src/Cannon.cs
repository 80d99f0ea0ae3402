/*
 * Stationary artillery. While the player's body is farther than min_range and no farther than
 * max_range, the cannon turns its base toward the player and raises its barrel to a ballistic
 * angle over about 34 physics steps. It then fires a cannonball at a fixed launch speed and waits
 * 3.5 seconds before measuring again. When durability reaches zero, or Burst is called from
 * outside, it plays its destruction effects, stops all aiming and shrinks its two range circles.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Cannon : MonoBehaviour
{ 
    [SerializeField] private float max_range = 30.0f;        // 砲撃機の最大距離
    [SerializeField] private float min_range = 10.0f;        // 砲撃機の最小距離
    [SerializeField] protected GameObject cannonBall;        // 砲弾のprefab
    [SerializeField] private GameObject bombar_explosion;   // 砲撃時の砲煙
    [SerializeField] private GameObject burst_explosion;    // 破壊されたときの爆発
    [SerializeField] private GameObject burst_smoke;        // 破壊された時の砲煙

    private GameObject barrel;  // 砲身

    private bool bombardingPreparation = false;     // 砲撃の準備状態かのフラグ
    private bool destroyed = false;                 // 破壊されるとtrue
    public int durability = 5;                      // 耐久力

    private Quaternion start_rotation;              // 砲台の初期角度
    private Quaternion target_rotation;             // 砲台の目標角度
    private Quaternion barrel_start_rotation;       // 砲身の初期角度
    private Quaternion barrel_target_rotation;      // 砲身の目標角度

    private Transform outer_circle; // 砲撃範囲の外側の円のQuad
    private Transform inner_circle; // 砲撃範囲の内側の円のQuad

    private float interval = 0.0f;  // 砲撃後、発射間隔を置くための時間
    private float speed = 0.03f;    // 砲身を動かす速度
    private float step = 0.0f;      // 現在の砲身を動かすための時間(内分用)
    private float v0;               // 初速度(どんな距離でも落下地点に着弾するため、算出しておく)

    private GameObject player;      // プレイヤー
    private float distance;         // プレイヤーとの距離

    private BattleManager bm;

    /// <summary>セットアップ</summary>
    private void Start()
    {
        barrel = transform.Find("barrel").gameObject;
        player = GameObject.Find("Player").transform.Find("body").gameObject;
        // 初速度を求めるため、最大距離ギリギリに飛ばした時の初速度で固定する
        v0 = Mathf.Sqrt((max_range - 5f) * 9.81f);

        // 砲撃範囲の表示
        outer_circle = transform.parent.Find("outer_circle");
        inner_circle = transform.parent.Find("inner_circle");

        // サイズ変更
        outer_circle.localScale = new Vector3(max_range * 2f, 0.1f, max_range * 2f);
        inner_circle.localScale = new Vector3(min_range * 2f, 0.1f, min_range * 2f);

        bm = GameObject.Find("BattleManager").GetComponent<BattleManager>();
    }

    private void FixedUpdate()
    {
        if(!destroyed)
        {
            //耐久力が0以下になったら破壊される
            if(durability <= 0)
            {
                Burst();
            }
            //砲撃に入るまで距離を調べて、プレイヤーがこの砲撃機を狙うのに適した距離に存在するかを調べる
            if (!bombardingPreparation)
            {   // 砲撃準備状態でない場合

                if(interval <= 0)
                {   // 発射間隔が0のとき
                    //プレイヤーとの距離を計算
                    distance = Vector3.Distance(player.transform.position, transform.position);
                    // The lower bound is exclusive and the upper bound inclusive.
                    if (distance <= max_range && distance > min_range)
                    {
                        //プレイヤーが適切な距離にいたら、砲台の角度を内分する初期角度と目標角度を指定し、
                        //プレイヤーの位置に入射するように砲身の初期角度と目標角度も指定する
                        start_rotation = transform.localRotation;
                        target_rotation = Quaternion.LookRotation((player.transform.position - transform.position).normalized);

                        // From range = v0² sin(2θ) / g, s is sin(2θ). Example with v0² = 245.25:
                        // distance 20 gives s = 0.8 and θ = 0.5 × asin(0.8) ≈ 26.6 degrees.
                        // Distances of 25 or more clamp s to 1, which keeps Asin in its domain and
                        // gives 45 degrees, the angle of widest reach.
                        float s = distance * 9.81f / (v0 * v0);
                        if(s >= 1f)
                        {
                            s = 1f;
                        }
                        //角度決定
                        float radian = 0.5f * Mathf.Asin(s);
                        float degree = radian * 180 / Mathf.PI;

                        barrel_start_rotation = barrel.transform.localRotation;
                        // A negative angle about X tilts the barrel's forward axis upward.
                        barrel_target_rotation = Quaternion.Euler(-degree, 0f, 0f);

                        bombardingPreparation = true;
                    }
                }
                else
                {
                    // interval only counts down while the cannon is not preparing; Bombar sets it
                    // to 3.5.
                    interval -= Time.deltaTime;
                }
            }
            else
            {   // 砲撃準備状態の時
                // With speed 0.03, step reaches 1 after about 34 steps, when the aim is complete
                // and the shot is fired.
                step += speed;
                if(step >= 1f)
                {   // このステップが終了したら、砲弾を発射して砲撃のコルーチンを開始する
                    step = 0f;
                    // Bombar clears bombardingPreparation before its first wait, so the next step
                    // goes back to the measuring branch, where the 3.5-second interval holds off a
                    // new aim.
                    StartCoroutine(Bombar());
                }
                else
                {
                    //砲台と砲身を目標の角度に向けて回転させる
                    transform.localRotation = Quaternion.Slerp(start_rotation, target_rotation, step);
                    barrel.transform.localRotation = Quaternion.Slerp(barrel_start_rotation, barrel_target_rotation, step);
                }

            }
        }
    }

    public IEnumerator Bombar()
    {
        interval = 3.5f;                // 砲撃後、砲撃までの待機時間がないと同時に連射してしまうので３.５秒の発射間隔を用意する
        bombardingPreparation = false;
        // The interval is already counting down during this 0.2-second pause.
        yield return new WaitForSeconds(0.2f);
        bm.PlaySE(3);

        Vector3 muzzle_pos = barrel.transform.position + barrel.transform.forward * 4f;
        GameObject shot = Instantiate(cannonBall, muzzle_pos, Quaternion.identity);
        Destroy(Instantiate(bombar_explosion, muzzle_pos, Quaternion.identity), 2.0f);

        Rigidbody rb = shot.GetComponent<Rigidbody>();
        //初速度v0で前方向に撃ち出す
        rb.AddForce(barrel.transform.forward * rb.mass * v0, ForceMode.Impulse);
    }

    public IEnumerator HideRange()
    {   // 砲撃範囲の表示を10に向けて小さくし、消えているように見せる
        // Each circle shrinks toward a diameter of 10 in five steps 0.05 seconds apart. For the
        // default ranges, the outer circle goes from 60 to 10 in steps of 10, and the inner from
        // 20 to 10 in steps of 2.
        float delta_outer = (max_range * 2f - 10f) / 5f;
        float delta_inner = (min_range * 2f - 10f) / 5f;

        for (int i = 0; i < 5; i++)
        {
            outer_circle.localScale -= new Vector3(delta_outer, 0f, delta_outer);
            inner_circle.localScale -= new Vector3(delta_inner, 0f, delta_inner);
            yield return new WaitForSeconds(0.05f);
        }
    }

    public void Burst()
    {   // 破壊されたときの処理
        // destroyed makes this run once, whether it is reached from the durability check or from a
        // bomb; the cannon object stays in place, and FixedUpdate no longer acts on it.
        if(!destroyed)
        {
            bm.PlaySE(3);
            Destroy(Instantiate(burst_explosion, transform.position + new Vector3(0f, 2f, 0f), Quaternion.identity), 2.0f);
            // The smoke is left in place, while the explosion is removed after 2 seconds.
            Instantiate(burst_smoke, transform.position + new Vector3(0f, 2f, 0f) + transform.forward, Quaternion.identity);
            destroyed = true;
            StartCoroutine(HideRange());
        }
    }
}
