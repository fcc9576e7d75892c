/*
 * A taco plate built up on the server from held ingredients: beef and lettuce each set the synced
 * Level directly, while three shredded cheese deliveries raise it to the ready level. Each Level
 * change reports to the scene's Game through the SyncVar hook, then tells clients by RPC which
 * ingredient meshes to show and what instruction text players see. Once it is ready, interacting
 * gives the player a taco item and destroys the plate.
 */
using UnityEngine;
using Mirror;

public class Taco : InteractableItem
{
    [SerializeField] private MeshRenderer Beef;
    [SerializeField] private MeshRenderer Lettuce;
    [SerializeField] private MeshRenderer Cheese;
    private Game game;
    [SyncVar(hook = nameof(HandleLevelChangeServer))]
    public int Level;
    public const int BeefLevel = 1;
    public const int LettuceLevel = 2;
    public const int CheeseLevel = 3;
    /// <summary>
    /// Ready shares the value 3 with CheeseLevel, so the third cheese both shows the cheese mesh
    /// and makes the taco collectable.
    /// </summary>
    public const int Taco_Ready = 3;
    /// <summary>
    /// Counts cheese deliveries on the server only; it is not synced.
    /// </summary>
    private int numCheese = 0;
    private NetworkManagerMK room;

    private NetworkManagerMK Room
    {
        get
        {
            if (room != null)
            {
                return room;
            }
            // Caches the singleton cast to NetworkManagerMK; if the cast yields null, the lookup
            // repeats on the next access.
            return room = NetworkManager.singleton as NetworkManagerMK;
        }
    }


    public override void OnStartClient()
    {
        Debug.Log("Taco OnStartClient was called");
        // Clients start with every ingredient mesh hidden, and the level RPC reveals them.
        Beef.enabled = false;
        Lettuce.enabled = false;
        Cheese.enabled = false;
    }

    public override void OnStartServer()
    {
        UnityEngine.SceneManagement.Scene curr_scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
        GameObject[] roots = curr_scene.GetRootGameObjects();
        // Looks only at root objects; if none is named GameHandler, game stays null.
        foreach (GameObject root in roots)
        {
            if (root.name == "GameHandler")
            {
                game = root.GetComponent<Game>();
                return;
            }
        }
    }

    [ServerCallback]
    private void HandleLevelChangeServer(int oldLevel, int newLevel)
    {
        if (!NetworkServer.active)
        {
            return;
        }
        game.UpdateGame(this);
        
        HandleLevelChangeClient(oldLevel, newLevel);
    }


    [ClientRpc]
    private void HandleLevelChangeClient(int oldLevel, int newLevel)
    {
        // The checks are cumulative, so a level of 2 enables both the beef and lettuce meshes.
        if (newLevel >= BeefLevel)
        {
            Beef.enabled = true;
            foreach (NetworkGamePlayer player in Room.GamePlayers)
            {
                player.ChangeTopText("");
            }
        }
        if (newLevel >= LettuceLevel)
        {
            Lettuce.enabled = true;
        }
        if (newLevel >= CheeseLevel)
        {
            Cheese.enabled = true;
        }
        if (newLevel >= CheeseLevel)
        {
            foreach (NetworkGamePlayer player in Room.GamePlayers)
            {
                player.ChangeTopText("Pick up the Taco and give it to the customer!");
            }
        }
    }


    [Server]
    public void UpdateCheeseAmount()
    {
        if (!NetworkServer.active)
        {
            Debug.LogWarning("[Server] function 'System.Void Taco::UpdateCheeseAmount()' called when server was not active"); 
            return; 
        }
        numCheese += 1;
        // Only the exact third delivery sets the level; later deliveries leave it unchanged.
        if (numCheese == 3)
        {
            Level = CheeseLevel;
        }
    }

    [Server]
    public override void Interact(NetworkGamePlayer interactingPlayer)
    {
        if (!NetworkServer.active)
        { 
            Debug.LogWarning("[Server] function 'System.Void Taco::Interact(NetworkGamePlayer)' called when server was not active"); 
            return; 
        }
        if (Level == Taco_Ready)
        {
            // Give the Player the Taco object, and destroy the plate object
            interactingPlayer.Networkitem = new Item(Item.ItemID.TACO);

            NetworkServer.Destroy(this.gameObject);
            return;
            
        }
        // Matched ingredients are consumed and scored (500, 500, 200); any other item is ignored.
        switch(interactingPlayer.item.ID)
        {
            case Item.ItemID.BEEF:
                Level = BeefLevel;
                interactingPlayer.NetworkScore += 500;
                interactingPlayer.ClearItem();
                return;
            case Item.ItemID.LETTUCE:
                Level = LettuceLevel;
                interactingPlayer.NetworkScore += 500;
                interactingPlayer.ClearItem();
                return;
            case Item.ItemID.SHREDDED_CHEESE:
                UpdateCheeseAmount();
                interactingPlayer.NetworkScore += 200;
                interactingPlayer.ClearItem();
                return;
        }
    }

}
