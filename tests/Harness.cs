using Object = UnityEngine.Object;
using FormattableString = System.FormattableString;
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

    /// <summary>Ann hosts, Bob's machine joins, both ready up (the leader picks the mode) and the round starts.</summary>
    public static NetworkRoomPlayerLobby StartRound(int modeSteps = 0)
    {
        HostLobby("Ann");
        NetworkRoomPlayerLobby bob = JoinRemote("Bob");
        for (int i = 0; i < modeSteps; i++) Do("click GameModeButton");
        bob.CmdReadyUp();
        Do("click ReadyButton", "click StartGameButton", "wait 0.02");
        return bob;
    }

    public static NetworkGamePlayer Me => Room.GamePlayers.First(p => p.isOwned);
    public static NetworkGamePlayer Other => Room.GamePlayers.First(p => !p.isOwned);

    /// <summary>Turns the host's player with the mouse to face a compass direction (0 is +z, 90 is +x).</summary>
    public static void Face(float yaw)
    {
        float turn = ((yaw - Me.transform.eulerAngles.y) % 360 + 540) % 360 - 180;
        Do(FormattableString.Invariant($"look {turn * 50} 0"));
    }

    public static void Key(string path) => Do("press " + path, "release " + path);

    public static GroundItem[] Items(Item.ItemID id) => Object.FindObjectsOfType<GroundItem>().Where(g => g.item?.ID == id).ToArray();

    /// <summary>What the console prints while the action runs.</summary>
    public static string Printed(System.Action action)
    {
        var log = new System.IO.StringWriter();
        System.IO.TextWriter console = System.Console.Out;
        System.Console.SetOut(log);
        try { action(); }
        finally { System.Console.SetOut(console); }
        return log.ToString();
    }

    public static bool Shown(string name) => Object.FindObjectsOfType<Transform>().Any(t => t.name == name);
}
