/*
 * A lettuce head that players chop on the server: each knife interaction raises a synced cut
 * count, adds score, and triggers sound and particle effects on clients. When the count reaches
 * finalCuts, the SyncVar hook replaces this object with a networked lettuce ground item.
 */
using UnityEngine;
using Mirror;

public class Lettuce : InteractableItem
{
    [SyncVar(hook = nameof(HandleCutsChange))]
    public int Cuts;

    /// <summary>
    /// Twenty cuts finish the lettuce, so the animator's Damage value runs from 0.05 after the
    /// first cut to 1.0 at the last.
    /// </summary>
    public const int finalCuts = 20;
    [SerializeField] private GroundItem groundItemPrefab = null;
    [SerializeField] private RandomSound randomSound;
    [SerializeField] private Animator lettuceAnimator = null;
    [SerializeField] private ParticleSystem hitPartilces = null;

    /// When the cut count reaches the final amount on the server, spawn a lettuce
    /// ground item in its place and destroy this object.
    [ServerCallback]
    private void HandleCutsChange(int oldCuts, int newCuts)
    {
        if (!NetworkServer.active)
        {
            return;
        }
        // Using >= means a count pushed past the limit still converts the lettuce.
        if (newCuts >= finalCuts )
        {
            GroundItem groundItem = Instantiate(groundItemPrefab);
            groundItem.Networkitem = new Item(Item.ItemID.LETTUCE);
            groundItem.transform.position = this.gameObject.transform.position;

            NetworkServer.Spawn(groundItem.gameObject);

            // The ground item is spawned at this position before the lettuce itself is destroyed.
            NetworkServer.Destroy(this.gameObject);
        }
    }


    [Server]
    public override void Interact(NetworkGamePlayer interactingPlayer)
    {
        if (!NetworkServer.active)
        {
            Debug.LogWarning("[Server] function 'System.Void Lettuce::Interact(NetworkGamePlayer)' called when server was not active"); 
            return; 
        }
        // Any held item other than the kitchen knife leaves the lettuce untouched.
        if (interactingPlayer.item.ID != Item.ItemID.KITCHEN_KNIFE)
        {
            return;
        }
        Cuts = Cuts + 1;
        lettuceAnimator.SetFloat("Damage", (float)Cuts / finalCuts);
        interactingPlayer.NetworkScore += 100;
        playCutSound();
        playCutAnimation(interactingPlayer);
    }

    [ClientRpc]
    private void playCutSound()
    {
        randomSound.PlaySound();
    }

    [ClientRpc]
    private void playCutAnimation(NetworkGamePlayer interactingPlayer)
    {
        interactingPlayer.GetComponent<EffectControl>().PlayKnifeSlash(gameObject.transform.position);
        hitPartilces.Play();
    }
}
