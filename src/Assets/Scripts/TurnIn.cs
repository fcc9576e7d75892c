/*
 * Server-only relay that ends the inspector-assigned Game; off the server it only logs a warning.
 */
using UnityEngine;
using Mirror;

public class TurnIn : NetworkBehaviour
{
    [SerializeField] private Game game = null;

    [Server]
    public void UpdateGame()
    {
        if (!NetworkServer.active)
        { 
            Debug.LogWarning("[Server] function 'System.Void TurnIn::UpdateGame()' called when server was not active"); 
            return; 
        }
        game.EndGame();
    }

}
