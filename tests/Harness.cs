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

    /// <summary>The lobby service's address; by default one where nothing answers.</summary>
    public static string LobbyUrl = "http://127.0.0.1:1";

    /// <summary>A fresh start, past the splash, on the main menu's name page.</summary>
    public static void ToMainMenu()
    {
        Scenes.LobbyUrl = LobbyUrl;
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

    public static NetworkManagerMK Room => (NetworkManagerMK)Mirror.NetworkManager.singleton;

    /// <summary>Hosts a lobby as the landing page's user does.</summary>
    public static void HostLobby(string name = "Ann")
    {
        ToLanding(name);
        Do("click HostButton");
    }

    /// <summary>Another machine joins the lobby with its name.</summary>
    public static NetworkRoomPlayerLobby JoinRemote(string name)
    {
        Mirror.NetworkServer.ConnectRemote();
        NetworkRoomPlayerLobby player = Room.RoomPlayers[Room.RoomPlayers.Count - 1];
        player.CmdSetDisplayName(name);
        Do("wait 0.02");
        return player;
    }

    public static bool Shown(string name) => Object.FindObjectsOfType<Transform>().Any(t => t.name == name);
}
