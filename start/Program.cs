using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using UnityEngine;

/// <summary>
/// Starts the program: points its settings at the backend, registers the scenes, loads the first one and
/// runs the frame loop, taking the headset's commands from standard input.
/// Arguments: [--server http://127.0.0.1:5080] [--data DIR (persistent data and cache)] [--assets DIR (StreamingAssets)]
/// [--bundled] [--scene NAME (e.g. LoginScene, behind the store check)]
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string server = "http://127.0.0.1:5080";
        string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "vrplayer");
        string assets = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StreamingAssets");
        string entry = World.ENTRY;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--server") server = args[++i];
            else if (args[i] == "--data") data = args[++i];
            else if (args[i] == "--assets") assets = args[++i];
            else if (args[i] == "--bundled") entry = World.BUNDLED_ENTRY;
            else if (args[i] == "--scene") entry = args[++i];
        }
        Configure(assets, data, server);
        World.Register();
        Host.LoadScene(entry);

        var commands = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                commands.Add(line);
            }
            commands.CompleteAdding();
        }) { IsBackground = true }.Start();

        while (!Host.QuitRequested)
        {
            Host.RunFrames(1);
            if (commands.TryTake(out string command) && !Headset.Run(command))
            {
                break;
            }
            if (commands.IsCompleted)
            {
                break;
            }
        }
        return 0;
    }

    /// <summary>Sets the app's folders and writes the settings that point it at the backend.</summary>
    public static void Configure(string assetsDir, string dataDir, string server)
    {
        Application.streamingAssetsPath = assetsDir;
        Application.persistentDataPath = Path.Combine(dataDir, "persistent");
        Application.temporaryCachePath = Path.Combine(dataDir, "cache");
        Directory.CreateDirectory(Application.persistentDataPath);
        Directory.CreateDirectory(Application.temporaryCachePath);
        File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "settings.json"),
            "{\"liveUrl\":\"" + server + "/api\",\"testUrl\":\"" + server + "/test/api\"}");
    }
}
