/*
 * A persistent singleton that runs coroutines for code with no MonoBehaviour of its own. Every
 * static helper goes through control, so an instance must have run Awake before any helper is
 * called. setTimeout wraps a delayed callback in Wait.
 */
using System;
using System.Collections;
using System.IO;
using TinCan;
using TinCan.LRSResponses;
using UnityEngine;

public class AsyncUtil : MonoBehaviour
{
    public static AsyncUtil control;

    void Awake()
    {
        Init();
    }

    void Init()
    {
        // The first instance survives scene loads, and any later copy destroys itself, so control
        // stays unique.
        if (control == null)
        {
            DontDestroyOnLoad(gameObject);
            control = this;
        }
        else if (control != this)
        {
            Destroy(gameObject);
        }
    }

    public IEnumerator Wait(float sec, Action callback)
    {
        yield return new WaitForSeconds(sec);
        callback();
    }

    public static void setTimeout(int ms, Action callback)
    {
        // Converts milliseconds to seconds: 100 ms becomes a 0.1 second wait.
        control.StartCoroutine(control.Wait((float)ms / 1000, callback));
    }
    public static void StartMyCoroutine(IEnumerator routine)
    {
        control.StartCoroutine(routine);
    }

    public static void AsyncSaveStatement(RemoteLRS lrs, Statement stmt, Action<StatementLRSResponse> callback)
    {
        control.StartCoroutine(lrs.SaveStatement(stmt, callback));
    }

    public async static void AsyncFileRead(string filename, Action<byte[]> callback)
    {
        byte[] result;

        using (FileStream SourceStream = File.OpenRead(filename))
        {
            result = new byte[SourceStream.Length];
            await SourceStream.ReadAsync(result, 0, (int)SourceStream.Length);
        }

        // Runs after the stream is closed, with a buffer sized to the file's length.
        callback(result);
    }

}
