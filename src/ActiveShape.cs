/*
 * Animates a shape with DOTween after init runs the base setup, either spinning it endlessly about
 * its local Y axis or moving the listed transforms back and forth along world Z. The
 * back-and-forth motion is two tweens that each start the other when done, so it never stops.
 */
using DG.Tweening;
using UnityEngine;

public class ActiveShape : Shape
{
    public AnimationType animationType;

  

    public override void init()
    {
        base.init();
        startAnimation();

    }

    public System.Collections.Generic.List<Transform> toGoDownList;
    public System.Collections.Generic.List<Transform> toGoUpList;
    int rotateDir;



    void startAnimation()
    {
        switch (animationType)
        {
            case AnimationType.ROTATE:
                // Random.Range with int bounds returns 0 or 1, so each spin direction is equally
                // likely.
                rotateDir = (Random.Range(0, 2) == 0 ? 1 : -1);
                fullRotation();
                break;
            case AnimationType.UP_DOWN:
                foreach (var item in toGoDownList)
                {
                    downUp(item);
                }

                foreach (var item in toGoUpList)
                {
                    upDown(item);
                }
                break;
            default:
                break;
        }

    }

    void fullRotation()
    {
        Debug.Log("fullRotation : ");

        // FastBeyond360 makes a target 360 degrees away turn fully instead of resolving to no
        // rotation; SetLoops(-1, Restart) repeats each 5.5-second turn forever.
        transform.DOLocalRotate(transform.localEulerAngles + new Vector3(0f, 360f * rotateDir, 0f), 5.5f, RotateMode.FastBeyond360)
        .SetEase(Ease.Linear).SetLoops(-1, LoopType.Restart);

    }



    public void upDown(Transform t)
    {
        // The target is taken from the position at tween start, so each 3-second leg moves 2.5
        // units relative to wherever the transform is then.
        t.transform.DOMove(t.transform.position + new Vector3(0f, 0f, 2.5f), 3f)
        .SetEase(Ease.Linear).OnComplete(delegate { downUp(t); });
    }

    public void downUp(Transform t)
    {
        t.transform.DOMove(t.transform.position - new Vector3(0f, 0f, 2.5f), 3f)
        .SetEase(Ease.Linear).OnComplete(delegate { upDown(t); });

    }

}
