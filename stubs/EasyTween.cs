// Stand-in for the EasyTween asset: no motion is drawn; the animated object is shown or hidden when the
// animation's time is up, and then the end event is raised.
using System;
using System.Collections;
using UnityEngine;

public class EasyTween : MonoBehaviour
{
    public GameObject animatedObject;
    public float duration = 0.5f;
    public Action animationEnd;

    public void OpenCloseObjectAnimation()
    {
        StartCoroutine(Animate());
    }

    IEnumerator Animate()
    {
        yield return new WaitForSeconds(duration);
        animatedObject.SetActive(!animatedObject.activeSelf);
        if (animationEnd != null)
            animationEnd();
    }
}
