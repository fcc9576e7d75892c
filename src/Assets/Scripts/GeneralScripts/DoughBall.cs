/*
 * On the server, watches for the thrown dough ball to touch something, then makes it rise, pushes
 * players away and despawns it. Each physics tick it checks for overlaps around the ball's small
 * collider. Two or more hits set alreadyRisen, which tells clients to show the risen model. For
 * the next expansionTime seconds, any player inside the risen collider's radius is exploded. After
 * the ball rises, timeToDespawn counts down and the server destroys the object.
 */
using UnityEngine;
using Mirror;

public class DoughBall : NetworkBehaviour
{
    [SerializeField]
    private GameObject doughBall;
    [SerializeField]
    private GameObject risenDoughBall;
    //just using the non-risen ball values because it "shouldn't" change.
    private SphereCollider doughCollider;
    private SphereCollider risenCollider;
    /// <summary>
    /// The countdown only runs once the ball has risen, so the ball stays three seconds after it
    /// rises.
    /// </summary>
    private float timeToDespawn = 3f;
    private float expansionTime = 0.15f;
    /// <summary>
    /// Compared with the hit player's PlayerNumber to build the last GetExploded argument, which is
    /// false only for the thrower.
    /// </summary>
    public int ThrownPlayerNumber;
    private bool alreadyRisen;

    // Start is called before the first frame update
    void Start()
    {
        doughCollider = doughBall.GetComponent<SphereCollider>();
        risenCollider = risenDoughBall.GetComponent<SphereCollider>();
    }

    [ServerCallback]
    void FixedUpdate()
    {
        if(alreadyRisen)
        {
            if(timeToDespawn > 0)
            {
                timeToDespawn -= Time.fixedDeltaTime;
            }
            else
            {
                NetworkServer.Destroy(this.gameObject);
                return;
            }
        }

        Collider[] hitcolliders = Physics.OverlapSphere(transform.position,doughCollider.radius + .2f);

        foreach (var hitCollider in hitcolliders)  
            Debug.Log(hitCollider.gameObject.name + " was hit by doughBall collider");  
            
        // A single overlap does not count as contact; two or more colliders are needed before the
        // dough rises.
        if (hitcolliders.Length < 2)
            return;
        
        alreadyRisen = true;
        ShowExpansion();
        if(alreadyRisen)
        {
            // With a 0.02 s step, 0.15 stays above zero for about eight ticks, so a player still
            // in range can be exploded on each of them.
            if(expansionTime > 0)
            {
                expansionTime -= Time.fixedDeltaTime;
                hitcolliders = Physics.OverlapSphere(transform.position,risenCollider.radius + .2f);
				foreach (var hitCollider in hitcolliders)
				{
					Debug.Log(hitCollider.gameObject.name + " was hit by risen dough!");

					if (hitCollider.gameObject.name.StartsWith("Player"))
					{
						Debug.Log("Exploding Player");
						NetworkGamePlayer networkPlayer = hitCollider.gameObject.GetComponentInParent<NetworkGamePlayer>();

						networkPlayer.GetExploded(doughBall.transform.position, 11f, networkPlayer.PlayerNumber != ThrownPlayerNumber);
					}
				}
			}
        }
    }

    [ClientRpc]
    private void ShowExpansion()
    {
        risenDoughBall.SetActive(true);
    }

    [ClientRpc]
    private void ClientHandleCollision(NetworkGamePlayer player)
    {
        
    }
}
