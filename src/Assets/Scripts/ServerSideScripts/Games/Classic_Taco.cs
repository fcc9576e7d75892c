/*
 * Runs the taco round on the server. StartGame adds raw beef at the hidden spawn point. Each tick
 * runs the shared update, spawns an extra item on a timer and resets the lettuce if it falls. The
 * Taco calls UpdateGame as it levels up, and each level releases the next ingredient: a knife and
 * a lettuce ball after beef, then block cheese after lettuce.
 */
using Mirror;
using UnityEngine;

public class Classic_Taco : Game
{
    [Header("Taco Game Specific")]
    [SerializeField]
    private Transform[] spawnKnifeLocations;
    [SerializeField]
    private GameObject lettuceBallPrefab;
    private float defaultExtraItemTimer = 22f;
    /// <summary>
    /// Starts near zero so the first extra item appears about 0.1 s into the round; after that the
    /// timer restarts at 22 s.
    /// </summary>
    private float extraItemTimer = 0.1f;
    /// <summary>
    /// Stays null until the lettuce ball is spawned, and the fall check waits until then.
    /// </summary>
    private Lettuce lettuce;
    //reference to the taco in scene.
    //assuming it is stationary in the world.
    [SerializeField]
    private Taco taco;

    [Server]
    public override void StartGame()
    {
        base.StartGame();

        GroundItem initBeef = Instantiate(groundItemPrefab);
        // The item is assigned before Spawn so clients receive it with the object's initial state.
        initBeef.item = new Item(Item.ItemID.RAW_BEEF);
        initBeef.transform.position = ultraSpawnLocation.position;
        NetworkServer.Spawn(initBeef.gameObject);
    }

	[ServerCallback]
	private void FixedUpdate()
    {
        BaseGameUpdate();


        if(extraItemTimer > 0)
        {
            extraItemTimer -= Time.fixedDeltaTime;
        }
        else
        {
            extraItemTimer = defaultExtraItemTimer;
            spawnExtraItem();
        }

        if(lettuce == null)
        {
            return;
        }
        //if too low or too far out reset position.
        if(lettuce.transform.position.y < -25)
        {
            // The fall velocity is replaced with a small upward one so the ball doesn't keep its
            // speed after the teleport.
            lettuce.gameObject.GetComponent<Rigidbody>().velocity = new Vector3(0,1,0);
            lettuce.transform.position = ultraSpawnLocation.position;
        }
    }

    [Server]
    public override void UpdateGame(Object tacoObject)
    {
        //taco is UPDATING this function... not the interact function.
        if(!(tacoObject is Taco))
        {
            return;
        }

        Taco updatedTaco = (Taco)tacoObject;
        //1 = spawn knife and lettuce
        if(updatedTaco.Level == Taco.BeefLevel)
        {
            GroundItem initKnife = Instantiate(groundItemPrefab);
            initKnife.item = new Item(Item.ItemID.KITCHEN_KNIFE);
            initKnife.transform.position = ultraSpawnLocation.position;
            NetworkServer.Spawn(initKnife.gameObject);

            GameObject go = Instantiate(lettuceBallPrefab);
            go.transform.position = ultraSpawnLocation.position;
            lettuce = go.gameObject.GetComponent<Lettuce>();
            NetworkServer.Spawn(go);
            // The integer Random.Range excludes its maximum, so x and z are in -15..14 and y in
            // -10..-6, always pushing downward.
            go.GetComponent<Rigidbody>().AddForce(new Vector3(Random.Range(-15,15),Random.Range(-10,-5),Random.Range(-15,15)),ForceMode.Impulse);
        }
        //2 = spawn cheese
        if(updatedTaco.Level == Taco.LettuceLevel)
        {
            GroundItem initCheese = Instantiate(groundItemPrefab);
            initCheese.item = new Item(Item.ItemID.BLOCK_CHEESE);
            initCheese.transform.position = ultraSpawnLocation.position;
            NetworkServer.Spawn(initCheese.gameObject);
        }
    }

    [Server]
    private void spawnExtraItem()
    {
        // The index runs from 0 to the player count minus one, so spawnKnifeLocations needs at
        // least one entry per player.
        int locationIndex = UnityEngine.Random.Range(0,Room.GamePlayers.Count);

        if(taco.Level == 0)
        {
            // Before the taco has any level, the extra item is a grease bottle or dough with even
            // odds; after that it is always dough.
            int optionalItem = Random.Range(0,2);
            GroundItem extraItem = Instantiate(groundItemPrefab);

            if(optionalItem == 0)
            {
                extraItem.item = new Item(Item.ItemID.GREASE_BOTTLE); 
            }
            else if(optionalItem == 1)
            {
                extraItem.item = new Item(Item.ItemID.INSTANT_RISE_DOUGH);
            }
            extraItem.transform.position = spawnKnifeLocations[locationIndex].position;
            NetworkServer.Spawn(extraItem.gameObject);
        }
        else
        {
            GroundItem extraItem = Instantiate(groundItemPrefab);

            extraItem.item = new Item(Item.ItemID.INSTANT_RISE_DOUGH);
            
            extraItem.transform.position = spawnKnifeLocations[locationIndex].position;
            NetworkServer.Spawn(extraItem.gameObject);
        }
    }
}
