using System.Linq;
using Mirror;
using UnityEngine;
using Xunit;

public class RuleTests
{
    // The lobby takes four players at most, frees a leaver's place, and takes nobody during a round.
    [Fact]
    public void LobbyConnectionsFullLeavingAndDuringARound()
    {
        Play.HostLobby("Ann");
        NetworkRoomPlayerLobby bob = Play.JoinRemote("Bob");
        Play.JoinRemote("Cid");
        Play.JoinRemote("Dee");
        // A fifth connection gets no player, since the lobby caps at four.
        NetworkConnectionToClient fifth = NetworkServer.ConnectRemote();
        Assert.Null(fifth.identity);
        Assert.Equal(4, Play.Room.RoomPlayers.Count);

        // The leaver's place is freed and later players move up, so the fourth slot shows waiting
        // again.
        bob.connectionToClient.Disconnect();
        Play.Do("wait 0.02");
        Assert.Equal(new[] { "Ann", "Cid", "Dee" }, Play.Room.RoomPlayers.Select(p => p.DisplayName));
        Assert.Equal("Waiting For Player...", Play.Text("PlayerName3"));

        Play.StartRound();
        // A connection made during a round gets no player, and the game still has two.
        NetworkConnectionToClient late = NetworkServer.ConnectRemote();
        Assert.Null(late.identity);
        Assert.Equal(2, Play.Room.GamePlayers.Count);
    }

    // Only the leader steps the mode; every room player, a later one too, gets it, and it wraps around.
    [Fact]
    public void GameModeIsTheLeadersForEveryone()
    {
        Play.HostLobby("Ann");
        NetworkRoomPlayerLobby bob = Play.JoinRemote("Bob");
        // A non-leader's mode change is ignored.
        bob.CmdChangeGameMode();
        Play.Do("wait 0.02");
        Assert.Equal("Game Mode: Classic", Play.Text("GameModeText"));
        Play.Do("click GameModeButton");
        Assert.Equal("Game Mode: Grocery Rush", Play.Text("GameModeText"));
        // Every room player gets the new map.
        Assert.All(Play.Room.RoomPlayers, p => Assert.Equal("RS_Grocery_01", p.SelectedMap));
        // A player who joins later gets the current map.
        Assert.Equal("RS_Grocery_01", Play.JoinRemote("Cid").SelectedMap);
        // One more step wraps back to Classic.
        Play.Do("click GameModeButton");
        Assert.All(Play.Room.RoomPlayers, p => Assert.Equal("RS_Classic_01", p.SelectedMap));
    }

    // The oven swaps what the player holds with what it holds; the taco takes only what goes on food.
    [Fact]
    public void OvenSwapsItemsAndTacoTakesOnlyFood()
    {
        Play.StartRound();
        NetworkGamePlayer me = Play.Me;
        Play.Do("wait 5.1");
        Play.Key("<Keyboard>/e");
        Play.Face(180);
        // The taco refuses raw beef: the player keeps it and the level stays 0.
        Play.Key("<Keyboard>/e");
        Assert.Equal(Item.ItemID.RAW_BEEF, me.item.ID);
        Assert.Equal(0, Object.FindObjectOfType<Taco>().Level);

        Play.Face(90);
        Play.Key("<Keyboard>/e");
        me.Networkitem = new Item(Item.ItemID.CARROT);
        // Holding a carrot and pressing E swaps it with the beef in the oven.
        Play.Key("<Keyboard>/e");
        Oven oven = Play.Find<Oven>("Oven0");
        Assert.Equal(Item.ItemID.RAW_BEEF, me.item.ID);
        Assert.Equal(Item.ItemID.CARROT, oven.item.ID);
    }
}
