using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Services
{
    /// <summary>
    /// Puts a scenario's thumbnail on an Image.
    /// </summary>
    public static class ThumbnailService
    {
        /// <summary>
        /// Fetches the picture from a URL or a local file path and shows it on image; on a
        /// failure the image keeps what it showed.
        /// </summary>
        public static IEnumerator SetThumbnail(string pathOrUrl, Image image)
        {
            if (string.IsNullOrEmpty(pathOrUrl))
            {
                yield break;
            }
            string url = pathOrUrl.Contains("://") ? pathOrUrl : "file://" + pathOrUrl;
            UnityWebRequest request = UnityWebRequest.Get(url);
            yield return request.SendWebRequest();
            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.Log("Thumbnail not loaded: " + pathOrUrl + " " + request.error);
                yield break;
            }
            if (image == null)
            {
                yield break;
            }
            Texture2D texture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
            texture.LoadImage(request.downloadHandler.data);
            image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }
    }
}
