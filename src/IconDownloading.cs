/*
 * Plays an endless loading animation each time the object is enabled. Existing tweens are killed
 * and the transforms reset first, so every enable restarts the animation from the same state. The
 * eyes swing to 120° and back every 0.5 s.
 */
using UnityEngine;
using DG.Tweening;

public class IconDownloading : MonoBehaviour
{
    [SerializeField] private Transform[] tfEyes;
    [SerializeField] private Transform[] tfBooks;

    private void OnEnable()
    {
        foreach (Transform tfEye in tfEyes)
        {
            tfEye.DOKill();
            tfEye.localEulerAngles = Vector3.zero;
        }

        foreach (Transform tfBook in tfBooks)
        {
            tfBook.DOKill();
            tfBook.GetComponent<RectTransform>().DOKill();
            tfBook.GetComponent<RectTransform>().localPosition = new Vector3(0, 60, 0);
            tfBook.localScale = Vector3.one;
        }

        foreach (Transform tfEye in tfEyes)
        {
            tfEye.DOLocalRotate(new Vector3(0f, 0f, 120f), 0.5f).SetLoops(-1, LoopType.Yoyo);
        }

        // Each book repeatedly moves from y 60 to -10 and shrinks to 0.3 scale over 1 s. Each book
        // starts 0.3 s later than the one before it.
        int index = 0;
        foreach (Transform tfBook in tfBooks)
        {
            tfBook.GetComponent<RectTransform>().DOLocalMove(new Vector3(0, -10f, 0), 1f).SetLoops(-1, LoopType.Restart).SetDelay(0.3f * index);
            tfBook.DOScale(Vector3.one * 0.3f, 1f).SetLoops(-1, LoopType.Restart).SetDelay(0.3f * index);
            ++index;
        }
    }
}
