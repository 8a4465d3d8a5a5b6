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

    /// <summary>A match as power choosing starts it after a launch: settings set, the opening
    /// screen pushed, then the Game scene; returns once P1 may shoot.</summary>
    public static Ball StartMatch(bool againstAI, int goalLimit = 2, int turnTime = 20, int level = 2, int[] p1Powers = null, int[] p2Powers = null)
    {
        GameStartSettings.isP1AI = false;
        GameStartSettings.isP2AI = againstAI;
        GameStartSettings.goalLimit = goalLimit;
        GameStartSettings.turnTime = turnTime;
        GameStartSettings.AILevel = level;
        GameStartSettings.p1Powers = p1Powers ?? new int[3];
        GameStartSettings.p2Powers = p2Powers ?? new int[3];
        GeneralData.Scenes.Push("SinglePlayer");
        UnityEngine.SceneManagement.SceneManager.LoadScene("Game");
        Wait(0.1f);
        Ball ball = Find<Ball>("Ball");
        WaitUntil(() => Turn(ball, true));
        return ball;
    }

    /// <summary>Whether the given side may shoot now.</summary>
    public static bool Turn(Ball ball, bool p1) => ball.turnP1 == p1 && Find<Player>(p1 ? "Red1" : "Blue1").playEnabled;

    /// <summary>Passes the turn by running the clock out, as the timer does.</summary>
    public static void Pass(Ball ball, int turns)
    {
        for (int i = 0; i < turns; i++)
        {
            bool next = !ball.turnP1;
            ball.timeUp();
            WaitUntil(() => Turn(ball, next));
        }
    }

    public static void Near(Vector2 expected, Vector2 actual)
    {
        Assert.Equal(expected.x, actual.x, 3);
        Assert.Equal(expected.y, actual.y, 3);
    }

    public static void WaitUntil(Func<bool> condition, float seconds = 15)
    {
        float end = Time.realtimeSinceStartup + seconds;
        while (!condition())
        {
            Assert.True(Time.realtimeSinceStartup < end, "timed out");
            EngineHost.Frame();
        }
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
