/*
 * Hides its object on Start, shows it after delayTime seconds, then destroys it destroyTime
 * seconds later if destroyTime is positive.
 */
using UnityEngine;

public class SM_DestroyThisTimedCS : MonoBehaviour
{
    public float destroyTime;
    public float delayTime;

    void Start () {
        gameObject.SetActive(false);
        Invoke("ShowMe", delayTime);
    }

    void ShowMe(){
        gameObject.SetActive(true);
        if (destroyTime > 0) {
            Destroy (gameObject, destroyTime);
        }
    }
}
