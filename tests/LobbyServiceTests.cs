/*
 * Runs the host against a local LobbyServer on a port chosen at construction, and checks through
 * the service's HTTP find route what hosting, joining by code and quitting do to the registered
 * lobbies. The constructor points Play.LobbyUrl at that server before any fact boots the host.
 * Dispose puts the unreachable default back so that later test classes boot with nothing
 * answering. xUnit builds a new instance for each fact, so each fact gets its own server and port.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using Mirror;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Hosting, joining and quitting against the lobby service stand-in, started by each test on a free local port.</summary>
public class LobbyServiceTests : IDisposable
{
    readonly LobbyServer service;
    readonly string url;

    public LobbyServiceTests()
    {
        // Binding port 0 lets the OS pick a free port; the listener is stopped at once so
        // LobbyServer can bind that same port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        service = new LobbyServer(port);
        url = "http://127.0.0.1:" + port;
        // Play.ToMainMenu copies this into Scenes.LobbyUrl at boot, so it must be set before any
        // Play navigation.
        Play.LobbyUrl = url;
    }

    public void Dispose()
    {
        Play.LobbyUrl = "http://127.0.0.1:1";
        service.Dispose();
    }

    /// <summary>
    /// Queries the service directly, outside the game, blocking on the reply and parsing it as a
    /// JSON array of the lobbies stored under the code.
    /// </summary>
    JArray Find(string code) => JArray.Parse(new HttpClient().GetStringAsync(url + "/tmc/lobbyfind/" + code).Result);

    // Hosting registers the lobby and the panel shows the service's code; without the service the code stays NULLNULL.
    [Fact]
    public void HostingRegistersTheLobbyCode()
    {
        Play.HostLobby("Ann");
        Play.Do("wait 0.1");
        string code = Play.Room.LobbyCode;
        Assert.Matches("^[A-Z]{8}$", code);
        Assert.Equal("Lobby Code: " + code, Play.Text("LobbyCodeText"));
        Assert.Equal("127.0.0.1", (string)Find(code)[0]["ip"]);

        // Disposing the service mid-fact makes the next registration fail; Printed captures
        // console output during the second hosting so the error text can be matched.
        service.Dispose();
        Assert.Contains("Error during POST request", Play.Printed(() => { Play.HostLobby("Ann"); Play.Do("wait 0.1"); }));
        Assert.Equal("Lobby Code: NULLNULL", Play.Text("LobbyCodeText"));
    }

    // A code is looked up and saved; an unknown code is used as the address.
    [Fact]
    public async System.Threading.Tasks.Task JoiningByCodeFindsTheLobby()
    {
        // The lobby is registered straight through the HTTP API, so its code comes from the
        // service's JSON reply and not from a hosting game.
        var register = new StringContent("{\"port\": 4999, \"name\": \"A TMC Game\", \"is_private\": 1}");
        HttpResponseMessage registered = await new HttpClient().PostAsync(url + "/tmc/lobbies", register);
        string code = (string)JObject.Parse(await registered.Content.ReadAsStringAsync())["lobbycode"];
        Play.ToLanding("Cid");
        Play.Do("click JoinButton");
        Assert.Equal("localhost", Play.Find<TMPro.TMP_InputField>("IpAddressField").text);
        // ZZZZZZZZ has a code's shape but is unknown to the service, so it is used as the network
        // address and nothing is saved under ipAddress.
        Play.Do("type IpAddressField ZZZZZZZZ", "click JoinLobbyButton", "wait 0.1");
        Assert.Equal("ZZZZZZZZ", Play.Room.networkAddress);
        Assert.Equal("", PlayerPrefs.GetString("ipAddress"));

        Play.Do("type IpAddressField " + code, "click JoinLobbyButton", "wait 0.1");
        Assert.Equal("127.0.0.1", Play.Room.networkAddress);
        Assert.False(NetworkClient.active);
        Assert.Equal(code, PlayerPrefs.GetString("ipAddress"));
        Play.Do("click JoinBackButton", "click JoinButton");
        Assert.Equal(code, Play.Find<TMPro.TMP_InputField>("IpAddressField").text);

        // With a server started in this process the same click connects, and the joiner's room
        // player is the only one and owned locally.
        Play.Room.StartServer();
        Play.Do("click JoinLobbyButton", "wait 0.1");
        Assert.True(NetworkClient.active);
        Assert.True(Assert.Single(Play.Room.RoomPlayers).isOwned);
        Assert.False(Play.Shown("JoinPage"));
    }

    // Quitting a hosted game removes its lobby from the service.
    [Fact]
    public void QuittingRemovesTheLobby()
    {
        Play.HostLobby("Ann");
        Play.Do("wait 0.1");
        string code = Play.Room.LobbyCode;
        Assert.Single(Find(code));
        // No wait follows the quit, so the lobby's removal must be done by the time Quit returns.
        Application.Quit();
        Assert.Empty(Find(code));
    }
}
