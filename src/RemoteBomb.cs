using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RemoteBomb : Bomb
{
    void FixedUpdate()
    {
        if(!bm.ongoing) Destroy(this.gameObject);
    }

    // A key press shows in one frame's Update; a frame may run no fixed step or several. While the
    // battle is paused or decided, a press does nothing.
    void Update()
    {
        // 設置してから押せるまでに少し時間差を設けないと、
        // 設置した瞬間にスペースバーの入力応答が上手くいかない
        if(bm.ongoing && Input.GetKeyDown(KeyCode.Space))
        {
            // Each Space press starts its own wait, and Burst follows 0.1 s later.
            StartCoroutine(Wait());
        }
    }

    // 起爆までタメを作る
    IEnumerator Wait()
    {
        yield return new WaitForSeconds(0.1f);
        Burst();
    }
}
