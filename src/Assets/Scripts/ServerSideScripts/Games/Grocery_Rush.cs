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
            Vector3 playerLoc = player.transform.position + new Vector3(-4,0,0);
            cart.transform.position = playerLoc;
            cart.GetComponent<ShoppingCart>().SetPlayerNumber(player.PlayerNumber);
            NetworkServer.Spawn(cart);
        }
    }
}
