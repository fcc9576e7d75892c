/*
 * Drops whatever the interacting player holds onto the ground, then gives them a new carrot.
 */
using UnityEngine;
using Mirror;

public class CarrotBox : InteractableItem
{
    [Server]
    public override void Interact(NetworkGamePlayer interactingPlayer)
    {
        if (interactingPlayer.item.ID != Item.ItemID.EMPTY) {
            interactingPlayer.SrvThrowItemOnGround(false);
        }
        interactingPlayer.Networkitem = new Item(Item.ItemID.CARROT);
    }

}
