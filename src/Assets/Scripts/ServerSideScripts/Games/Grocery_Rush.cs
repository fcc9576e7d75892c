/*
 * Grocery round: the shared update each tick, and a shopping cart spawned beside each player at
 * the start.
 */
using Mirror;
using UnityEngine;

public class Grocery_Rush : Game
{
    [Header("Grocery Game Specific")]
    [SerializeField]
    private GameObject ShoppingCartPrefab;


    [ServerCallback]
	private void FixedUpdate()
    {
        BaseGameUpdate();
    }

    [Server]
    public override void StartGame()
    {
        base.StartGame();

        foreach(NetworkGamePlayer player in Room.GamePlayers)
        {
            GameObject cart = Instantiate(ShoppingCartPrefab);
            // Placed after base.StartGame has moved players, so each cart sits 4 units along -x
            // from its owner's spawn.
            cart.transform.position = player.transform.position + new Vector3(-4,0,0);
            cart.GetComponent<ShoppingCart>().SetPlayerNumber(player.PlayerNumber);
            NetworkServer.Spawn(cart);
        }
    }
}
