using System;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// One run of the program for a test: a fresh stand-in server on a free loopback port, fresh folders, the start's
/// scenes registered and the first scene loaded; disposing it resets the engine and stops the server.
/// </summary>
public sealed class App : IDisposable
{
    public static readonly string Base = AppDomain.CurrentDomain.BaseDirectory;

    public readonly StandInServer Server = new StandInServer();
    public readonly string Dir = Path.Combine(Path.GetTempPath(), "vrplayer-test-" + Guid.NewGuid().ToString("N"));

    public App(string scene = "LoginScene")
    {
        Host.Reset();
        Host.RealTime = true;
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Server.Start(0, Path.Combine(Base, "data"));
        CopyFolder(Path.Combine(Base, "StreamingAssets"), Path.Combine(Dir, "StreamingAssets"));
        Program.Configure(Path.Combine(Dir, "StreamingAssets"), Dir, Server.Url);
        World.Register();
        if (scene != null)
        {
            Host.LoadScene(scene);
            Host.RunFrames(3);
        }
    }

    /// <summary>Runs frames until the condition holds; fails the test after the given seconds.</summary>
    public void Until(Func<bool> condition, float seconds = 15, string what = "condition")
    {
        if (!Host.RunUntil(condition, seconds))
        {
            throw new TimeoutException("timed out waiting for " + what);
        }
    }

    /// <summary>Headset commands, one a line.</summary>
    public void Do(params string[] commands)
    {
        foreach (string command in commands)
        {
            Headset.Run(command);
        }
    }

    /// <summary>Types text on the shown VR keyboard, key by key.</summary>
    public void Type(string text)
    {
        foreach (char c in text)
        {
            Do("key " + c);
        }
    }

    /// <summary>Signs in through the LoginScene form and waits for the scenario lists.</summary>
    public void SignIn(string email, string password)
    {
        Do("click EmailBlock");
        Type(email);
        Do("click PasswordBlock");
        Type(password);
        Do("click Login Button");
        Until(() => GameObject.Find("ScenariosPage") != null, 15, "the scenario lists");
        Host.RunSeconds(1);
    }

    /// <summary>The text shown by the named object (a TextMeshPro label, a legacy Text or an input field).</summary>
    public static string TextOf(string name)
    {
        GameObject go = Headset.Find(name);
        var tmp = go.GetComponent<TMPro.TMP_Text>();
        if (tmp != null) return tmp.text;
        var text = go.GetComponent<UnityEngine.UI.Text>();
        if (text != null) return text.text;
        return go.GetComponentInChildren<TMPro.TMP_InputField>().text;
    }

    public void Dispose()
    {
        Host.Reset();
        Server.Stop();
        Oculus.Platform.Entitlements.SetEntitled(false);
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        try { Directory.Delete(Dir, true); } catch (IOException) { }
    }

    static void CopyFolder(string from, string to)
    {
        foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            string target = Path.Combine(to, file.Substring(from.Length + 1));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target, true);
        }
    }
}
