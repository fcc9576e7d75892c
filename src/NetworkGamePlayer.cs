using Mirror;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;

public class NetworkGamePlayer : NetworkBehaviour
{
    [Header("Camera")]
    [SerializeField] public Camera playerCamera = null;

    [Header("Inputs")]
    PlayerControls playerControls;

    [Header("Physics")]
    [SerializeField] Rigidbody playerRigidBody = null;

    [Header("Visible Third Person")]
    [SerializeField] Renderer[] playerThirdPersonMesh = null;
    [SerializeField] ItemDisplay itemDisplay = null;
    [SerializeField] Animator ThirdPersonAnimator = null;
    [SerializeField] NetworkAnimator ThirdPersonNetworkAnimator = null;
    [SerializeField] NameTextHandler nameTextHandler = null;
    [SyncVar] float headXRotation;

    [SerializeField] PlayerColor playerColor;

    //Objects that move when looking up or down
    [Header("Moves with Camera X")]
    [SerializeField] GameObject head = null;
    [SerializeField] GameObject[] armBones = null;

    [Header("Visible First Person")]
    [SerializeField] Renderer[] playerFirstPersonMesh = null;
    [SerializeField] ItemDisplay itemFirstPersonDisplay = null;

    [Header("SpawnablePrefabs")]
    [SerializeField] GroundItem groundItemPrefab = null;
    [SerializeField] DoughBall doughBallPrefab = null;

    [SerializeField] float raycastLength = 4f;
    [Header("Imporant Game Facts")]
    [SyncVar]
    public int PlayerNumber;
    [SyncVar(hook =nameof(HandleScoreChange))]
    public int Score = 0;
    [SyncVar]
    public bool CanCollide = false;
    [SyncVar]
    public bool CanMove = false;
    [SerializeField] TMP_Text[] playerListNames = new TMP_Text[4];
    [SerializeField] TMP_Text[] playerListScores = new TMP_Text[4];
    [SyncVar] Vector3 cameraForward = new Vector3(0, 0, 0);

    [Header("UI")]
    [SerializeField] TMP_Text playerScoreText = null;
    [SerializeField] TMP_Text nameText = null;
    [SerializeField] TMP_Text topText = null;
    [SerializeField] TMP_Text versionText = null;
    [SerializeField] TMP_Text promptText = null;
    [SerializeField] GameObject gameMenu = null;
    [SerializeField] GameObject playerList = null;
    [SerializeField] Canvas nameCanvas = null;

    [Header("Misc")]
    [SerializeField] float moveSpeed = 5f;
    [SerializeField] float sensitivityX = -1f;
    [SerializeField] float sensitivityY = 1f;

    [SyncVar(hook = nameof(HandleNameDisplayUpdate))]
    public string DisplayName = "Loading...";

    [SyncVar(hook = nameof(HandleItemChange))]
    public Item item = new Item(Item.ItemID.EMPTY);

    public bool isLeader = false;

    //SyncVar properties, as the weaver generates them
    public Item Networkitem { get { return item; } set { item = value; } }
    public int NetworkScore { get { return Score; } set { Score = value; } }
    public int NetworkPlayerNumber { get { return PlayerNumber; } set { PlayerNumber = value; } }

    private NetworkManagerMK room;
    //Gets reference to the network room
    private NetworkManagerMK Room
    {
        get
        {
            if (room != null)
            {
                return room;
            }
            // If the singleton isn't a NetworkManagerMK, the cast gives null and the lookup
            // repeats on each access.
            return room = NetworkManager.singleton as NetworkManagerMK;
        }
    }

    public override void OnStartAuthority()//Needs Authority Over this game object
    {
        //We enables are playercamera if we have authority, then we load in all of the players controls
        playerCamera.gameObject.SetActive(true);
        playerControls = new PlayerControls();
        // Overrides must load right after the controls are created, before any action is enabled
        // or any binding display string is read for prompts.
        LoadRebinds();

        //Enables are users to move around, interact, fire, open the game menu and see the player list with the given inputs
        playerControls.Player.Enable();
        playerControls.Player.Interact.performed += Interact;
        playerControls.Player.DropItem.performed += DropItem;
        playerControls.Player.Fire.performed += Fire;
        playerControls.Player.GameMenu.performed += PauseGame;
        playerControls.Player.PlayerList.started += OpenPlayerList;
        playerControls.Player.PlayerList.canceled += ClosePlayerList;

        //If the player has changed their look sensitivity on the settings menu, we change their sensitivity when they join a new scene
        if(PlayerPrefs.GetFloat("Sensitivity") != 0)
        {
            // The sign is flipped to match the default of -1, because the yaw is subtracted in
            // HandleCameraRotation. A stored value of 0 is treated as unset and keeps the
            // defaults.
            sensitivityX = -1 * PlayerPrefs.GetFloat("Sensitivity");
            sensitivityY = PlayerPrefs.GetFloat("Sensitivity");
        }

        //We lock the cursor to the center of the screen so that the player's camera can't go randomly outside of the game
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;



        //We update the first person item displayer, then clear your item on a new scene
        itemFirstPersonDisplay.Name = item.Name;
        // The owner sees only the first-person item and not their own third-person item or name.
        itemDisplay.gameObject.SetActive(false);
        nameCanvas.gameObject.SetActive(false);

        //We update the players score text, and the game version, then clear our item
        playerScoreText.text = "Score: " + 0;
        versionText.text = Room.VersionText;
        ClearItem();
    }

    public override void OnStartClient()
    {
        //Keeps the gameplayer around through different scenes
        DontDestroyOnLoad(gameObject);

        //Sets the color of our player depending on their player number, which accessed the given material to get the main color, and transforms the users
        //mesh to the given color, this includes the player's name
        switch (PlayerNumber)
        {
            case 0:
                playerColor.SetPlayerColor(Resources.Load<Material>("Materials/Player-Default").color);
                break;
            case 1:
                playerColor.SetPlayerColor(Resources.Load<Material>("Materials/Player2").color);
                break;
            case 2:
                playerColor.SetPlayerColor(Resources.Load<Material>("Materials/Player3").color);
                break;
            case 3:
                playerColor.SetPlayerColor(Resources.Load<Material>("Materials/Player4").color);
                break;
        }

        Room.AddToGamePlayers(this);

        // Collisions stay off until the CanCollide SyncVar is true, and FixedUpdate then turns
        // them on.
        playerRigidBody.detectCollisions = false;
    }

    //Removes your game player from the roomList when the game stops, or your object gets deleted
    public override void OnStopClient() => Room.GamePlayers.Remove(this);

    public void OnDestroy()
    {
        // Only the owning client creates playerControls, so other copies skip this through the
        // null check.
        playerControls?.Player.Disable();
        Room.GamePlayers.Remove(this);
    }

    [Server]
    public void SetDisplayName(string displayName)
    {
        DisplayName = displayName;
    }



    void FixedUpdate()
    {
        // This runs for every copy, not just the owned one, so remote players also start
        // colliding. Once on, it is never turned back off here.
        if(!playerRigidBody.detectCollisions)
        {
            playerRigidBody.detectCollisions = CanCollide;
        }
        


        if (!isOwned) return;

        //Handles player movement
        HandleMovement();
    }

    void Update()
    {
        //Rotates the name canvas to face the global scope player
        RotateNameToMainPlayer();
        //Only for the main player to execute these methods
        if (!isOwned) return;
        //Handles the camera rotation, and player rotation, along with looking at objects and changing text depending on if they are near
        //something
        HandleCameraRotation();
    }


    /// <summary>
    /// This runs after the Animator has posed the bones for this frame, so the head and arm angles
    /// set here override the animation instead of being overwritten by it.
    /// </summary>
    private void LateUpdate()
    {
        //Gets the rotation of the x axis on the camera, and changes the rotation of the head and arms, so that when holding the kitchen knife and punch
        //you don't have your arms and head going in and out of the game plane
        var toCheck = ThirdPersonAnimator.GetCurrentAnimatorStateInfo(0);
        if (toCheck.IsName("Punch"))
        {
            foreach (var i in armBones)
            {
                float correctedX = i.transform.eulerAngles.x - headXRotation;

                // Between 25 and 270 the player is looking down more than 25 degrees, so the arm
                // offset is capped at 25. Looking up, e.g. 300, subtracting 300 tilts the same as
                // adding 60 because angles wrap.
                if(headXRotation < 270 && headXRotation > 25)
                {
                    correctedX = i.transform.eulerAngles.x - 25;
                }
                i.transform.eulerAngles = new Vector3(correctedX, i.transform.eulerAngles.y, i.transform.eulerAngles.z);
            }
        }

        head.transform.eulerAngles = new Vector3(headXRotation, head.transform.eulerAngles.y, head.transform.eulerAngles.z);
    }

    [Server]
    public void SrvThrowItemOnGround(bool clearItem)
    {
        //Gets the direction the player is looking
        var camForward = cameraForward;

        //Returns if no item is present
        if (item == null || item.ID == Item.ItemID.EMPTY) return;
        Debug.Log("Throwing Item on the Ground");

        //Spawns a ground item, sets its item and position on the server
        GroundItem newGroundItem = Instantiate(groundItemPrefab);
        // The ground item receives the held Item before ClearItem runs. ClearItem assigns a new
        // Item rather than changing this one, so the ground item keeps what was held.
        newGroundItem.item = item;

        newGroundItem.transform.position = playerCamera.transform.position + camForward;

        //Clears your current item
        if (clearItem)
            ClearItem();

        //Deals with physics on the server
        NetworkServer.Spawn(newGroundItem.gameObject);

        Rigidbody itemPhys = newGroundItem.gameObject.GetComponent<Rigidbody>();
        // The int overload of Random.Range excludes the max, so each axis is -12 to 11. If all
        // three are 0, normalized gives zero and the throw follows camForward alone.
        Vector3 randDirection = new Vector3(UnityEngine.Random.Range(-12, 12), UnityEngine.Random.Range(-12, 12), UnityEngine.Random.Range(-12, 12));
        randDirection = randDirection.normalized + camForward;
        // After the final normalize the impulse always has magnitude 1/3.
        itemPhys.AddForce(randDirection.normalized / 3, ForceMode.Impulse);
        itemPhys.AddTorque(new Vector3(1, 1, 1), ForceMode.Impulse);
    }

    [Command]//Command
    private void ThrowItemOnGround(bool clearItem)
    {
        

        //Gets the direction the player is looking
        var camForward = cameraForward;

        //Returns if no item is present
        if (item == null || item.ID == Item.ItemID.EMPTY) return;
        Debug.Log("Throwing Item on the Ground");

        //Spawns a ground item, sets its item and position on the server
        GroundItem newGroundItem = Instantiate(groundItemPrefab);
        newGroundItem.item = item;

        newGroundItem.transform.position = playerCamera.transform.position + camForward;


        //Clears your current item
        if (clearItem)
            ClearItem();
       

        //Deals with physics on the server
        NetworkServer.Spawn(newGroundItem.gameObject);

        Rigidbody itemPhys = newGroundItem.gameObject.GetComponent<Rigidbody>();
        Vector3 randDirection = new Vector3(UnityEngine.Random.Range(-12, 12), UnityEngine.Random.Range(-12, 12), UnityEngine.Random.Range(-12, 12));
        randDirection = randDirection.normalized + camForward;
        itemPhys.AddForce(randDirection.normalized / 3, ForceMode.Impulse);
        itemPhys.AddTorque(new Vector3(1, 1, 1), ForceMode.Impulse);
    }

    

    [Command]//Command
    void SpawnGroundItem(Vector3 dir)
    {
        //If the item is block cheese, it will spawn a ground item of shredded cheese
        if(item.ID == Item.ItemID.BLOCK_CHEESE)
        {
            //Spawns the shredded cheese
            GroundItem newGroundItem = Instantiate(groundItemPrefab);
            newGroundItem.item = new Item(Item.ItemID.SHREDDED_CHEESE);

            newGroundItem.transform.position = playerCamera.transform.position + dir * 1f;

            NetworkServer.Spawn(newGroundItem.gameObject);

            //Does Physics
            Rigidbody itemPhys = newGroundItem.gameObject.GetComponent<Rigidbody>();
            Vector3 randDirection = new Vector3(UnityEngine.Random.Range(-12, 12), UnityEngine.Random.Range(-12, 12), UnityEngine.Random.Range(-12, 12));
            randDirection = randDirection.normalized + dir;

            itemPhys.AddForce(randDirection.normalized / 3, ForceMode.Impulse);
            itemPhys.AddTorque(new Vector3(1, 1, 1), ForceMode.Impulse);

        }
        
    }

    [Command]//Command
    private void CmdInteract(InteractableItem interactableItem)
    {
        //Just calls the interactable items method to interact, this is mainly so that we can call the interactable items from the scripts themselves
        //not have to use multiple things, so we don't have to make multiple commands
        interactableItem.Interact(this);
    }

    [Command]
    private void CmdClearItem()
    {
        //Command to clear an item
        ClearItem();
    }

    private void playHitAnimation()
    {
        ThirdPersonAnimator.SetTrigger("Hit");
        ThirdPersonNetworkAnimator.SetTrigger("Hit");
    }

    private void HandleMovement()
    {
        //If the user can't move, this is mainly for the lobby so the users can't move
        if (!CanMove) return;

        //Reads the user input for moving
        Vector2 moveInput = playerControls.Player.Move.ReadValue<Vector2>();

        //Takes the forward and right direction of the camera, flattened, then scales them by the inputs, so forward is always the direction the users is looking
        Vector3 yAxisInput = playerCamera.transform.forward;
        Vector3 xAxisInput = playerCamera.transform.right;

        // Flattening stops looking up or down from lifting the player. Normalizing afterwards
        // keeps full speed: at 60 degrees down the flattened forward is only 0.5 long.
        yAxisInput.y = 0;
        xAxisInput.y = 0;

        yAxisInput = yAxisInput.normalized;
        xAxisInput = xAxisInput.normalized;
        Vector3 totalMove = moveInput.y * yAxisInput + moveInput.x * xAxisInput;

        //Set the animator to be running depending on if your moving
        ThirdPersonAnimator.SetFloat("MoveSpeed", totalMove.magnitude);
        //moveSpeed is the speed the player wants to move, and fixedDeltaTime
        //is the time from last frame, this is so that it is framerate independent
        totalMove *= moveSpeed * Time.fixedDeltaTime;

        //We Translate the given move so that we move them to the specific direction
        gameObject.transform.Translate(totalMove, Space.World);
    }

    private void HandleCameraRotation()
    {
        //Reads the input for camera rotation, move speed and time between last frame are mainly to take into account the framerate
        //so that the mouse moves independent from the framerate
        Vector2 moveInput = playerControls.Player.Look.ReadValue<Vector2>();

        //Gets the angle of the camera at the current time
        float prevRotX = playerCamera.transform.rotation.eulerAngles.x;

        //Gets the current position, and raises or lowers it the desired amount based on input, then subtracts it to avoid upside down flipping of the camera
        float rotX = playerCamera.transform.rotation.eulerAngles.x - (moveInput.y * sensitivityY * Time.fixedDeltaTime);
        // Euler x comes back in 0 to 360, with looking down in 0 to 90 and looking up in 270 to
        // 360. Anything between 90 and 270 is past vertical and snaps to the nearer limit, e.g. 95
        // becomes 90 and 265 becomes 270.
        if (rotX < 270 && rotX > 90)
        {
            if (rotX < 180)
            {
                rotX = 90;
            }
            if (rotX >= 180)
            {
                rotX = 270;
            }
        }

        //Updates the players rotation and network cameraForward so that other players can see them look up and down
        playerCamera.transform.eulerAngles = new Vector3(rotX, playerCamera.transform.rotation.eulerAngles.y, playerCamera.transform.rotation.eulerAngles.z);
        // This is sent every frame. The server stores both values in SyncVars, so other clients'
        // LateUpdate tilts the head and server-side throws use this forward direction.
        CmdChangeHeadRotation(rotX, playerCamera.transform.forward);

        //Rotation of the body along the Y axis
        Vector3 camRot = new Vector3(0, (moveInput.x * sensitivityX * Time.fixedDeltaTime), 0);

        //Subtracts camRot from the angle of the body to avoid flipping, and makes the players y axis the rotation of the camera
        transform.eulerAngles -= camRot;

        //Gets the position of camera and forward, creates a ray, and then casts it, if there is no object hit, we set the promptText as empty, to not show anything
        Vector3 camPos = playerCamera.transform.position;
        Vector3 camForward = playerCamera.transform.forward;

        Ray ray = new Ray(camPos, camForward);
        if (!Physics.Raycast(ray, out RaycastHit hit, raycastLength))
        {
            if(promptText.text != "")
                promptText.text = "";
            return;
        }

        

        //Gets the object we hit, and the names so that we can change the prompt text depending on the object
        GameObject objHit = hit.transform.gameObject;
        // Prefabs are matched by name prefix, which also matches instantiated objects whose names
        // end in "(Clone)".
        if (objHit.name.StartsWith("GroundItem"))
        {
            GroundItem gI = objHit.GetComponentInParent<GroundItem>();
            // The text is assigned only when it differs, so the TMP text isn't rebuilt every
            // frame. The same pattern is used in each branch below.
            if (promptText.text != "Press " + playerControls.Player.Interact.GetBindingDisplayString() + " to pick up " + gI.item.Name)
                promptText.text = "Press " + playerControls.Player.Interact.GetBindingDisplayString() + " to pick up " + gI.item.Name;
        }
        else if (objHit.name.StartsWith("GamePlayer"))
        {
            if (promptText.text != "Press " + playerControls.Player.Fire.GetBindingDisplayString() + " to punch")
                promptText.text = "Press " + playerControls.Player.Fire.GetBindingDisplayString() + " to punch";
        }
        else if (objHit.name.StartsWith("Oven"))
        {
            Oven currOven = objHit.GetComponentInParent<Oven>();

            // A grease bottle takes priority, so the fire prompt shows even when the oven is
            // burning.
            if(item.ID == Item.ItemID.GREASE_BOTTLE)
            {
                if (promptText.text != "Press " + playerControls.Player.Interact.GetBindingDisplayString() + " to start grease fire")
                    promptText.text = "Press " + playerControls.Player.Interact.GetBindingDisplayString() + " to start grease fire";
            }
            else if(currOven.IsOnFire)
            {
                if (promptText.text != "The oven is on fire! You can't put anything in there!")
                    promptText.text = "The oven is on fire! You can't put anything in there!";
            }
            else if(item.ID != Item.ItemID.EMPTY && currOven.item.ID == Item.ItemID.EMPTY)
            {
                if (promptText.text != "Press " + playerControls.Player.Interact.GetBindingDisplayString() + " to put " + item.Name + " in the oven")
                    promptText.text = "Press " + playerControls.Player.Interact.GetBindingDisplayString() + " to put " + item.Name + " in the oven";
            }
            else if(item.ID != Item.ItemID.EMPTY && currOven.item.ID != Item.ItemID.EMPTY)
            {
                if (promptText.text != "Press " + playerControls.Player.Interact.GetBindingDisplayString() + " to put " + item.Name + " in the oven")
                    promptText.text = "Press " + playerControls.Player.Interact.GetBindingDisplayString() + " to put " + item.Name + " in the oven";
            }
            else if(item.ID == Item.ItemID.EMPTY && currOven.item.ID != Item.ItemID.EMPTY)
            {
                if (promptText.text != "Press " + playerControls.Player.Interact.GetBindingDisplayString() + " to take " + currOven.item.Name + " out of the oven" && currOven.item.ID != Item.ItemID.EMPTY)
                    promptText.text = "Press " + playerControls.Player.Interact.GetBindingDisplayString() + " to take " + currOven.item.Name + " out of the oven";               
            }
        }
        else if (objHit.name.StartsWith("Cheese_Grater") && item.ID == Item.ItemID.BLOCK_CHEESE)
        {
            // Both angles are Euler x values, so the size of the change is the grating amount.
            // Tilting 3.7 degrees in one frame sends 3.7, whatever the direction.
            float changeInRotation = rotX - prevRotX;
            if (changeInRotation != 0)
                CmdGrateCheese(Abs(changeInRotation));
            if (promptText.text != "Look up and down to grate")
                promptText.text = "Look up and down to grate";
        }
        else if (objHit.name.StartsWith("Taco"))
        {
            if (item.CanPutOnFood)
            {
                if (promptText.text != "Press " + playerControls.Player.Interact.GetBindingDisplayString() + " to put on taco")
                    promptText.text = "Press " + playerControls.Player.Interact.GetBindingDisplayString() + " to put on taco";
            }
            else
            {
                // Without a food item, only a taco at Taco_Ready or above gets a prompt. Otherwise
                // the previous text stays.
                if (objHit.GetComponent<Taco>().Level >= Taco.Taco_Ready)
                {
                    if (promptText.text != "Press " + playerControls.Player.Interact.GetBindingDisplayString() + " to pick up Taco")
                        promptText.text = "Press " + playerControls.Player.Interact.GetBindingDisplayString() + " to pick up Taco";
                }
            }
        }
        else if (objHit.name.StartsWith("TurnIn") && item.ID == Item.ItemID.TACO)
        {
            if (promptText.text != "Press " + playerControls.Player.Interact.GetBindingDisplayString() + " to give to customer")
                promptText.text = "Press " + playerControls.Player.Interact.GetBindingDisplayString() + " to give to customer";
        }
        else
        {
            if(promptText.text != "")
                promptText.text = "";
        }
    }

    private void Interact(InputAction.CallbackContext context)
    {
        //Returns if its not performed
        if (!context.performed) return;


        //Gets the camera position, and direction
        Vector3 camPos = playerCamera.transform.position;
        Vector3 camForward = playerCamera.transform.forward;

        //If we have doughBall on or instant rise dough, we spawn a it, and call the clear item method which deletes what we had in our hands
        if(item.ID == Item.ItemID.INSTANT_RISE_DOUGH)
        {
            // CmdSpawnDoughBall checks on the server that the item is still INSTANT_RISE_DOUGH, so
            // it must be sent before CmdClearItem.
            CmdSpawnDoughBall(camForward);
            CmdClearItem();
            return;
        }

        //Creates a ray, if there is no object hit, just return and do nothing
        Ray ray = new Ray(camPos, camForward);

        if (!Physics.Raycast(ray, out RaycastHit hit, raycastLength))
            return;


        //Gets the object, if it is an interactable item, call the interact command
        GameObject obj = hit.transform.gameObject;
        // Any InteractableItem on the hit object or a parent takes priority over the TurnIn name
        // check.
        if(obj.GetComponentInParent<InteractableItem>() != null)
        {
            Debug.Log("Calling interactable item");
            CmdInteract(obj.GetComponentInParent<InteractableItem>());
        }else if (obj.name.StartsWith("TurnIn"))
        {
            if (item.ID == Item.ItemID.TACO)
            {
                //Calls the turn in game object, updates the game, then clears your item
                TurnIn turnin = obj.GetComponent<TurnIn>();
                // The turn-in is sent before the clear, so the 1000 points are awarded while the
                // taco is still held.
                CmdTurnIn(turnin);
                CmdClearItem();
            }

        }

    }

    public void DropItem(InputAction.CallbackContext context)
    {
        if (!context.performed) return;

        // This saves a command when nothing is held. ThrowItemOnGround checks again on the server.
        if (item.ID == Item.ItemID.EMPTY) return;

        ThrowItemOnGround(true);
    }

    public void Fire(InputAction.CallbackContext context)
    {
        if (!context.performed) return;

        Vector3 camPos = playerCamera.transform.position;
        Vector3 camForward = playerCamera.transform.forward;

        //Creates a ray, if there is no object hit, play hit animation and returns
        Ray ray = new Ray(camPos, camForward);

        // A miss still punches, so the animation plays whether or not anything is in range.
        if (!Physics.Raycast(ray, out RaycastHit hit, raycastLength))
        {
            //We set the animators to punch, the commands are mainly for the animation owned, because they are the only one on the server
            ThirdPersonAnimator.SetTrigger("Punch");
            ThirdPersonNetworkAnimator.SetTrigger("Punch");
            return;
        }

        //Gets the object hit, if it is a lettuce, and we have kitchen knife, we interact with the lettuce
        //If its another item, you throw it at the lettuce
        GameObject obj = hit.transform.gameObject;
        if (obj.name.StartsWith("Lettuce"))
        {
            Lettuce lettuce = obj.GetComponentInParent<Lettuce>();
            // With the knife, the lettuce is cut without a punch animation. Any other item punches
            // and launches the lettuce.
            if(item.ID == Item.ItemID.KITCHEN_KNIFE)
            {
                CmdInteract(lettuce);
                return;
            }
            ThirdPersonAnimator.SetTrigger("Punch");
            ThirdPersonNetworkAnimator.SetTrigger("Punch");

            CmdLaunchLettuce(lettuce, camForward);
            return;

        }

        ThirdPersonAnimator.SetTrigger("Punch");
        ThirdPersonNetworkAnimator.SetTrigger("Punch");
        if (obj.name.StartsWith("GamePlayer"))
        {
            //Launches the player the way the camera is facing
            NetworkGamePlayer player = obj.GetComponentInParent<NetworkGamePlayer>();
            CmdLaunchPlayer(player, playerCamera.transform.forward);
        }
    }

    private void HandleNameDisplayUpdate(string oldName, string newName)
    {
        Debug.Log("Handle Display Name Update Called");
        nameText.text = newName;
        nameTextHandler.UpdateTextLength();
    }

    private void HandleItemChange(Item oldItem, Item newItem)
    {
        //Handles the item display change for first person and third person, and then changes the top text appropriately depending
        //on what item they have
        itemDisplay.Name = newItem.Name;
        itemFirstPersonDisplay.Name = newItem.Name;
        //The top text is a TargetRpc, so only the server sends it to the player holding the item
        if (!NetworkServer.active) return;
        switch (newItem.Name)
        {
            case "raw-beef":
                ChangeTopText("Get the beef to your oven!");
                break;
            case "beef":
                ChangeTopText("Add the beef to the taco!");
                break;
            case "kitchen-knife":
                // The knife prompt appears only while a Lettuce exists in the scene.
                if(FindObjectOfType<Lettuce>() != null)
                    ChangeTopText("Cut the lettuce!");
                break;
            case "lettuce":
                ChangeTopText("Add the lettuce to the taco!");
                break;
            case "block_cheese":
                ChangeTopText("Grate the cheese!");
                break;
            case "shredded_cheese":
                ChangeTopText("Add the cheese to the taco!");
                break;
            case "taco":
                ChangeTopText("Get the taco to the customer!");
                break;
            default:
                ChangeTopText("");
                break;
        }
    }

    private void HandleScoreChange(int oldScore, int newScore)
    {
        //If the user isn't the main user, and they call this method due to the synVar being changed, all of the main users list
        //will be forced to change the users score, basically will show the other users their scores
        if(!isOwned)
        {
            foreach (var g in Room.GamePlayers)
            {
                if(g.isOwned)
                {
                    g.UpdatePlayerListScores(PlayerNumber, newScore);
                }
            }
            return;
        }
        //Updates the users oscre, and the users
        playerScoreText.text = "Score: " + newScore;
        UpdatePlayerListScores(PlayerNumber, newScore);
    }

    [Command]//Command
    private void CmdLaunchPlayer(NetworkGamePlayer player, Vector3 dir)
    {
        //Adds force to the user
        player.GetThrown(dir);
    }

    [Command]//Command
    private void CmdLaunchLettuce(Lettuce lettuce, Vector3 dir)
    {
        //Adds force to the lettuce
        lettuce.gameObject.GetComponent<Rigidbody>().AddForce(dir, ForceMode.Impulse);
    }

    [Command]//Command
    private void CmdGrateCheese(float grating)
    {
        //Increases your score by how much you grated, and changes the amount grated
        Score += (int)grating;
        ChangeAmountGrated(grating);
    }

    [Command]//Command
    private void CmdTurnIn(TurnIn turnin)
    {
        //Increases the users score as a reward for finishing the taco, then activates animations on the turnIn gameObject
        Score += 1000;
        turnin.UpdateGame();
    }

    [Command]
    private void CmdSpawnDoughBall(Vector3 dir)
    {
        //Checks if we are holding instnatRiseDough
        if (item.ID != Item.ItemID.INSTANT_RISE_DOUGH)
            return;

        //Gets rigidbody from the doughBall, spawns doughBall, and sets the thrown player number so that we don't spawn another of the
        //player spawn doughClumps
        GameObject doughClone = Instantiate(doughBallPrefab).gameObject;
        // The dough ball starts 2 units in front of the camera with an impulse of 10 along dir.
        // ThrownPlayerNumber is set before Spawn so it is in place when the object goes live.
        doughClone.transform.position = playerCamera.transform.position + dir * 2f;
        doughClone.GetComponent<DoughBall>().ThrownPlayerNumber = PlayerNumber;
        NetworkServer.Spawn(doughClone);

        Rigidbody doughBallRigid = doughClone.GetComponent<Rigidbody>();
        doughBallRigid.AddForce(dir * 10, ForceMode.Impulse);
    }

    [Command]//Command
    private void CmdChangeHeadRotation(float rotation, Vector3 cameraForwardDir)
    {
        //Sets out network headRotation and camera to the correct stuff, so that it gets updated across the network
        headXRotation = rotation;
        cameraForward = cameraForwardDir;
    }

    [TargetRpc]//TargetRPC
    private void GetThrown(Vector3 dir)
    {
        //ADds force to the user, and their yDir is raised bc they were falling down without it.
        if (dir.y < .1)
            dir.y = .1f;

        dir.y *= 5;
        dir = dir.normalized;

        // The force is applied on the owning client, which receives this TargetRpc.
        playerRigidBody.AddForce(dir * 10, ForceMode.Impulse);

        //All target calls are server called to be sent to the owner, so we play the animation to show the player they are getting hit
        playHitAnimation();

        //If the player has no item, it returns, there is no need to through something that doesn't exist
        if (item.ID == Item.ItemID.EMPTY) return;

        //Calls this target call to throw the item, so that the other users can see the items on the ground through the serverCommand
        ThrowItemOnGround(true);
    }

    [TargetRpc]//TargetRPC
    public void GetExploded(Vector3 explosionPos, float force, bool dropItem)
    {
        //Gets the distance from the bomb to the player to apply a force to the player away from bomb
        Vector3 forceToPlayers = transform.position - explosionPos;

        // The same lift is applied as in GetThrown. A player 3 units level with the bomb is pushed
        // along about (0.99,0.16,0) times force, and one directly on it is pushed straight up.
        if (forceToPlayers.y < .1)
            forceToPlayers.y = .1f;

        //SetsForce
        forceToPlayers.y *= 5;
        forceToPlayers = forceToPlayers.normalized;
        forceToPlayers *= force;
        playerRigidBody.AddForce(forceToPlayers, ForceMode.Impulse);

        //If dropItem is wanted, we call to throw your item on the ground
        if (dropItem && item.ID != Item.ItemID.EMPTY)
        {
            ThrowItemOnGround(true);
        }

    }

    [TargetRpc]//TargetRPC
    public void SetPos(Vector3 pos)
    {
        //Sets the users position
        gameObject.transform.position = pos;
    }

    [TargetRpc]
    public void SetRotation(Quaternion rotation)
    {
        //Sets the users Rotation
        gameObject.transform.rotation = rotation;
    }

    [TargetRpc]//TargetRPC
    public void ChangeTopText(string text)
    {
        //Changes the users topText, is used when they do a new task, or go and deliver their food
        topText.text = text;

    }

    [TargetRpc]//TargetRPC
    public void UpdatePlayerListNames(bool gameStart)
    {
        //If it is the setup state
        if(gameStart)
        {
            //Updates all the users name bars, and also resets their score to 0
            foreach (var g in Room.GamePlayers)
            {
                // Indexing by PlayerNumber puts each player in a fixed row, whatever their order
                // in GamePlayers.
                playerListNames[g.PlayerNumber].text = g.DisplayName;
                playerListScores[g.PlayerNumber].text = 0 + "";
            }
        }
        else
        {
            //If we are not setting up the scene, we just update their names
            foreach (var g in Room.GamePlayers)
            {
                playerListNames[g.PlayerNumber].text = g.DisplayName;
            }
        }
    }

    [TargetRpc]//TargetRPC
    private void ChangeAmountGrated(float change)
    {
        //Changes the amount that the cheese is grated to see how many refills are needed
        item.AmountGrated -= change;
        if(item.AmountGrated <= 0)
        {
            //If it is grated all of the amount, we reset the amount grated back to 300, then increment the numer of times grated to know when to destroy the cheese
            item.AmountGrated = 300;
            item.NumTimesGrated++;
            // The spawn command is sent before CmdClearItem, so the server still sees BLOCK_CHEESE
            // when SpawnGroundItem checks the held item.
            SpawnGroundItem(playerCamera.transform.forward * 0.5f);

            if(item.NumTimesGrated >= 3)
                CmdClearItem();
        }

    }

    //Mainly used for later games, this clear your item which means it turns the item into an emptyItem
    public void ClearItem() => item = new Item(Item.ItemID.EMPTY);

    //rotates the canvas to face the global game player, our main player
    [ClientCallback]
    private void RotateNameToMainPlayer()
    {
        //Makes sure that we are connected to a server
        if (!NetworkClient.active) return;

        // If more than one owned player were listed, the last one found would win. With none
        // found, the canvas is left as it is.
        NetworkGamePlayer mainPlayer = null;

        //Looks at all of the game objects to find the main one, which is who we want our name canvas to follow
        foreach (var g in Room.GamePlayers)
        {
            if (g.isOwned)
            {
                mainPlayer = g;
            }
        }
        if (mainPlayer == null) return;
        Vector3 rotation = new Vector3(0,  mainPlayer.gameObject.transform.rotation.eulerAngles.y + 90, 0);
        nameCanvas.gameObject.transform.eulerAngles = rotation;
    }

    //Absolute value function for floats
    private float Abs(float num)
    {
        if (num < 0)
            return num * -1;
        return num;
    }

    public void LoadRebinds()
    {
        //Loads in the rebind control system in the playerControls
        playerControls.LoadBindingOverridesFromJson(PlayerPrefs.GetString("Rebinds"));
    }


    public void PauseGame(InputAction.CallbackContext context)
    {
        //We turn on the game menu, we disable the player from moving around, and turnthe cursor to freemode
        gameMenu.SetActive(true);
        // This disables every action, including GameMenu, until UnpauseGame enables them again.
        // Enable turns on every map of the asset, not only Player.
        playerControls.Disable();
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    public void UnpauseGame()
    {
        //Turns off the game menu, re enables the player controler, and locks the cursor to the center to control the camera
        //Used for the pause UI menu to unpause the game
        gameMenu.SetActive(false);
        playerControls.Enable();
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    /// <summary>
    /// playerNumber indexes arrays of four, so it must be 0 to 3 or the index throws.
    /// </summary>
    public void UpdatePlayerListScores(int playerNumber, int score)
    {
        //Update a given players score
        playerListScores[playerNumber].text = score + "";
    }

    private void OpenPlayerList(InputAction.CallbackContext context)
    {
        //Opens the player score list
        playerList.gameObject.SetActive(true);
    }
    private void ClosePlayerList(InputAction.CallbackContext context)
    {
        //Closes the player score list
        playerList.gameObject.SetActive(false);
    }
}
