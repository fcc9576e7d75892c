using System.Linq;
using Mirror;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class GroceryTests
{
    // Grocery Rush gives each player a cart in its colour that counts the items in it; the carrot box gives carrots.
    [Fact]
    public void GroceryRushCartsCountItemsAndTheCarrotBoxGivesCarrots()
    {
        Play.HostLobby("Ann");
        Play.Do("click GameModeButton");
        Assert.Equal("Game Mode: Grocery Rush", Play.Text("GameModeText"));
        Play.Do("click ReadyButton");
        NetworkRoomPlayerLobby bob = Play.JoinRemote("Bob");
        bob.CmdReadyUp();
        Play.Do("wait 0.02", "click StartGameButton", "wait 0.02");
        Assert.Equal("RS_Grocery_01", SceneManager.GetActiveScene().name);

        ShoppingCart[] carts = Object.FindObjectsOfType<ShoppingCart>();
        Assert.Equal(2, carts.Length);
        string[] materials = { "Materials/Player-Default", "Materials/Player2" };
        foreach (NetworkGamePlayer player in Play.Room.GamePlayers)
        {
            ShoppingCart cart = carts.Single(c => c.transform.position == player.transform.position + new Vector3(-4, 0, 0));
            Assert.Equal(Resources.Load<Material>(materials[player.PlayerNumber]).color, cart.GetComponentInChildren<MeshRenderer>().material.color);
        }

        Play.Do("wait 5.1");
        NetworkGamePlayer me = Play.Me;
        Play.Key("<Keyboard>/e");
        Assert.Equal(Item.ItemID.CARROT, me.item.ID);
        Play.Key("<Keyboard>/e");
        Assert.Equal(Item.ItemID.CARROT, me.item.ID);
        GroundItem dropped = Play.Items(Item.ItemID.CARROT).Single();

        ShoppingCart mine = carts.Single(c => c.transform.position == new Vector3(-4, 0, 0));
        dropped.transform.position = mine.transform.position + new Vector3(0, 0.5f, 0);
        Play.Do("wait 0.02");
        Assert.Same(dropped, Assert.Single(mine.ItemsInCart));
        dropped.transform.position = new Vector3(0, 0.3f, 1);
        Play.Do("wait 0.02");
        Assert.Empty(mine.ItemsInCart);
        dropped.transform.position = mine.transform.position;
        Play.Do("wait 0.02");
        NetworkServer.Destroy(dropped.gameObject);
        Play.Do("wait 0.04");
        Assert.Empty(mine.ItemsInCart);
    }
}
