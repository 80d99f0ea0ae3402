using UnityEngine;

/// <summary>
/// Homing shell aimed at the player's body. While the player is within searchRange, it turns
/// inductionAccuracy degrees per physics tick toward them.
/// </summary>
public class Missile : Shot
{
    public float searchRange = 30.0f;
    public float inductionAccuracy = 0.8f;
    protected GameObject player;
    protected float distance;

    void Start()
    {
        bm = GameObject.Find("BattleManager").GetComponent<BattleManager>();
        player = GameObject.Find("Player").transform.Find("body").gameObject;
    }

    void FixedUpdate()
    {
        // Destroy only takes effect at the end of the frame, so the tick ends here: once the battle
        // is decided, the missile neither turns, bursts nor moves.
        if(!bm.ongoing) { Destroy(this.gameObject); return; }
        // プレイヤーとの距離を調べる
        distance = Vector3.Distance(player.transform.position, this.transform.position);
        // 調べた距離が探知距離以内だったら
        if(distance < searchRange)
        {
            // プレイヤーの方向へ回転
            this.transform.Rotate(0, inductionAccuracy * JudgeLR(player.transform.position), 0);
        }
        // プレイヤーとの距離が6以下だったら爆発
        if(distance < 6.0f) Burst();
        // 前進
        this.transform.Translate(0, 0, 0.3f * speed);
    }

    // 起爆
    public override void Burst()
    {
        bm.PlaySE(5);
        // 周りの物を爆破
        // Sweeps a sphere of radius 4 upward from the missile. Each hit is then handled by its
        // tag.
        RaycastHit[] hits = Physics.SphereCastAll(transform.position, 4.0f, Vector3.up);
        foreach(RaycastHit hit in hits){
            switch (hit.collider.gameObject.tag){
            case "BreakableWall":
                Destroy(hit.collider.gameObject);
                break;
            case "Bomb":
                hit.collider.gameObject.GetComponent<Bomb>().Burst();
                break;
            case "Player":
                hit.collider.gameObject.GetComponent<Player>().Burst();
                break;
            case "Enemy":
                hit.collider.gameObject.GetComponent<Enemy>().Burst();
                break;
            case "Cannon":
                hit.collider.gameObject.GetComponent<Cannon>().Burst();
                break;
            }
        }
        // 爆発
        GameObject particle = Instantiate(explosion, this.transform.position + new Vector3(0, 2.0f ,0), Quaternion.identity);
        Destroy(particle, 2.0f);
        //弾を破棄
        Destroy(this.gameObject);
    }

    // プレイヤーがミサイルの進行方向の右にいるか左にいるかを判定
    public int JudgeLR(Vector3 target_pos){
        // Height is zeroed so only the horizontal side matters. cross.y > 0 means the target is to
        // the right of forward, matching a positive Rotate around Y.
        Vector3 target_distance = target_pos - transform.position;  // プレイヤーとミサイルとの距離の差。
        target_distance.y = 0;  // Y軸方向は判定に入れない。
        Vector3 cross = Vector3.Cross(transform.forward, target_distance);  // 外積を求める。
        if(cross.y > 0) return 1;   // 外積の向きが右なら1
        else if (cross.y < 0) return -1;    // 外積の向きが左なら-1
        // Target dead ahead or straight behind gives 0, so there is no turn.
        return 0;
    }
}
