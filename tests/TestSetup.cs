using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in keeps its objects and the game keeps its singletons in statics, so tests
// run one at a time, each starting as a new process would.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Fresh
{
    // A new process: the engine emptied and every static of the game's and the engine's assemblies
    // back to its initial value (static constructors run again).
    public static void Process()
    {
        EngineHost.Reset();
        foreach (Type t in typeof(GlobalConfig).Assembly.GetTypes().Concat(typeof(GameObject).Assembly.GetTypes()))
        {
            if (t.ContainsGenericParameters) continue;
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.IsLiteral) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
            if (t.TypeInitializer != null) t.TypeInitializer.Invoke(null, null);
        }
        // One seed for the engine's Random, so that a test plays the same game every run.
        typeof(UnityEngine.Random).GetField("s_Rng", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, new System.Random(1));
    }

    // The game started as the player starts it, on a new data folder (or the given one).
    public static string Boot(string data = null, string server = "http://127.0.0.1:9")
    {
        Process();
        data = data ?? Path.Combine(Path.GetTempPath(), "block-puzzle-tests", Path.GetRandomFileName());
        Program.Boot(data, server);
        UntilLaunched();
        return data;
    }

    // The tutorial done and a Training best at Conf.xml's untilScore, which opens the intro's Play.
    public static void ChallengeOpen()
    {
        GlobalConfig.GetInstance().DoneTutorial();
        PlayerSettings.GetInstance().BestScoreTraining = 3000;
        MainPanelScript.Instance.PlayGuide.ChkEnableChallengeMode();
    }

    // The game downloads on threads of its own, in real time: frames run until the intro is open.
    public static void UntilLaunched()
    {
        var until = DateTime.Now.AddSeconds(30);
        while ((IntroScript.Instance == null || !IntroScript.Instance.IsLaunched) && DateTime.Now < until) EngineHost.Frame();
    }
}
