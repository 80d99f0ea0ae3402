/*
 * A placed bomb counts down in physics steps, flips its sphere between two materials at a
 * quickening pace for its last 4.5 seconds, and bursts when the countdown drops below zero or when
 * a Shot enters its trigger. Burst sweeps a sphere of radius 8, destroys breakable walls in it and
 * calls Burst on the bombs, player, enemies and cannons it finds, so nearby bombs go off in a
 * chain. If the BattleManager's ongoing flag is false, the bomb removes itself without bursting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Bomb : MonoBehaviour
{
    [SerializeField]
    protected Material normal_mat;
    [SerializeField]
    protected Material danger_mat;
    [SerializeField]
    protected GameObject explosion;

    /// <summary>
    /// Seconds left before bursting; FixedUpdate subtracts Time.deltaTime each step, so the default
    /// bursts about 9 seconds after the bomb appears.
    /// </summary>
    protected float countdown = 9.0f;
    /// <summary>
    /// Set when blinking begins, so the Blink coroutine is started only once per bomb.
    /// </summary>
    protected bool danger = false;

    protected GameObject sphere;    // 爆弾本体

    protected BattleManager bm;

    /// <summary>セットアップ</summary>
    private void Start()
    {
        sphere = transform.Find("Sphere").gameObject;
        bm = GameObject.Find("BattleManager").GetComponent<BattleManager>();
    }

    private void FixedUpdate()
    {
        if (!bm.ongoing)
        {
            Destroy(gameObject);
            // Returning here keeps the countdown and Burst from running in the step the battle
            // ends.
            return;
        }
        //一定時間で爆発するカウントダウン
        countdown -= Time.deltaTime;
        if (countdown < 4.5f && !danger)
        {
            //残り4.5秒で点滅を始める
            StartCoroutine(Blink());
            danger = true;
        }
        if (countdown < 0f)
        {
            Burst();
        }
    }

    private IEnumerator Blink()
    {
        float interval = 0.5f;  // 点滅間隔
        bool n_mat = true;      // 彩色状態フラグ

        // Each swap shortens the wait by 10%: 0.45, 0.405 and so on, until it falls under 0.01 at
        // the 38th wait. That is about 4.42 seconds in total, close to the 4.5 seconds left on the
        // countdown.
        while (interval > 0.01f)
        {
            //点滅用のコルーチン
            if (n_mat)
            {
                sphere.GetComponent<MeshRenderer>().material = danger_mat;
                n_mat = false;
            }
            else
            {
                sphere.GetComponent<MeshRenderer>().material = normal_mat;
                n_mat = true;
            }
            interval *= 0.9f;
            yield return new WaitForSeconds(interval);
        }
    }

    public void Burst()
    {
        // A bomb bursts once. Its collider is turned off at the first burst, so a bomb it sets off
        // does not find it in its own sweep, and a later call (from an earlier bomb's hit list, or
        // its own countdown in the same step) finds it spent.
        if (!GetComponent<BoxCollider>().enabled) { return; }
        GetComponent<BoxCollider>().enabled = false;
        bm.PlaySE(4);
        // With no distance given, the sweep runs upward without limit, and SphereCastAll also
        // reports colliders already overlapping the starting sphere, so this catches objects
        // within 8 units of the bomb.
        foreach (RaycastHit target in Physics.SphereCastAll(transform.position,
            8.0f, // 半径
            Vector3.up) // 向き
            )
        {
            if (target.collider.gameObject.tag == "BreakableWall")
            {
                Destroy(target.collider.gameObject);
            }
            else if (target.collider.gameObject.tag == "Bomb" && target.collider.gameObject != gameObject)
            {
                // A chained bomb bursts at once inside this loop, before this bomb's own effect
                // and removal below.
                target.collider.gameObject.GetComponent<Bomb>().Burst();
            }
            else if (target.collider.gameObject.tag == "Player")
            {
                target.collider.gameObject.GetComponent<Player>().Burst();
            }
            else if (target.collider.gameObject.tag == "Enemy")
            {
                target.collider.gameObject.GetComponent<Enemy>().Burst();
            }
            else if (target.collider.gameObject.tag == "Cannon")
            {
                target.collider.gameObject.GetComponent<Cannon>().Burst();
            }
        }

        // The effect appears 2 units above the bomb and is removed after 2 seconds.
        Destroy(Instantiate(explosion, transform.position + new Vector3(0f, 2f ,0f), Quaternion.identity), 2f);
        Destroy(gameObject);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("Shot"))
        {
            //弾に当たったら爆発する
            Destroy(other.gameObject);
            // The shot is removed as well, then the bomb goes through the same once-only Burst
            // path.
            Burst();
        }
    }
}
