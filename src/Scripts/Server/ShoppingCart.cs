/*
 * Tracks which ground items currently sit inside a cart's trigger volume and tints the cart for
 * its player. On the server, a GroundItem is added when a collider whose name starts with
 * "GroundItem" enters, removed when it exits, and destroyed entries are pruned on each physics
 * step. SetPlayerNumber picks a material path for players 0 to 3, and the synced path makes every
 * client load that material onto the colored parts.
 */
using System.Collections.Generic;
using Mirror;
using UnityEngine;

public class ShoppingCart : NetworkBehaviour
{
    [SerializeField]private MeshRenderer[] changeColorParts;

    [HideInInspector] int playerNumber;
    [SyncVar(hook = nameof(HandleMaterialChange))]
    string matName;
    string NetworkmatName { get { return matName; } set { matName = value; } }

    /// <summary>
    /// Created only in OnStartServer, so the list exists only on the server, where all code that
    /// uses it runs.
    /// </summary>
    public List<GroundItem> ItemsInCart { get; private set; }

    public override void OnStartServer()
    {
        ItemsInCart = new List<GroundItem>();
    }

    [Server]
    public void SetPlayerNumber(int playerNumber) {

        this.playerNumber = playerNumber;
        // Numbers outside 0–3 leave the material path unchanged; for example, 4 keeps the previous
        // color.
        switch (playerNumber)
        {
            default:
                break;
            case 0:
                NetworkmatName = "Materials/Player-Default";
                break;
            case 1:
                NetworkmatName = "Materials/Player2";
                break;
            case 2:
                NetworkmatName = "Materials/Player3";
                break;
            case 3:
                NetworkmatName = "Materials/Player4";
                break;
        }

    }

    void HandleMaterialChange(string oldMat, string newMat) {
        foreach (MeshRenderer mr in changeColorParts) {
            // The material is loaded from Resources again for each colored part whenever the
            // synced path changes.
            mr.material = Resources.Load<Material>(newMat);
        }
    }
    #region ServerNoncontrolable
    [ServerCallback]
    void FixedUpdate()
    {
        for (int i = ItemsInCart.Count - 1; i >= 0; i--) {
            // Destroyed items compare equal to null in Unity; the loop runs from the end backward
            // so removals keep the remaining indices valid.
            if (ItemsInCart[i] == null) {
                ItemsInCart.RemoveAt(i);
                Debug.Log("Null Items Found In Cart");
            }
        }
    }

    [ServerCallback]
    void OnTriggerEnter(Collider other) {
        if (other.name.StartsWith("GroundItem"))
        {
            // The GroundItem is found on the collider's parent chain, so an item with several
            // matching colliders can be added more than once.
            GroundItem item = other.gameObject.GetComponentInParent<GroundItem>();
            ItemsInCart.Add(item);
        }
        string cartContents = "Items in player " + playerNumber.ToString() + " cart:\n";
        foreach (GroundItem gitem in ItemsInCart)
        {
            if (gitem != null)
            {
                cartContents = cartContents + gitem.item.ID.ToString() + "\n";
            }
            else {
                cartContents += "null\n";
            }
        }
    }

    [ServerCallback]
    void OnTriggerExit(Collider other)
    {
        if (other.name.StartsWith("GroundItem"))
        {
            GroundItem item = other.gameObject.GetComponentInParent<GroundItem>();
            // Remove takes out a single occurrence of the item.
            ItemsInCart.Remove(item);
        }
    }
    #endregion
}
