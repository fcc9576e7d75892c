/*
 * Holds an Item on a networked pickup in the world. The server sets the item, either from
 * initItemID at server start or through SetItemID. Mirror syncs it to clients, whose hook shows
 * either the box mesh or the item's display. The server moves items that fall below y = -25 back
 * to the game's spawn point. Interact gives the item to a player and destroys the pickup.
 */
using UnityEngine;
using Mirror;

/// <summary>
/// A Ground Item
/// </summary>
public class GroundItem : InteractableItem
{
    [SerializeField]
    private ItemDisplay groundItemDisplay;
    [SerializeField]
    private MeshRenderer boxMesh;
    [SerializeField]
    private Item.ItemID initItemID;
    /// <summary>
    /// Each time the server assigns a new Item, the hook runs on clients and refreshes the mesh and
    /// display name.
    /// </summary>
    [SyncVar(hook = nameof(HandleItemChange))]
    public Item item;
    public Item Networkitem { get { return item; } set { item = value; } }


    public void Awake()
    {
        groundItemDisplay = gameObject.GetComponentInChildren<ItemDisplay>();
    }

    public override void OnStartClient()
    {
        base.OnStartClient();
    }

    public override void OnStartServer()
    {
        base.OnStartServer();
        // With EMPTY chosen in the inspector, item is not created here and is left for SetItemID
        // or a spawner to assign.
        if(initItemID != Item.ItemID.EMPTY)
        {
            item = new Item(initItemID);
        }
    }

    [ServerCallback]
    private void FixedUpdate()
    {
        //if object fell out of bounds, find the current game and reset the position.
        if(transform.position.y <= -25)
        {
            Game currentGame = null;
            UnityEngine.SceneManagement.Scene currentScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();

            // Searches only root objects in the active scene; if several are named GameHandler,
            // the last one found is used.
            foreach(GameObject go in currentScene.GetRootGameObjects())
            {
                if(go.name == "GameHandler")
                { 
                    currentGame = go.GetComponent<Game>();
                }
            }

            if(currentGame != null)
            {
                this.transform.position = currentGame.ultraSpawnLocation.position;
            }
            else
            {
                // With no GameHandler found, the item is moved to the world origin instead.
                this.transform.position = new Vector3(0,0,0);
            }
        }
    }

    [Server]
    public void SetItemID(Item.ItemID id)
    {
        item = new Item(id);
    }


    private void HandleItemChange(Item oldItem, Item newItem)
    {
        // The crate mesh is shown only for an empty item; a real item shows its own sprite or mesh
        // through ItemDisplay.
        if(newItem.ID == Item.ItemID.EMPTY)
        {
            boxMesh.enabled = true;
        }
        else
        {
            boxMesh.enabled = false;
        }
        groundItemDisplay.Name = newItem.Name;
    }

    [Server]
    public override void Interact(NetworkGamePlayer interactingPlayer)
    {
        //if the interacting player is holding an item already have that item
        //get thrown on the ground
        if(interactingPlayer.item.ID != Item.ItemID.EMPTY)
        {
            // The held item is dropped first so that the assignment below does not overwrite it.
            interactingPlayer.SrvThrowItemOnGround(true);
        }

        // The player receives this Item object itself, and then the pickup is removed from every
        // client.
        interactingPlayer.item = item;
        NetworkServer.Destroy(gameObject);
    }
}
