/*
 * An enemy tank with two shot prefabs that decides, shot by shot, which one to fire. SetMember
 * fills the references and bounce counts that the coroutines and Shoot read later. RandomSearch
 * and DirectionalSearch turn the barrel and call CountReflection, which uses the recursive
 * CheckRay to find how many wall bounces reach the player; that count picks which shot Shoot may
 * use. Intercept fires at a nearby shot that is heading for an enemy. Each caller sets the shared
 * muzzle_pos before calling Shoot, and reflectionCount is built up by CheckRay and reset by
 * CountReflection.
 */
using System.Collections;
using UnityEngine;

public class AlternativeEnemy : MoveEnemy
{
    [SerializeField]
    protected GameObject second_shot;
    [SerializeField]
    protected float attack_rate;
    /// <summary>
    /// Bounce count of second_shot, copied from its Shot component in SetMember.
    /// </summary>
    protected int second_reflection;
    /// <summary>
    /// The larger of the two bounce counts, so a search traces far enough for either shot; with 1
    /// and 3 it is 3.
    /// </summary>
    protected int biggerReflection;
    /// <summary>
    /// Bounces counted by CheckRay during one trace; CountReflection reads it and sets it back to
    /// zero.
    /// </summary>
    protected int reflectionCount;
    /// <summary>
    /// Fills the fields that the search coroutines, Intercept and Shoot read, so it has to run
    /// before they do.
    /// </summary>
    public override void SetMember()
    {
        rb = GetComponent<Rigidbody>();
        nma = GetComponent<UnityEngine.AI.NavMeshAgent>();
        nma.speed = speed;
        barrel = transform.Find("barrel").gameObject;
        caterpillar = transform.Find("caterpillar").gameObject;
        Transform parent = transform.parent;
        shot_parent = parent.Find("shot_parent").gameObject;
        bomb_parent = parent.Find("bomb_parent").gameObject;
        // 弾丸
        reflection = shot.GetComponent<Shot>().reflectionCount;
        bm = GameObject.Find("BattleManager").GetComponent<BattleManager>();
        second_reflection = second_shot.GetComponent<Shot>().reflectionCount;
        // The searches trace with this limit, so a path is found if either shot could follow it.
        biggerReflection = reflection > second_reflection ? reflection : second_reflection;
        // Shoot fires only while shot_interval is at most zero, so starting at the full interval
        // holds back an immediate shot.
        shot_interval = shot_intervalTime;
        shot_speed = shot.GetComponent<Shot>().speed;
        tracking_mark.enabled = false;
        // 各座標
        player = GameObject.Find("Player").transform.Find("body");
        p_barrel = player.Find("barrel");
        // A zero vector means no first destination was set; its x and y become world x and z.
        if (firstDestination != Vector2.zero)
        {
            SetReachableDestination(new Vector3(firstDestination.x, 0.0f, firstDestination.y));
        }
        // When both ranges are left at zero, the range is taken from the arena's edge objects and
        // pulled 5 units inward, so a Left edge at x = -20 gives a minimum x of -15.
        if (min_moveRange == Vector2.zero && max_moveRange == Vector2.zero)
        {
            min_moveRange = new Vector2(GameObject.Find("Left").transform.localPosition.x + 5.0f, GameObject.Find("Bottom").transform.localPosition.z + 5.0f);
            max_moveRange = new Vector2(GameObject.Find("Right").transform.localPosition.x - 5.0f, GameObject.Find("Top").transform.localPosition.z - 5.0f);
        }
    }
    // 探索・捕捉
    public override IEnumerator RandomSearch()
    {
        // Each random search lasts between 1.5 and 2.5 seconds.
        searchTime = Random.Range(1.5f, 2.5f);
        // The integer Random.Range excludes its maximum, so n is 0, 1 or 2: the turn direction is
        // kept one time in three and reversed otherwise, and the reversal stays in the field for
        // later searches.
        int n = Random.Range(0, 3);
        barrel_rotate_speed = n == 0 ? barrel_rotate_speed : barrel_rotate_speed * (-1);
        while (searchTime > 0)
        {
            barrel.transform.Rotate(0.0f, barrel_rotate_speed, 0.0f);
            // The muzzle point is 2 units above the barrel and 4 units along its forward
            // direction.
            muzzle_pos = barrel.transform.position + new Vector3(0.0f, 2.0f, 0.0f) + barrel.transform.forward * 4.0f;
            int path = CountReflection(muzzle_pos, barrel.transform.forward, biggerReflection, "Player");
            if (path >= 0)
            {
                // Random.value lies in 0 to 1, so attack_rate is the chance of the first shot when
                // both can reach, 1.0 always gives the first shot, and -1.0 always gives
                // second_shot.
                if (reflection >= path && second_reflection >= path)
                {
                    Shoot(attack_rate);
                }
                else if (reflection >= path)
                {
                    Shoot(1.0f);
                }
                else
                {
                    Shoot(-1.0f);
                }
                // From search level 1 upward, a found path locks the enemy on and ends the search
                // at once.
                if (search_level >= 1)
                {
                    capturing = true;
                    searchTime = 0.0f;
                    yield break;
                }
            }
            searchTime -= Time.deltaTime;
            yield return new WaitForSeconds(0.01f);
        }
        searchTime = 0.0f;
    }
    public override IEnumerator DirectionalSearch(Vector3 target)
    {
        searchTime = 1.0f;
        // The barrel is first pointed at the target so the sweep centres on it.
        LookDirection(barrel, target);
        // 100 steps: 25 one way, 50 back and 25 forward again, so the barrel swings to both sides
        // of the target and ends facing it.
        for (int i = 0; i < 100; i++)
        {
            if (i < 25 || i >= 75)
            {
                barrel.transform.Rotate(0.0f, barrel_rotate_speed * 1.2f, 0.0f);
            }
            else
            {
                barrel.transform.Rotate(0.0f, barrel_rotate_speed * -1.2f, 0.0f);
            }
            muzzle_pos = barrel.transform.position + new Vector3(0.0f, 2.0f, 0.0f) + barrel.transform.forward * 4.0f;
            int path = CountReflection(muzzle_pos, barrel.transform.forward, biggerReflection, "Player");
            if (path >= 0)
            {
                if (reflection >= path && second_reflection >= path)
                {
                    Shoot(attack_rate);
                }
                else if (reflection >= path)
                {
                    Shoot(1.0f);
                }
                else
                {
                    Shoot(-1.0f);
                }
                // Only level 2 and above end early; capturing is then left as it was instead of
                // being cleared below.
                if (search_level >= 2)
                {
                    searchTime = 0.0f;
                    yield break;
                }
            }
            yield return new WaitForSeconds(0.01f);
        }
        capturing = false;
        searchTime = 0.0f;
    }
    // 索敵（Recursive Casting）
    public override bool CheckRay(Vector3 origin, Vector3 direction, int reflection, string tag)
    {
        // A sphere of radius 0.4 is cast instead of a thin ray, so a path that only just clears a
        // wall edge counts as blocked.
        if (Physics.SphereCast(origin, 0.4f, direction, out hit))
        {
            if (hit.collider.gameObject.CompareTag(tag))
            {
                return true;
            }
            else if (hit.collider.gameObject.CompareTag("Wall") || hit.collider.gameObject.CompareTag("BreakableWall"))
            {
                // A wall hit continues only while bounces are left; anything else hit, or nothing
                // at all, gives false.
                if (reflection > 0)
                {
                    reflectionCount++;
                    Vector3 normal = hit.normal;
                    // This mirrors the direction about the wall normal: moving (1,0,0) into a wall
                    // with normal (-1,0,0) gives 2·(-1,0,0)·1 + (1,0,0) = (-1,0,0).
                    Vector3 newDir = 2 * normal * Vector3.Dot(normal, -direction) + direction;
                    return CheckRay(hit.point, newDir, reflection - 1, tag);
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }
    // 反射回数取得
    public int CountReflection(Vector3 origin, Vector3 direction, int reflection, string tag)
    {
        // Returns the number of bounces on a path that reaches the tag, or -1 when there is none;
        // a direct hit gives 0.
        int count;
        if (CheckRay(origin, direction, reflection, tag))
        {
            count = reflectionCount;
        }
        else
        {
            count = -1;
        }
        // Resetting on both outcomes means each trace counts from zero.
        reflectionCount = 0;
        return count;
    }
    // 迎撃
    public override IEnumerator Intercept()
    {
        intercepting = true;
        // 迎撃対象探索
        // The search radius grows with search_level: level 2 covers 7 units.
        RaycastHit[] threatAll = Physics.SphereCastAll(transform.position, search_level * 3.5f, Vector3.up);
        foreach (RaycastHit th in threatAll)
        {
            if (th.collider.gameObject.CompareTag("Shot"))
            {
                Transform threat = th.transform;
                // With zero bounces allowed, this checks only whether the shot's straight path
                // hits something tagged Enemy.
                if (CheckRay(threat.position, threat.forward, 0, "Enemy"))
                {
                    // 迎撃開始
                    if (cor != null)
                    {
                        StopCoroutine(cor);
                    }
                    Vector3 pos = threat.position;
                    pos.y = barrel.transform.position.y;
                    Vector3 vel = threat.forward * threat.gameObject.GetComponent<Shot>().speed * 0.3f;
                    float dist = Vector3.Distance(pos, barrel.transform.position);
                    // The aim point leads the threat: with shot speed 10, distance 12 and
                    // shot_speed 12, vel is 3 along its forward and the lead is 3 × 12 / 12 × 0.3
                    // = 0.9 units.
                    Vector3 destination = pos + vel * dist / shot_speed * 0.3f;
                    LookDirection(barrel, destination);
                    // Clearing the interval lets the intercept shot skip the cooldown check in
                    // Shoot.
                    shot_interval = 0.0f;
                    muzzle_pos = barrel.transform.position + new Vector3(0.0f, 2.0f, 0.0f) + barrel.transform.forward * 4.0f;
                    Shoot(1.0f);
                    // Higher levels recover faster: level 2 waits 0.6 seconds.
                    yield return new WaitForSeconds(0.8f - search_level * 0.1f);
                    searchTime = 0.0f;
                    intercepting = false;
                    // Only the first matching threat is dealt with.
                    yield break;
                }
            }
        }
        intercepting = false;
    }
    // 射撃
    public void Shoot(float rate)
    {
        // Shots are parented under shot_parent, so its child count is the number of live shots
        // held against shot_capacity.
        if (shot_parent.transform.childCount < shot_capacity && !CheckInsideCollider(muzzle_pos) && shot_interval <= 0.0f)
        {
            bm.PlaySE(5);
            GameObject shotObj;
            // Callers pass a probability; values of 1 or more always pick shot, and negative
            // values always pick second_shot.
            if (Random.value <= rate)
            {
                shotObj = Instantiate(shot, muzzle_pos, barrel.transform.rotation);
            }
            else
            {
                shotObj = Instantiate(second_shot, muzzle_pos, barrel.transform.rotation);
            }
            shotObj.transform.parent = shot_parent.transform;
            GameObject muzzleflashObj = Instantiate(muzzleFlash, muzzle_pos, Quaternion.identity);
            Destroy(muzzleflashObj, 2.0f);
            shot_interval = shot_intervalTime;
        }
    }
}
