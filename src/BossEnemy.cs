/*
 * A boss variant of the enemy tank. Each physics step it restarts a search when none is running:
 * while tracking, the directional search aims at the player's position, and otherwise at the
 * barrel's heading. It also counts down the shot cooldown, starts interception at search level 3
 * or more, turns the tracking mark, and finally calls RandomMove.
 */
using UnityEngine;

public class BossEnemy : AlternativeEnemy
{
    // ボスキャラのクラス
    private void FixedUpdate()
    {
        if(searchTime == 0f && !intercepting)
        {
            if (capturing)
            {
                if (tracking)
                {
                    cor = StartCoroutine(DirectionalSearch(player.position));
                }
                else
                {
                    cor = StartCoroutine(DirectionalSearch(barrel.transform.position + barrel.transform.forward));
                }
            }
            else
            {
                cor = StartCoroutine(RandomSearch());
            }

        }

        if(shot_interval > 0f)
        {
            shot_interval -= Time.deltaTime;
        }

        // 迎撃中でなく、索敵レベルが3以上なら迎撃を開始する
        if(!intercepting && search_level >= 3)
        {
            StartCoroutine(Intercept());
        }

        if (tracking)
        {
            //追跡中はロックオンマークをプレイヤーに追従させる
            if (GameManager.firstPersonMode)
            {
                tracking_mark.rectTransform.LookAt(p_barrel.position);
            }
            else
            {
                // In the overhead view the mark is tilted 50 degrees about X, the same pitch
                // CameraManager gives the overhead camera.
                tracking_mark.rectTransform.rotation = Quaternion.Euler(new Vector3(50, 0, 0));
            }
        }

        RandomMove();
    }
}
