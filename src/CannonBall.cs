/*
 * A fired cannonball that explodes at its first collision. It sweeps a sphere of radius 6,
 * destroys breakable walls in it, and calls Burst on the bombs, player and enemies it finds. Then
 * it spawns a 2-second effect and removes itself. It has no Cannon case, so shells do not hit
 * cannons, and it is removed without exploding once the battle stops.
 */
using UnityEngine;

public class CannonBall : MonoBehaviour
{   // 砲撃機が発射する砲弾のクラス
    [SerializeField]
    private GameObject explosion;

    private BattleManager bm;

    private void Start()
    {
        bm = GameObject.Find("BattleManager").GetComponent<BattleManager>();
    }

    private void FixedUpdate()
    {
        if(!bm.ongoing)
        {
            Destroy(gameObject);
        }
    }

    // 弾がなにかに当たったら、当たった対象によって破壊するものが決まる
    private void OnCollisionEnter(Collision collision)
    {
        bm.PlaySE(4);

        // As in Bomb.Burst, the unlimited upward sweep also reports colliders already overlapping
        // the starting sphere, so everything within 6 units is caught.
        foreach (RaycastHit target in Physics.SphereCastAll(transform.position,
        6.0f, // 半径
        Vector3.up) // 向き
        )
        {
            if (target.collider.gameObject.tag == "BreakableWall")
            {
                Destroy(target.collider.gameObject);
            }
            else if (target.collider.gameObject.tag == "Bomb")
            {
                // This calls Burst on any bomb in range; one that has already burst ignores it.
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
        }

        Destroy(Instantiate(explosion, transform.position + new Vector3(0f, 2f, 0f), Quaternion.identity), 2f);
        Destroy(gameObject);
    }
}
