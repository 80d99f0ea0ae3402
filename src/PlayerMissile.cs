/*
 * A homing missile that chases the nearest enemy body instead of the player. Each fixed step it
 * rescans the children of the Enemies object, turns by inductionAccuracy degrees toward the
 * nearest one within searchRange, bursts closer than 6 units and moves forward.
 */
using UnityEngine;

public class PlayerMissile : Missile
{
    protected GameObject enemies;
    protected Vector3 enemy_pos;

    void Start()
    {
        bm = GameObject.Find("BattleManager").GetComponent<BattleManager>();
        enemies = GameObject.Find("Enemies");
    }

    void FixedUpdate()
    {
        if(!bm.ongoing) { Destroy(this.gameObject); return; }
        // 近い敵を探す
        SearchNearestEnemy();
        // 敵との距離が探知距離以内だったら
        if(distance < searchRange)
        {
            // その敵の方向へ回転
            this.transform.Rotate(0, inductionAccuracy * JudgeLR(enemy_pos), 0);
        }
        // 敵との距離が6以下だったら爆発
        if(distance < 6.0f) Burst();
        // 前進
        this.transform.Translate(0, 0, 0.3f * speed);
    }

    // 一番近い敵にミサイルを向ける
    public void SearchNearestEnemy()
    {
        // A distance of 0 marks "none found yet". With no enemies, distance stays 0, which is
        // below 6, so the missile bursts on the same step. Each child must have a body child.
        float nearest_distance = 0;
        Vector3 nearest_pos = Vector3.zero;
        foreach(Transform child in enemies.transform){
            Transform body = child.Find("body");
            float distance = Vector3.Distance(body.position, this.transform.position);
            if(nearest_distance == 0 || distance < nearest_distance)
            {
                nearest_distance = distance;
                nearest_pos = body.position;
            }
        }
        distance = nearest_distance;
        enemy_pos = nearest_pos;
    }
}
