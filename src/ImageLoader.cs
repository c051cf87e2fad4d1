/*
 * Downloads an image from a URL into the sibling Image as a sprite, owns the created texture and
 * releases it before each new load. GetCoverImg clears the old image and starts the download
 * coroutine, DestroyCoverImg cancels and frees it, and ReloadCoverImg starts a load only when
 * nothing is loading or loaded.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ImageLoader : MonoBehaviour
{
    public bool bIsLoading;
    public bool bIsCompleteImage;

    private Coroutine coLoading;
    private Texture2D texture;

    public void GetCoverImg(string url, float scale = 1f, Action onDone = null)
    {
        DestroyCoverImg();
        if (string.IsNullOrEmpty(url)) return;

        bIsLoading = true;
        coLoading = StartCoroutine(CoGetCoverImg(url, scale, onDone));
    }

    IEnumerator CoGetCoverImg(string url, float scale, Action onDone)
    {
        using (UnityWebRequest www = UnityWebRequest.Get(url))
        {
            yield return www.SendWebRequest();

            bIsLoading = false;
            // On failure both flags stay false and onDone is never called, which lets
            // ReloadCoverImg try again.
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log("ImageLoader error " + url + " " + www.error);
                yield break;
            }

            texture = new Texture2D(2, 2);
            texture.LoadImage(www.downloadHandler.data);
            // Pixels per unit is 100 × scale, so scale 2 gives 200 and a sprite half as large in
            // world units.
            GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100f * scale);
            bIsCompleteImage = true;
        }
        if (onDone != null) onDone();
    }

    public void DestroyCoverImg()
    {
        if (coLoading != null) StopCoroutine(coLoading);
        coLoading = null;
        bIsLoading = false;
        bIsCompleteImage = false;

        GetComponent<Image>().sprite = null;
        if (texture != null) Destroy(texture);
        texture = null;
    }

    public void ReloadCoverImg(string url)
    {
        if (bIsLoading || bIsCompleteImage) return;
        GetCoverImg(url);
    }
}
