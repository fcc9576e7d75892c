using Mirror;

/// <summary>
/// Base class for all interactable items, items that can be interacted with like groundItems, Ovens, Tacos etc.
/// </summary>
public abstract class InteractableItem : NetworkBehaviour
{
    [Server]
    //Interact function defined by children that inherit from this class.
    public virtual void Interact(NetworkGamePlayer interactingPlayer)
    {
    }
}
