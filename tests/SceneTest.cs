// Builds the example's scene on a copy of the shipped levels; the tests drive it with the example's commands.
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets a new instance, so the constructor and Dispose give every test its own level
/// folder and scene; the assembly attribute runs tests one at a time because Application.dataPath
/// is static.
/// </summary>
public abstract class SceneTest : IDisposable
{
    protected readonly string levels;

    protected SceneTest()
    {
        string shipped = Path.Combine(AppContext.BaseDirectory, "Levels");
        // A new folder under the temp path for each test, so saves and deletes reach neither the
        // shipped levels nor another test's files.
        Application.dataPath = Path.Combine(Path.GetTempPath(), "sol-" + Guid.NewGuid());
        levels = Path.Combine(Application.dataPath, "Levels");
        foreach (string file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
        {
            // The relative path keeps the difficulty subfolders, such as Easy/Easy 1.lv.
            string copy = Path.Combine(levels, Path.GetRelativePath(shipped, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        // The scene is built last, once the copied levels are in place.
        GameScene.Build();
    }

    public void Dispose()
    {
        Directory.Delete(Application.dataPath, true);
    }

    /// <summary>
    /// Runs the commands in turn, each of which must be carried out without a word.
    /// </summary>
    protected static void Run(params string[] lines)
    {
        foreach (string line in lines) { Assert.Equal("", Commands.Run(line)); }
    }

    protected static T Get<T>(string address) { return Commands.Find(address).GetComponent<T>(); }
    protected static string TextOf(string address) { return Get<Text>(address).text; }
    protected static Enemy[] Enemies() { return Object.FindObjectsOfType<Enemy>(); }
    protected static bool Exists(string name) { return Object.FindObjectsOfType<Transform>().Any(t => t.gameObject.name == name); }
    /// <summary>
    /// Formats like the cost labels: 5000 becomes "5,000 dm" under a culture that groups with
    /// commas.
    /// </summary>
    protected static string Dm(int matter) { return matter.ToString("N0") + " dm"; }

    protected static RoundSetting Read(string path)
    {
        // Level files are read as a RoundSetting serialized with BinaryFormatter.
        using (FileStream file = File.OpenRead(path)) { return (RoundSetting)new BinaryFormatter().Deserialize(file); }
    }
}
