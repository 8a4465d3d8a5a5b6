using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as a launch of the app does: every static as at process start, PlayerPrefs
/// read from a file, the scenes of the example registered and the main menu loaded.
/// </summary>
static class App
{
    static string prefsFile;

    /// <summary>A first launch, with empty PlayerPrefs.</summary>
    public static void Start()
    {
        prefsFile = Path.GetTempFileName();
        Launch();
    }

    /// <summary>The next launch: the saved PlayerPrefs stay, everything else starts anew.</summary>
    public static void Restart()
    {
        PlayerPrefs.Save();
        Launch();
    }

    static void Launch()
    {
        EngineHost.LoadScene("");
        foreach (Type type in typeof(Ball).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition && !t.Name.StartsWith("<PrivateImplementation")))
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!field.IsLiteral) field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
            type.TypeInitializer?.Invoke(null, null);
        }
        EngineHost.Echo = false;
        EngineHost.UsePrefs(prefsFile);
        Scenes.Register();
        EngineHost.LoadScene(Scenes.MainMenu);
        EngineHost.Wait(0.2f);
    }

    public static string Scene => EngineHost.ActiveScene;

    public static GameObject Find(string name) => EngineHost.Live.First(o => o.name == name);

    public static T Find<T>(string name) where T : Component => Find(name).GetComponent<T>();

    public static string Text(string name)
    {
        GameObject o = Find(name);
        return o.GetComponent<TextMesh>()?.text ?? o.GetComponent<UnityEngine.UI.Text>().text;
    }

    public static void Tap(params string[] targets)
    {
        foreach (string target in targets) Assert.True(Commands.Tap(target), target + " is not on screen");
    }

    public static void Drag(string target, float dx, float dy) => Assert.True(Commands.Drag(target, dx, dy), target + " is not on screen");

    public static void Wait(float seconds) => EngineHost.Wait(seconds);

    /// <summary>Log lines written since the given count.</summary>
    public static string[] LogSince(int count) => EngineHost.Log.Skip(count).ToArray();

    public static bool Logged(string text) => EngineHost.Log.Any(l => l.Contains(text));
}
