/*
 * A straight-flying projectile that moves forward 0.3 * speed each fixed step and is removed once
 * the battle stops. Walls tagged Wall or BreakableWall reflect it while reflectionCount lasts;
 * after that, a wall hit makes it burst. Player and Enemy hits call their Burst, Cannon hits cost
 * one durability, and any other hit bursts the shot.
 */
using UnityEngine;

public class Shot : MonoBehaviour
{
    [SerializeField] protected GameObject explosion;
    protected BattleManager bm;
    public int reflectionCount = 1;
    public float speed = 1.0f;

    void Start()
    {
        bm = GameObject.Find("BattleManager").GetComponent<BattleManager>();
    }

    void FixedUpdate()
    {
        if(!bm.ongoing) { Destroy(this.gameObject); return; }
        // 前進
        this.transform.Translate(0, 0, 0.3f * speed);
    }

    // 爆発
    public virtual void Burst()
    {
        bm.PlaySE(5);
        GameObject particle = Instantiate(explosion, this.transform.position, Quaternion.identity);
        Destroy(particle, 1.0f);
        Destroy(this.gameObject);   // 自分を破壊
    }

    // 当たったら跳ね返るか爆発
    private void OnCollisionEnter(Collision collision)
    {
        // 壁に当たると跳ね返る
        if(collision.gameObject.CompareTag("Wall") || collision.gameObject.CompareTag("BreakableWall")){
            // 回数が残っていれば跳ね返る
            if(reflectionCount-- > 0)
            {
                // The decrement happens after the comparison: with reflectionCount 1, the first
                // wall hit bounces (1 > 0, count becomes 0) and the second bursts.
                bm.PlaySE(6);
                // 壁の法線方向と衝突前の向き
                Vector3 normal = collision.contacts[0].normal;
                // The heading is mirrored across the first contact's normal.
                this.transform.forward = Vector3.Reflect(this.transform.forward, normal);
            // 回数が無ければ爆発
            } else Burst();
        }
        // 爆発
        else if(collision.gameObject.CompareTag("Player")){
            collision.gameObject.GetComponent<Player>().Burst();
            Burst();
        }
        // 爆発
        else if(collision.gameObject.CompareTag("Enemy")){
            collision.gameObject.GetComponent<Enemy>().Burst();
            Burst();
        }
        else if(collision.gameObject.CompareTag("Cannon")){
            collision.gameObject.GetComponent<Cannon>().durability -= 1;
            Burst();
        }
        // その他衝突物に接触しても爆破
        else Burst();
    }
}
