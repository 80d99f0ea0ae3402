/*
 * Drives an enemy tank that moves on the NavMesh. Each fixed step it may start a search coroutine,
 * may drop a bomb, counts down the shot cooldown, and then either wanders between random reachable
 * points or starts chasing the player. SetMember must run first, because it fills the agent,
 * barrel, player transforms and roaming box that every other method reads. Sight is a NavMesh
 * raycast toward the player. While the player stays in range and unobstructed, TrackPlayer re-aims
 * the agent every 0.2 seconds. When it ends, it clears tracking and capturing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using TMPro;

public class MoveEnemy : Enemy
{
    [SerializeField] protected Vector2 firstDestination = Vector2.zero;
    [SerializeField] protected Vector2 min_moveRange = Vector2.zero;
    [SerializeField] protected Vector2 max_moveRange = Vector2.zero;
    [SerializeField] protected TextMeshPro tracking_mark;
    [SerializeField] protected int bomb_frequency;
    protected bool tracking;
    protected Transform player;
    protected Transform p_barrel;
    protected NavMeshAgent nma;

    
    /// <summary>
    /// A new search coroutine starts only when searchTime is exactly 0 and no intercept is running.
    /// Random.Range(0, 15) over ints gives 0..14 and the bomb roll passes when it is at most
    /// bomb_frequency, so bomb_frequency 2 drops a bomb on 3 in 15 search starts while bombs
    /// remain.
    /// </summary>
    void FixedUpdate()
    {
        // 索敵
        if((searchTime == 0) && (!intercepting))
        {
            // 捕捉状態
            if(capturing)
            {
                // プレイヤー捕捉時
                if(tracking) cor = StartCoroutine(DirectionalSearch(player.position));
                // プレイヤーロスト時
                else cor = StartCoroutine(DirectionalSearch(barrel.transform.position + barrel.transform.forward));
            }
            // 捕捉していないとき
            else cor = StartCoroutine(RandomSearch());
            // ランダムで爆弾設置
            if(bomb_capacity > 0 && Random.Range(0, 15) <= bomb_frequency) SetBomb();
        }
        // 射撃のクールタイム減少
        if(shot_interval > 0) shot_interval -= Time.deltaTime;
        // サーチレベルが3以上ならインタセプト
        if(!intercepting && search_level >= 3) StartCoroutine(Intercept());
        // トラッキング中の標的の動き
        if(tracking)
        {
            // 一人称視点
            if(GameManager.firstPersonMode) tracking_mark.rectTransform.LookAt(p_barrel.position);
            // 三人称視点
            else tracking_mark.rectTransform.rotation = Quaternion.Euler(new Vector3(50, 0, 0));
        }
        // ランダム移動
        RandomMove();
    }

    // メンバのセット
    public override void SetMember()
    {
        rb = GetComponent<Rigidbody>();
        nma = GetComponent<NavMeshAgent>();
        // The agent's speed comes from the inherited speed value, so changing speed later does not
        // reach the agent unless it is copied again.
        nma.speed = speed;
        barrel = transform.Find("barrel").gameObject;
        caterpillar = transform.Find("caterpillar").gameObject;
        Transform parent = transform.parent;
        shot_parent = parent.Find("shot_parent").gameObject;
        bomb_parent = parent.Find("bomb_parent").gameObject;
        reflection = shot.GetComponent<Shot>().reflectionCount;
        bm = GameObject.Find("BattleManager").GetComponent<BattleManager>();
        shot_interval = shot_intervalTime;
        shot_speed = shot.GetComponent<Shot>().speed;
        // The tracking mark stays hidden until RandomMove detects the player.
        tracking_mark.enabled = false;
        // The scene must hold an object named Player with a child named body, and that child must
        // have a child named barrel; otherwise these lookups throw.
        player = GameObject.Find("Player").transform.Find("body");
        p_barrel = player.Find("barrel");
        // ランダムな地点へ最初に移動
        if(firstDestination != Vector2.zero) SetReachableDestination((new Vector3(firstDestination.x, 0, firstDestination.y)));
        // 移動範囲が未設定ならステージの端から設定
        if(min_moveRange == Vector2.zero && max_moveRange == Vector2.zero)
        {
            // An unset roaming box defaults to the Left/Right/Bottom/Top objects inset by 5 units,
            // read from localPosition, so it is relative to their parents; the Vector2's y holds
            // z. For example, Left at x = -30 gives a minimum x of -25.
            min_moveRange = new Vector2(GameObject.Find("Left").transform.localPosition.x + 5.0f, GameObject.Find("Bottom").transform.localPosition.z + 5.0f);
            max_moveRange = new Vector2(GameObject.Find("Right").transform.localPosition.x - 5.0f, GameObject.Find("Top").transform.localPosition.z - 5.0f);
        }
    }

    // ランダム移動
    public void RandomMove()
    {
        // Movement stops while the player reference is missing or destroyed.
        if(!player) return;
        // プレイヤー非捕捉状態
        if(!tracking)
        {
            // プレイヤーが一定距離・一定視野にいたらトラッキング
            if(search_level >= 2 && Vector3.Distance(player.position, transform.position) < 20.0f + (search_level * 5) && !CheckCover(player))
            {
                // Detection needs search_level of at least 2, a distance below 20 + 5 *
                // search_level (30 at level 2) and no NavMesh edge in between. The running search
                // is stopped and searchTime reset to 0, so, unless intercepting, the next
                // FixedUpdate starts a directional search at the player.
                tracking = true;
                tracking_mark.enabled = true;
                capturing = true;
                if(cor != null) StopCoroutine(cor);
                searchTime = 0;
                StartCoroutine(TrackPlayer());
            }
            // プレイヤー非捕捉中かつ目的変更地点との距離が近くなったら
            // または、経路が無効なら
            else if((nma.remainingDistance != 0 && nma.remainingDistance < nma.stoppingDistance + 5) || nma.pathStatus == NavMeshPathStatus.PathInvalid)
            {
                // ランダムな目的地を探して移動
                Vector3 dest = new Vector3(Random.Range(min_moveRange.x, max_moveRange.x), 0, Random.Range(min_moveRange.y, max_moveRange.y));
                // A new goal is chosen when the agent is within stoppingDistance + 5 of its goal
                // (but not reporting 0) or its path is invalid. The point has y 0 and is snapped
                // to the mesh by SetReachableDestination.
                SetReachableDestination(dest);
            }
        }
    }

    // プレイヤーとの間に障害物があるかどうか = 視野にいるかどうか
    public bool CheckCover(Transform target)
    {
        // 障害物があればtrueが返り値
        NavMeshHit hit;
        // NavMeshAgent.Raycast traces along the NavMesh from the agent toward the target and
        // returns true if a mesh edge blocks it, so cover means a NavMesh boundary rather than any
        // collider.
        return nma.Raycast(target.position, out hit);
    }

    // プレイヤーを追跡
    public IEnumerator TrackPlayer()
    {
        // 一定距離にいる間
        while(Vector3.Distance(player.position, transform.position) < 20.0f + (search_level * 5))
        {
            // The destination is set before the cover check, so the last visible player position
            // remains the goal after the loop breaks.
            nma.destination = player.position;
            // 障害物で見えなくなったら追跡終了
            if(CheckCover(player)) break;
            // The range and cover checks are polled every 0.2 seconds rather than every frame.
            yield return new WaitForSeconds(0.2f);
        }
        // 追跡しない
        tracking = false;
        // With tracking cleared, RandomMove can detect the player again on the next step.
        tracking_mark.enabled = false;
        // プレイヤーロストすると、進もうとしている方向に砲筒を向けて索敵
        capturing = false;
    }

    // 到達可能な地点を見つけ移動開始
    public void SetReachableDestination(Vector3 dest)
    {
        NavMeshHit hit_position = new NavMeshHit();
        // Snaps dest to the nearest NavMesh point within 5 units, searching only area bit 0 (mask
        // value 1); the returned bool is not checked.
        NavMesh.SamplePosition(dest, out hit_position, 5.0f, 1);
        nma.destination = hit_position.position;
    }
}
