// The host's part: what the Unity player would do. It loads the first scene, then reads one
// command a line from the console (the input device) and runs the frames.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
    public static void Main()
    {
        Boot(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TooManyCooks", "PlayerPrefs.json"));
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null) Do(line);
        if (!Engine.QuitRequested) Application.Quit();
    }

    /// <summary>A fresh engine with the game's scenes, prefabs and resources, on its first scene; saved settings from prefsFile.</summary>
    public static void Boot(string prefsFile = null)
    {
        Engine.Reset();
        PlayerPrefs.UseFile(prefsFile);
        NetworkManager.ResetStatics();
        Scenes.Register();
        SceneManager.LoadScene("Splash");
        Engine.Frame();
    }

    /// <summary>One console command: click, type, slide, press, release, look (each then runs a frame) or wait.</summary>
    public static void Do(string line)
    {
        string[] parts = line.Trim().Split(' ', 3);
        string arg = parts.Length > 1 ? parts[1] : "";
        string rest = parts.Length > 2 ? parts[2] : "";
        switch (parts[0])
        {
            case "wait":
                if (!Number(arg, out float seconds)) goto default;
                Engine.Run(seconds);
                return;
            case "click":
                Button button = Find<Button>(arg);
                if (button == null) return;
                if (button.interactable) button.onClick.Invoke();
                else Console.WriteLine(arg + " can't be clicked now");
                break;
            case "type":
                TMP_InputField field = Find<TMP_InputField>(arg);
                if (field == null) return;
                field.text = rest;
                break;
            case "slide":
                Slider slider = Find<Slider>(arg);
                if (slider == null) return;
                if (!Number(rest, out float value)) goto default;
                slider.value = value;
                break;
            case "press": InputSystem.Press(arg); break;
            case "release": InputSystem.Release(arg); break;
            case "look":
                if (!Number(arg, out float x) || !Number(rest, out float y)) goto default;
                InputSystem.SetMouseDelta(new Vector2(x, y));
                break;
            case "guest": Guest(arg); break;
            case "": return;
            default:
                Console.WriteLine("Commands: click NAME, type NAME TEXT, slide NAME VALUE, press PATH, release PATH, look X Y, wait SECONDS, guest NAME");
                return;
        }
        Engine.Frame();
    }

    /// <summary>Another machine joins the hosted lobby; its user names the player and readies up.
    /// A guest of that name already in the lobby presses Ready instead.</summary>
    static void Guest(string name)
    {
        if (!NetworkServer.active)
        {
            Console.WriteLine("No lobby is hosted here");
            return;
        }
        NetworkRoomPlayerLobby guest = ((NetworkManagerMK)NetworkManager.singleton).RoomPlayers.FirstOrDefault(p => !p.isOwned && p.DisplayName == name);
        if (guest == null)
        {
            guest = NetworkServer.ConnectRemote().identity?.GetComponent<NetworkRoomPlayerLobby>();
            if (guest == null)
            {
                Console.WriteLine("The lobby did not take " + name);
                return;
            }
            guest.CmdSetDisplayName(name);
        }
        guest.CmdReadyUp();
    }

    static bool Number(string text, out float number) => float.TryParse(text, CultureInfo.InvariantCulture, out number);

    static T Find<T>(string name) where T : Component
    {
        T found = UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.name == name);
        if (found == null) Console.WriteLine("Nothing active is named " + name);
        return found;
    }
}
