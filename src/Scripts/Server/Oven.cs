/*
 * Server-side oven that holds one item, cooks it over time while its owner exists in the match,
 * and can be set on fire. Interact places, swaps or takes the item, or sets the oven on fire when
 * the player holds a grease bottle. FixedUpdate counts down both the fire and the item's cook
 * time, pays the owner 100 points per accumulated second, and pays 300 more when the item
 * upgrades. Setting IsOnFire to true ejects the current item as a spawned ground item and shows
 * the fire effect on clients until the fire timer runs out.
 */
using Mirror;
using UnityEngine;

public class Oven : InteractableItem
{
    [SyncVar(hook = nameof(HandleItemChange))]
    public Item item = new Item(Item.ItemID.EMPTY);

    [SerializeField]
    private ItemDisplay itemDisplay;
    [SerializeField]
    private GameObject firePS;
    [SerializeField]
    private GroundItem groundItemPrefab;

    /// <summary>
    /// Duration in seconds copied into fireTime each time the oven catches fire.
    /// </summary>
    float baseFireTime = 10f;
    
    [SyncVar]
    [SerializeField] int playerOwnerNumber;

    [SyncVar(hook = nameof(ServerHandleFireChange))]
    public bool IsOnFire;
    float fireTime = 10;

    //SyncVar properties, as the weaver generates them
    public Item Networkitem { get { return item; } set { item = value; } }
    public bool NetworkIsOnFire { get { return IsOnFire; } set { IsOnFire = value; } }

    /// <summary>
    /// Carries fractional seconds of cooking across physics steps until a whole second is reached.
    /// </summary>
    float ScoreToAdd = 0;

    #region Server
    private NetworkManagerMK room;
    /// <summary>
    /// Looked up on first use and cached in room afterwards.
    /// </summary>
    private NetworkManagerMK Room {
        get {
            if (room != null) {
                return room;
            }
            return room = NetworkManager.singleton as NetworkManagerMK;
        }
    }
    void Awake(){
        // Shows the starting empty item's name before any sync arrives.
        itemDisplay.Name = item.Name;
    }

    [ServerCallback]
    void FixedUpdate()
    {
        // Once fireTime reaches 0 or below, the fire goes out through the synced property, which
        // runs the fire hook.
        if (IsOnFire) {
            if (fireTime > 0f) {
                fireTime = fireTime - Time.fixedDeltaTime;
            }
            else {
                NetworkIsOnFire = false;
            }
        }
        // Cooking needs both a cookable item and a live owner; without an owner, the item sits
        // uncooked.
        if (item.IsCookable && Room.FindPlayer(playerOwnerNumber)!=null) {
            item.TimeToCook = item.TimeToCook - Time.fixedDeltaTime;
            // The remaining time is pushed to clients through the RPC on every physics step.
            updateTime(item.TimeToCook);

            ScoreToAdd = ScoreToAdd + Time.fixedDeltaTime;
            if (ScoreToAdd>=1) {
                NetworkGamePlayer owner = Room.FindPlayer(playerOwnerNumber);
                // The cast applies before the multiplication, so with ScoreToAdd at 1.02 the owner
                // gains 1 × 100 = 100, and the reset drops the 0.02 remainder.
                owner.NetworkScore = owner.Score + (int)ScoreToAdd*100;
                ScoreToAdd = 0;
            }

            // When time runs out, the item is replaced by its upgrade and the owner earns 300
            // more; raw beef also tells every player to put it on the taco.
            if (item.TimeToCook <= 0f) {
                if (item.ID == Item.ItemID.RAW_BEEF) {

                    foreach (NetworkGamePlayer player in Room.GamePlayers) {
                        player.ChangeTopText("Beef is cooked, put it on the Taco!");
                    }
                }
                Networkitem = item.UpgradeToNextItem();
                NetworkGamePlayer owner = Room.FindPlayer(playerOwnerNumber);
                owner.NetworkScore = owner.Score + 300;
            }
        }
    }
    [ClientRpc]
    void updateTime(float time)
    {
        item.TimeToCook = time;
    }

    #endregion
    

    #region Client
    public void SetItem(Item newItem) {
        Networkitem = newItem;
    }
    void HandleItemChange(Item oldItem, Item newItem) {
        itemDisplay.Name = newItem.Name;
        
    }

    void throwOutItem() {

        if (item==null || item.ID==Item.ItemID.EMPTY) {
            return;
        }
        
        Debug.Log("Spawning Ground Item From Oven");
        GroundItem groundItem = Instantiate(groundItemPrefab);
        // The item is assigned before spawning, so it is part of the state clients receive with
        // the new object.
        groundItem.Networkitem = this.item;
        // Places the ground item one unit in front of the oven.
        groundItem.transform.position = transform.position + transform.forward*1;
        Networkitem = new Item(Item.ItemID.EMPTY);
        NetworkServer.Spawn(groundItem.gameObject);

        Rigidbody rb = groundItem.gameObject.GetComponent<Rigidbody>();
        // Applies a random unit direction plus a push of 5 along the oven's forward axis; if all
        // three random values are 0, the random part is zero and only the forward push remains.
        rb.AddForce(new Vector3(Random.Range(-15,15), Random.Range(-15,15), Random.Range(-15,15)).normalized + transform.forward*5, ForceMode.Impulse); 
        rb.AddTorque(new Vector3(1,1,1), ForceMode.Impulse);
    }

    [ServerCallback]
    void ServerHandleFireChange(bool oldOnFire, bool newOnFire) {
        // Going out only hides the effect; catching fire first resets the timer and ejects the
        // item.
        if (!newOnFire) {
            ClientHandleFireChange(newOnFire);
            return;
        }
        fireTime = baseFireTime;

        throwOutItem();

        ClientHandleFireChange(newOnFire);
    }

    [ClientRpc]
    void ClientHandleFireChange(bool onFire) {
        if (!onFire) {
            firePS.SetActive(false);
            return;
        }
        firePS.SetActive(true);
    }
    #endregion

    #region Server
    [Server]
    public override void Interact(NetworkGamePlayer interactingPlayer)
    {
        Debug.Log("Oven interact called");

        // A grease bottle always sets the oven on fire and is used up, even if the oven is already
        // burning.
        if (interactingPlayer.item.ID == Item.ItemID.GREASE_BOTTLE) {
            NetworkIsOnFire = true;
            interactingPlayer.ClearItem();
            return;
        }

        // While the oven burns, no placing, swapping or taking is possible.
        if (IsOnFire) {
            return;
        }

        // Place: the player holds something and the oven is empty.
        if (interactingPlayer.item.ID!=Item.ItemID.EMPTY && item.ID==Item.ItemID.EMPTY) {
            Debug.Log("Oven is Empty and Player item is not");

            SetItem(interactingPlayer.item);
            interactingPlayer.ClearItem();
        }
        else if(interactingPlayer.item.ID != Item.ItemID.EMPTY && item.ID != Item.ItemID.EMPTY) {
            // Swap: both hold something, and the items are exchanged through temp.
            Item temp = interactingPlayer.item;
            interactingPlayer.Networkitem = item;
            Networkitem = temp;
        }
        else if(interactingPlayer.item.ID == Item.ItemID.EMPTY) {
            // Take: the player gets the oven's item and the oven is emptied; if both were empty,
            // nothing changes.
            interactingPlayer.Networkitem = item;
            Networkitem = new Item(Item.ItemID.EMPTY);
        }
    }
    #endregion

}
