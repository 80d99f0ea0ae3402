/*
 * Base class for tank behaviour that fires shots, places bombs and blows itself up. SetMember must
 * run before the other methods, because it caches the rigidbody, the barrel, the BattleManager,
 * and the shot_parent and bomb_parent objects found beside the tank under its parent. Live shots
 * and bombs are counted as children of those two objects, which caps how many can exist at once.
 * Burst detaches them and then destroys the tank's whole parent, so they can outlive the tank.
 */
using System.Linq;
using UnityEngine;

public abstract class Tank : MonoBehaviour
{
    [SerializeField]
    protected float speed;
    [SerializeField]
    protected GameObject shot;
    [SerializeField]
    protected GameObject muzzleFlash;
    [SerializeField]
    protected GameObject bomb;
    [SerializeField]
    protected int bomb_capacity;
    [SerializeField]
    protected int shot_capacity = 1;

    protected int reflection;
    protected Rigidbody rb;
    protected GameObject barrel;
    protected Vector3 muzzle_pos;
    protected GameObject caterpillar;
    protected GameObject shot_parent;
    protected GameObject bomb_parent;
    protected BattleManager bm;

    protected Ray ray;
    protected RaycastHit hit;

    public virtual void SetMember()
    {
        rb = GetComponent<Rigidbody>();
        barrel = transform.Find("barrel").gameObject;
        caterpillar = transform.Find("caterpillar").gameObject;
        Transform parent = transform.parent;
        // These are looked up under the tank's parent, not the tank itself, which is why Burst
        // must detach their children before destroying that parent.
        shot_parent = parent.Find("shot_parent").gameObject;
        bomb_parent = parent.Find("bomb_parent").gameObject;
        // Reads reflectionCount from the shot prefab, so shot must be assigned before SetMember is
        // called.
        reflection = shot.GetComponent<Shot>().reflectionCount;
        bm = GameObject.Find("BattleManager").GetComponent<BattleManager>();
    }

    // 発射チャージがMAX（shot_capacity）なら発射
    public virtual void Shoot()
    {
        // 発射チャージがMAXか、砲口が「Hole」以外のオブジェクト内にあるなら処理ストップ
        if (shot_parent.transform.childCount >= shot_capacity || CheckInsideCollider(muzzle_pos)) { return; }

        // A slot frees only when a shot under shot_parent is destroyed or detached; with
        // shot_capacity 1, a second Shoot does nothing until the first shot is gone.
        bm.PlaySE(5);
        GameObject shotObj = Instantiate(shot, muzzle_pos, barrel.transform.rotation);
        // Parenting the shot here is what makes the childCount check above count it.
        shotObj.transform.parent = shot_parent.transform;

        // マズルフラッシュ
        GameObject muzzleflashObj = Instantiate(muzzleFlash, muzzle_pos, Quaternion.identity);
        Destroy(muzzleflashObj, 2.0f);
    }

    // 爆弾戦車に使う
    public void SetBomb()
    {
        // bomb_capacity has no default, so unless it is set, childCount 0 >= 0 stops every call.
        if (bomb_parent.transform.childCount >= bomb_capacity) { return; }
        bm.PlaySE(8);
        
        // The bomb is dropped at the tank's own position, not at the muzzle.
        GameObject bombObj = Instantiate(bomb, transform.position, Quaternion.identity);
        bombObj.transform.parent = bomb_parent.transform;
    }

    public virtual void Burst()
    {
        bm.PlaySE(3);
        // 爆破エフェクト
        GameObject effect = Instantiate((GameObject)Resources.Load("Prefabs/Particles/BigExplosion"), transform.position + new Vector3(0, 2f, 0), Quaternion.identity);
        Destroy(effect, 2.0f);
        // 発射弾の子オブジェクトを切り離す
        foreach (Transform child in shot_parent.transform.Cast<Transform>().ToArray()){
            // Detaching lets shots still in flight outlive the parent destroyed below, since
            // destroying it would take its children with it. The loop walks a copy: detaching
            // from the transform being walked would skip the next child.
            child.parent = null;
        }
        // 爆弾の子オブジェクトを切り離す
        if (bomb_capacity > 0) {
            foreach (Transform child in bomb_parent.transform.Cast<Transform>().ToArray())
            {
                child.parent = null;
            }
        }
        // 親オブジェクトを消す
        Destroy(transform.parent.gameObject);
    }

    // ランチャー・弾で使用: 発射時や反射時の砲口のコライダー内へめり込み確認(めり込んでたらtrue）
    public bool CheckInsideCollider(Vector3 origin)
    {
        // A zero-radius sphere returns the colliders that contain the point itself.
        Collider[] colliders = Physics.OverlapSphere(origin, 0.0f);
        // Key:Colliders...発射/反射座標とコライダーが重なったコライダー達
        if (colliders.Length == 0) { return false; }     // コライダーとの重なりなし＝内部ではないと判断
        foreach(Collider collider in colliders)
        {
            // One non-Hole collider is enough: a point inside both a Hole and a wall returns true,
            // while a point inside only Holes returns false.
            if (!collider.gameObject.CompareTag("Hole"))    // タグが「Hole」以外のコライダーと重なっていたら内部と判断
            {
                return true;
            }
        }
        return false;
    }

    public void LookDirection(GameObject obj, Vector3 target) 
    {
        // For example, an object at height 1 aimed at (5, 0, 5) looks at (5, 1, 5), so it turns
        // only around the vertical axis.
        target.y = obj.transform.position.y; //注視方向のy軸を自身の位置と同じに
        obj.transform.LookAt(target);    //引数の方向に前方ベクトル（Ｚ軸）を向ける
    }
}
