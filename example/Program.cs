// Does the engine's part: builds the launcher's scene, calls Start and Update, presses buttons named on standard input.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Scene
{
    // Each argument field=value sets that public string field of the Launcher, as the inspector does.
    public static Launcher Build(params string[] fields)
    {
        GameObject target = new GameObject();
        Launcher launcher = target.AddComponent<Launcher>();
        Player player = target.AddComponent<Player>();
        launcher.Target = player.Target = target;
        launcher.progressBar = new Slider();
        launcher.Kb = new Text();
        launcher.Launcher_Version = new Text();
        launcher.New_Version = Hidden();
        launcher.Button_Games = Hidden();
        launcher.Loading = Hidden().transform;
        foreach (string field in fields)
        {
            string[] pair = field.Split('=', 2);
            typeof(Launcher).GetField(pair[0]).SetValue(launcher, pair[1]);
        }
        Call(launcher, "Start");
        Call(player, "Start");
        return launcher;
    }

    static GameObject Hidden()
    {
        GameObject hidden = new GameObject();
        hidden.SetActive(false);
        return hidden;
    }

    // Calls Start, Update or a button's method, as the engine does.
    public static void Call(object script, string method)
    {
        script.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(script, null);
    }

    // Runs one frame and tells what the screen shows.
    public static string Frame(Launcher launcher)
    {
        Call(launcher, "Update");
        return $"{launcher.Kb.text} | {launcher.Launcher_Version.text} | New_Version {launcher.New_Version.activeSelf}"
            + $" | Loading {launcher.Loading.gameObject.activeSelf} | Button_Games {launcher.Button_Games.activeSelf}";
    }

    static void Main(string[] args)
    {
        Application.quitting += () => Environment.Exit(0);
        Launcher launcher = Build(args);
        Console.WriteLine(Frame(launcher));
        for (string button; (button = Console.ReadLine()) != null;)
        {
            Call(launcher, button.Trim());
            Console.WriteLine(Frame(launcher));
        }
    }
}
