using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the example host as its user does: console commands, then a look at the objects.</summary>
static class Play
{
    public static void Do(params string[] lines)
    {
        foreach (string line in lines) Host.Do(line);
    }

    /// <summary>A fresh start, past the splash, on the main menu's name page.</summary>
    public static void ToMainMenu()
    {
        Host.Boot();
        Do("wait 6");
    }

    /// <summary>The main menu's landing page, with a typed name.</summary>
    public static void ToLanding(string name = "Ann")
    {
        ToMainMenu();
        Do("type NameInput " + name, "click ContinueButton");
    }

    public static T Find<T>(string name) where T : Component =>
        Object.FindObjectsOfType<T>().FirstOrDefault(c => c.name == name);

    public static string Text(string name) => Find<TMP_Text>(name)?.text;

    public static bool Shown(string name) => Object.FindObjectsOfType<Transform>().Any(t => t.name == name);
}
