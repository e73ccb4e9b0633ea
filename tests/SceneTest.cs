using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

// The stand-in's state is global, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts afresh on the example's scenes and drives them as a person would.
/// </summary>
public abstract class SceneTest
{
    protected SceneTest()
    {
        Engine.Reset();
        Random.InitState(1);
        Scenes.Register();
    }

    /// <summary>
    /// The Game scene as a person reaches it: the menu, then Play. Its scripts have not started yet.
    /// </summary>
    protected static void StartGame()
    {
        Scenes.Menu();
        Find<MenuManager>().PlayPressed();
        Engine.Frame();
    }

    protected static T Find<T>() where T : Object => Object.FindObjectsByType<T>(FindObjectsSortMode.None)[0];

    protected static GameObject Named(string name) => Engine.Objects().First(o => o.name == name);

    protected static void Key(string key, bool down) => Keyboard.current[key].isPressed = down;

    /// <summary>
    /// What the scripts print (Debug lines, sounds) while the action runs.
    /// </summary>
    protected static string Output(Action action)
    {
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    protected static string Run(int frames) => Output(() => Engine.Frame(frames));

    protected static T Field<T>(object target, string name) =>
        (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
}
