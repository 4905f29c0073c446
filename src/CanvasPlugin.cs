using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

#if UNITY_ANDROID
using System.Threading;


public static class CanvasPlugin
{
    private static Thread drawThread = null;

    private enum RENDER_TYPE
    {
        QUESTION,
        TEXT,
        TIMER
    }

    private struct DrawThreadParams : IDisposable 
    {
        public DrawThreadParams(RENDER_TYPE type, string json, System.Action<string, byte[], byte[][]> onDone)
        {
            this.type = type;
            this.json = json;
            this.onDone = onDone;

            // this seems to be necessary as only one can instantiated at a time, but seems to actually hold up threads??
            // So now this must be instantiated on the Android Thread.
            this.canvas = new AndroidJavaClass("com.obbedex.canvaslib.CanvasLib");
            this.unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        }

        public RENDER_TYPE type;
        public string json;
        public System.Action<string, byte[], byte[][]> onDone;

        public AndroidJavaClass canvas;
        public AndroidJavaClass unityPlayer;

        public void Dispose()
        {
            this.canvas.Dispose();
            this.unityPlayer.Dispose();
        }
    }

    static void DrawThread(object p)
    {
        DrawThreadParams param = (DrawThreadParams)p;

        if (param.type == CanvasPlugin.RENDER_TYPE.QUESTION)
        {
            AndroidJNI.AttachCurrentThread();

            AndroidJavaClass canvas = param.canvas;
            AndroidJavaClass unityPlayer = param.unityPlayer;
            AndroidJavaObject context = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity").Call<AndroidJavaObject>("getApplicationContext");
            AndroidJavaObject jo = canvas.CallStatic<AndroidJavaObject>("DrawQuestion", context, param.json);
            byte[] bytes = jo.Get<byte[]>("image");
            AndroidJavaObject[] choices = jo.Get<AndroidJavaObject[]>("choices");
            var choicebytes = new byte[choices.Length][];
            for (int i = 0; i < choices.Length; i++)
            {
                var o = choices[i];
                var ardata = AndroidJNIHelper.ConvertFromJNIArray<byte[]>(o.GetRawObject());
                choicebytes[i] = ardata;
            }
            string responseJson = jo.Get<string>("json");
            Debug.Log(jo);

            param.onDone(responseJson, bytes, choicebytes);            
            return;
        }
        else if (param.type == CanvasPlugin.RENDER_TYPE.TEXT)
        {
            AndroidJNI.AttachCurrentThread();

            AndroidJavaClass canvas = param.canvas;
            AndroidJavaClass unityPlayer = param.unityPlayer;
            AndroidJavaObject context = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity").Call<AndroidJavaObject>("getApplicationContext");
            AndroidJavaObject jo = canvas.CallStatic<AndroidJavaObject>("DrawText", context, param.json);
            byte[] bytes = jo.Get<byte[]>("image");

            string responseJson = jo.Get<string>("json");
            Debug.Log(bytes.Length);

            param.onDone(responseJson, bytes, null);
            return;
        }
        else
        {
            AndroidJNI.AttachCurrentThread();

            AndroidJavaClass canvas = param.canvas;
            AndroidJavaClass unityPlayer = param.unityPlayer;
            AndroidJavaObject context = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity").Call<AndroidJavaObject>("getApplicationContext");
            AndroidJavaObject jo = canvas.CallStatic<AndroidJavaObject>("DrawTimer", context, param.json);
            byte[] bytes = jo.Get<byte[]>("image");

            string responseJson = jo.Get<string>("json");
            Debug.Log(bytes.Length);

            param.onDone(responseJson, bytes, null);
            return;
        }
    }

    private static System.Collections.IEnumerator DoDrawAsync(RENDER_TYPE renderType, string questionJson, System.Action<string, byte[], byte[][]> callBack)
    {
        while (drawThread != null)
        {
            yield return new WaitForSeconds(1/30.0f);
        }
        drawThread = new Thread(DrawThread);

        string jsonResponse = "";
        byte[] imageBytesResponse = null;
        byte[][] choiceBytesResponse = null;
        using (var dp = new DrawThreadParams(renderType, questionJson, (json, bytes, choicebytes) =>
        {
            jsonResponse = json;
            imageBytesResponse = bytes;
            choiceBytesResponse = choicebytes;
        }))
        {
            drawThread.Start(dp);
            while (drawThread.IsAlive)
            {
                yield return new WaitForSeconds(1/30.0f);
            }
        }

        drawThread = null;

        callBack(jsonResponse, imageBytesResponse, choiceBytesResponse);
    }

    public static void drawQuestion(string questionJson, System.Action<string, byte[], byte[][]> callback)
    {
        AsyncUtil.StartMyCoroutine(DoDrawAsync(CanvasPlugin.RENDER_TYPE.QUESTION, questionJson, callback));
        return;
    }

    public static void drawText(string textJson, System.Action<string, byte[]> callback)
    {
        AsyncUtil.StartMyCoroutine(DoDrawAsync(CanvasPlugin.RENDER_TYPE.TEXT, textJson, (json, bytes, choicebytes) => { callback(json, bytes); }));
        return;
    }

    public static void drawTimer(string textJson, System.Action<string, byte[]> callback)
    {
        AsyncUtil.StartMyCoroutine(DoDrawAsync(CanvasPlugin.RENDER_TYPE.TIMER, textJson, (json, bytes, choicebytes) => { callback(json, bytes); }));
        return;
    }
}

#else

public static class CanvasPlugin
{
    public static void drawQuestion(string questionJson, Action<string, byte[], byte[][]> callback)
    {
        Debug.LogError("AN ERROR: Calling drawQuestion not for a Android platform");
        return;
    }

    public static void drawText(string textJson, Action<string, byte[]> callback)
    {
        Debug.LogError("AN ERROR: Calling drawText not for a Android platform");
        return;
    }

    public static void drawTimer(string textJson, Action<string, byte[]> callback)
    {
        Debug.LogError("AN ERROR: Calling drawTimer not for a Android platform");
        return;
    }
}

#endif
