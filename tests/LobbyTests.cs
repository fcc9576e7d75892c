/*
 * Checks the lobby flow through the Play helpers a user would drive: hosting, joining by address,
 * and the ready rules that gate the start of a round. Each fact boots the host anew through Play,
 * so none depends on another's state. Remote players come from Play.JoinRemote, which connects on
 * the server side and names the newest room player.
 */
using System.Linq;
using Mirror;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class LobbyTests
{
    // Hosting makes the host's room player the leader, shown in the lobby panel by name.
    [Fact]
    public void HostingMakesTheHostTheLeader()
    {
        Play.HostLobby("Ann");
        Assert.True(NetworkServer.activeHost);
        // Hosting creates exactly one room player, the host's own, and that player is the leader.
        NetworkRoomPlayerLobby host = Assert.Single(Play.Room.RoomPlayers);
        Assert.True(host.isLeader);
        Assert.Equal("Ann", Play.Text("PlayerName0"));
        Assert.Equal("Not Ready", Play.Text("PlayerReady0"));
        Assert.Equal("Waiting For Player...", Play.Text("PlayerName1"));
        Assert.False(Play.Shown("LandingPage"));
        // With a single player the start button stays disabled.
        Assert.False(Play.Find<Button>("StartGameButton").interactable);
    }

    // Joining a server in this process by address; an address nobody serves gives the buttons back.
    [Fact]
    public void JoiningByAddressConnectsOrGivesTheButtonsBack()
    {
        Play.ToLanding("Cid");
        // nobody.invalid uses the reserved .invalid domain, so the lookup fails and the join page
        // gives its buttons back while the landing page stays shown.
        Play.Do("click JoinButton", "type IpAddressField nobody.invalid", "click JoinLobbyButton", "wait 0.1");
        Assert.False(NetworkClient.active);
        Assert.True(Play.Find<Button>("JoinLobbyButton").interactable);
        Assert.True(Play.Find<Button>("JoinBackButton").interactable);
        Assert.True(Play.Shown("LandingPage"));

        // A server started in this process serves localhost, so the same join page now connects
        // and both pages give way to the lobby panel.
        Play.Room.StartServer();
        Play.Do("type IpAddressField localhost", "click JoinLobbyButton", "wait 0.1");
        Assert.True(NetworkClient.active);
        Assert.False(Play.Shown("JoinPage"));
        Assert.False(Play.Shown("LandingPage"));
        NetworkRoomPlayerLobby joiner = Assert.Single(Play.Room.RoomPlayers);
        Assert.True(joiner.isOwned);
        // The name typed on the landing page fills the first slot because the joiner is the only
        // room player.
        Assert.Equal("Cid", Play.Text("PlayerName0"));
    }

    // A second player joins; the game starts only when at least two players are all ready.
    [Fact]
    public void LobbyStartsOnlyWhenEveryoneIsReady()
    {
        Play.HostLobby("Ann");
        NetworkRoomPlayerLobby host = Play.Room.RoomPlayers[0];
        Play.Do("click ReadyButton");
        Assert.False(Play.Find<Button>("StartGameButton").interactable);
        // Calling the command directly skips the disabled button; one ready player is not enough,
        // so the scene stays MainMenu.
        host.CmdStartGame();
        Play.Do("wait 0.1");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);

        NetworkRoomPlayerLobby bob = Play.JoinRemote("Bob");
        Assert.Equal("Bob", Play.Text("PlayerName1"));
        Assert.Equal("Not Ready", Play.Text("PlayerReady1"));
        // Both Bob's command and the host's leave the scene unchanged while Bob is not ready.
        bob.CmdStartGame();
        host.CmdStartGame();
        Play.Do("wait 0.1");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);

        bob.CmdReadyUp();
        Play.Do("wait 0.02");
        Assert.Equal("Ready", Play.Text("PlayerReady1"));
        // With two ready players the leader's click loads the Classic map, and the room players
        // are replaced by game players, so RoomPlayers is empty.
        Play.Do("click StartGameButton", "wait 0.02");
        Assert.Equal("RS_Classic_01", SceneManager.GetActiveScene().name);
        Assert.Empty(Play.Room.RoomPlayers);
        var players = Play.Room.GamePlayers.OrderBy(p => p.PlayerNumber).ToList();
        Assert.Equal(new[] { "Ann", "Bob" }, players.Select(p => p.DisplayName));
        Assert.Equal(new[] { 0, 1 }, players.Select(p => p.PlayerNumber));
        Assert.True(players[0].isOwned && players[0].isLeader);
        // Bob, player number 1, starts at (10, 0, 0); the countdown begins at 5 and has dropped to
        // 4 after one second.
        Assert.Equal(new Vector3(10, 0, 0), players[1].transform.position);
        Assert.Equal("Game Starts In: <br>5", Play.Text("TopText"));
        Play.Do("wait 1");
        Assert.Equal("Game Starts In: <br>4", Play.Text("TopText"));
    }
}
