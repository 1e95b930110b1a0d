/*
 * Starts endless drifting, scaling and fading loops on the three Zzz objects shortly after Start.
 * Each object begins a third of a loop after the previous one.
 */
using UnityEngine;
using System.Collections;

public class ZzzAnimation : MonoBehaviour
{
    public GameObject Zzz1;
    public GameObject Zzz2;
    public GameObject Zzz3;
    public Enemy enemy;

    private float loopDuration = 3.6f;

    void Start()
    {
        // The first loop begins 0.2 seconds after Start. The coroutine is started by name, so the
        // same string can stop it.
        Invoke("StartAnimation", 0.2f);
    }
    void StartAnimation()
    {
        StartCoroutine("StartAnimationCoroutine");
    }

    IEnumerator StartAnimationCoroutine()
    {
        int i = 1;
        while (i < 4)
        {
            Debug.Log("Zzzzzz" + i);

            // i runs from 1 to 3 and picks Zzz1, Zzz2 and Zzz3 in turn. Each gets looping
            // 3.6-second tweens that move it by (−0.95, 1.2), scale it and fade it to 0.3.
            GameObject ZzzObject = new GameObject[] { Zzz1, Zzz2, Zzz3 }[i - 1];
            iTween.MoveBy(ZzzObject, iTween.Hash("x", -0.95f, "y", 1.2f, "time", loopDuration, "looptype", iTween.LoopType.loop, "easetype", iTween.EaseType.linear));
            iTween.ScaleTo(ZzzObject, iTween.Hash("scale", new Vector3(1f, 1f, -4f), "time", loopDuration, "looptype", iTween.LoopType.loop, "easetype", iTween.EaseType.linear));
            iTween.FadeTo(ZzzObject, iTween.Hash("amount",0.3f,"time", loopDuration, "looptype", iTween.LoopType.loop, "easetype",iTween.EaseType.easeInQuad));
            // Waiting 1.2 seconds, a third of the loop, spaces the three objects evenly across one
            // cycle.
            yield return new WaitForSeconds(loopDuration/3);
            i++;
        }
        yield return null;
    }
    void Update()
    {

    }
}
