/*
 * Round-trips objects through files as JSON with Json.NET. Saving writes indented JSON and
 * overwrites the file. Loading throws on a missing file or invalid JSON.
 */
using System;
using Newtonsoft.Json;
using System.IO;

public static class ObjectSerializer
{
    public static T LoadObject<T>(string filePath)
    {
        string jsonContent = File.ReadAllText(filePath);
        T loadedObject = JsonConvert.DeserializeObject<T>(jsonContent);
        return loadedObject;
    }
    public static void SaveObject(System.Object obj, string filePath)
    {
        string jsonContent = JsonConvert.SerializeObject(obj, Formatting.Indented);
        File.WriteAllText(filePath, jsonContent);
    }
}
