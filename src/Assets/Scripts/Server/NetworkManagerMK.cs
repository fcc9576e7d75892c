/*
 * Runs the lobby-to-match flow on top of Mirror's NetworkManager. When the server starts, it posts
 * itself to a lobby list web service and stores the returned lobby code; when the application
 * quits, it deletes that entry. Connections are accepted only while the menu scene is active, each
 * one gets a lobby player, and the first becomes leader. StartGame checks that enough players are
 * connected and all lobby players are ready, then ServerChangeScene swaps every lobby player for a
 * game player (and back again when returning to the main menu) before the base class loads the
 * scene. OnServerSceneChanged then starts the game or resets the menu in the newly loaded scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Linq;
using System.Collections.Generic;
using System;
using Mirror;


public class NetworkManagerMK : NetworkManager
{
    /// <summary>
    /// This is compared against the active scene's path, so it must hold a scene path;
    /// OnServerConnect, OnServerAddPlayer and StartGame only act while it matches.
    /// </summary>
    [Scene][SerializeField] private string menuScene = string.Empty;

    [Header("Room")]
    [SerializeField] private NetworkRoomPlayerLobby roomPlayerPrefab = null;
    /// <summary>
    /// Lower bound on numPlayers for IsReadyToStart and NotifyPlayersOfReadyState; with the default
    /// of 2, a single connected player can never start a game.
    /// </summary>
    [SerializeField]private int minPlayers = 2;

    public string VersionText = "Too Many Cooks Alpha v. 3_01";

    [Header("Game")]
    [SerializeField] private NetworkGamePlayer gamePlayerPrefab = null;

    [SerializeField]private GroundItem groundItemPrefab = null;

    /// <summary>
    /// Keeps this initial value until getLobbyCode reads a successful response; a failed request
    /// leaves it unchanged.
    /// </summary>
    public string LobbyCode = "NULLNULL";
    [SerializeField] private string lobbyListUrl = "https://lobby-list.example/tmc/lobbies";

    public List<string> OrderedGamemodes = new List<string>{"Classic", "Grocery Rush"};
    /// <summary>
    /// Maps each mode name to its map scene names; every map name here begins with "RS", the prefix
    /// ServerChangeScene and OnServerSceneChanged use to recognise a match scene.
    /// </summary>
    public Dictionary<string, string[]> GameModeAndMap = new Dictionary<string, string[]>{
        {"Classic", new string[]{"RS_Classic_01"}},
        {"Grocery Rush", new string[]{"RS_Grocery_01"}}
    };

    /// <summary>
    /// Order matters: index 0 is the player whose SelectedMap StartGame loads and whose display
    /// getLobbyCode refreshes.
    /// </summary>
    public List<NetworkRoomPlayerLobby> RoomPlayers { get; } = new List<NetworkRoomPlayerLobby>();
    /// <summary>
    /// FindPlayer searches this list and AddToGamePlayers inserts at its front.
    /// </summary>
    public List<NetworkGamePlayer> GamePlayers { get; } = new List<NetworkGamePlayer>();

    public override void OnStartServer(){
        // Loads every prefab under the Resources SpawnablePrefabs folder as the server's spawnable
        // set; OnStartClient registers the same folder on clients so spawn messages for these
        // objects can be resolved.
        spawnPrefabs = Resources.LoadAll<GameObject>("SpawnablePrefabs").ToList();
        StartCoroutine(getLobbyCode());
    }
    System.Collections.IEnumerator getLobbyCode()
    {
        // Registers this server with the lobby list under port 4999; deleteServerFromList later
        // removes the entry by the same port, so the two numbers must stay equal.
        string payload = "{\"port\": 4999, \"name\": \"A TMC Game\", \"is_private\": 1}";



        byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(payload);
        // Create a UnityWebRequest instance
        using (UnityEngine.Networking.UnityWebRequest webRequest = new UnityEngine.Networking.UnityWebRequest(lobbyListUrl, "POST"))
        {

            webRequest.uploadHandler = new UnityEngine.Networking.UploadHandlerRaw(bodyRaw);
            webRequest.downloadHandler = new UnityEngine.Networking.DownloadHandlerBuffer();
            webRequest.SetRequestHeader("Content-Type", "application/json");

            // Send the request
            yield return webRequest.SendWebRequest();

            // Check for errors
            if (webRequest.result == UnityEngine.Networking.UnityWebRequest.Result.ConnectionError ||
                webRequest.result == UnityEngine.Networking.UnityWebRequest.Result.ProtocolError)
            {
                // On failure an error is logged and nothing retries, so LobbyCode keeps its
                // previous value.
                Debug.LogError("<color=red>Error during POST request: " + webRequest.error + "</color>");
            }
            else
            {
                // Log the success response
                Debug.Log($"<color=green>POST Request Successful!</color> Status Code: {webRequest.responseCode}");

                // Process the response (assuming it's JSON)
                string jsonResponse = webRequest.downloadHandler.text;
                Debug.Log("Received Data:\n" + jsonResponse);
                // The response must be a JSON object; its "lobbycode" field becomes LobbyCode.
                Newtonsoft.Json.Linq.JObject responseObject = Newtonsoft.Json.Linq.JObject.Parse(jsonResponse);

                // Access JSON fields
                LobbyCode = (string)responseObject["lobbycode"];

                // Refreshes the first room player's display so the new code is shown; this step is
                // skipped when no room player exists yet.
                if (RoomPlayers.Count > 0) {
                    RoomPlayers[0].UpdateDisplay();
                }
            }
        }
    }

    public override void OnStartClient()
    {
        var spawnablePrefabs = Resources.LoadAll<GameObject>("SpawnablePrefabs");

        foreach (var prefab in spawnablePrefabs)
        {
            // Registering each prefab on the client lets Mirror instantiate it when the server
            // spawns one.
            NetworkClient.RegisterPrefab(prefab);
        }
    }

    public static event Action OnClientConnected;
    public static event Action OnClientDisconnected;

    public override void OnClientConnect()
    {
        base.OnClientConnect();
        // Subscribers are notified only after Mirror's own connect handling has run.
        OnClientConnected?.Invoke();
        Debug.Log("Client Connected To Server!!!");
    }

    public override void OnClientDisconnect()
    {
        base.OnClientDisconnect();
        OnClientDisconnected?.Invoke();
        Debug.Log("Client Disconnected From Server!!!");
        Debug.Log("ActiveHost: "+NetworkServer.activeHost.ToString());
        // When this process is also the host, the method stops here; otherwise the MainMenu found
        // in the scene, if any, gets its menu re-enabled.
        if (NetworkServer.activeHost) {
            return;
        }
        MainMenu mainMenu = FindObjectOfType<MainMenu>();
        if (mainMenu != null) {
            mainMenu.EnableMenuStuff();
        }
    }

    public override void OnServerConnect(NetworkConnectionToClient conn)
    {
        // Turns away new clients once the server is full.
        if (numPlayers >= maxConnections)
        {
            conn.Disconnect();
            return;
        }

        // Also turns away clients once the active scene is no longer the menu scene, so nobody
        // joins after a match scene has loaded.
        if (SceneManager.GetActiveScene().path != menuScene)
        {
            conn.Disconnect();
            return;
        }
        Debug.Log("Server Recieved Client!!!");
    }

    public override void OnServerDisconnect(NetworkConnectionToClient conn)
    {
        Debug.Log("Server Lost Client!!!");
        // A connection that never received a player object has no identity, so only connections
        // that have one are taken out of RoomPlayers.
        if (conn.identity != null)
        {
            var player = conn.identity.GetComponent<NetworkRoomPlayerLobby>();

            RoomPlayers.Remove(player);

            NotifyPlayersOfReadyState();
        }

        // Base handling runs last, so conn.identity is still reachable in the lines above.
        base.OnServerDisconnect(conn);
    }

    public override void OnServerAddPlayer(NetworkConnectionToClient conn)
    {
        // Lobby players are created only while the menu scene is active; for match scenes,
        // ServerChangeScene supplies the player objects instead.
        if (SceneManager.GetActiveScene().path == menuScene)
        {
            // The first connection to receive a lobby player becomes leader.
            bool isLeader = RoomPlayers.Count == 0;

            NetworkRoomPlayerLobby roomPlayerInstance = Instantiate(roomPlayerPrefab);

            roomPlayerInstance.isLeader = isLeader;

            NetworkServer.AddPlayerForConnection(conn, roomPlayerInstance.gameObject);
        }
    }

    public override void OnStopServer()
    {
        RoomPlayers.Clear();
    }

    /// <summary>
    /// Returns true when at least minPlayers are connected and every lobby player reports ready; an
    /// empty RoomPlayers list with enough connections still counts as ready.
    /// </summary>
    public bool NotifyPlayersOfReadyState()
    {
        if (numPlayers < minPlayers) {
            return false;
        }
        foreach (var player in RoomPlayers) {
            if (!player.IsReady) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Same rule as NotifyPlayersOfReadyState, used by StartGame; for example, with minPlayers 2
    /// and players [ready, not ready], it returns false at the second player.
    /// </summary>
    private bool IsReadyToStart()
    {
        if (numPlayers < minPlayers)
            return false;

        foreach (var player in RoomPlayers)
        {
            if (!player.IsReady)
                return false;
        }

        return true;
    }

    public override void ServerChangeScene(string newSceneName)
    {
        Debug.Log("ServerChangeScene was called "+newSceneName);
        // Lobby to match: moving from the scene named MainMenu to a scene whose name starts with
        // "RS" converts every lobby player.
        if (SceneManager.GetActiveScene().name == "MainMenu" && newSceneName.StartsWith("RS"))
        {
            // Walks backward and gives each game player its lobby index as NetworkPlayerNumber, so
            // three lobby players receive numbers 2, 1 and 0 in that order, and index 0 becomes
            // leader.
            for (int i = RoomPlayers.Count - 1; i >= 0; i--)
            {
                var conn = RoomPlayers[i].connectionToClient;

                NetworkGamePlayer gamePlayerInstance = Instantiate(gamePlayerPrefab);
                gamePlayerInstance.SetDisplayName(RoomPlayers[i].DisplayName);
                gamePlayerInstance.NetworkPlayerNumber = i;

                if (i == 0) {
                    gamePlayerInstance.isLeader = true;
                }

                // The connection's old lobby object is destroyed before the new game player takes
                // over that same connection.
                NetworkServer.Destroy(conn.identity.gameObject);

                NetworkServer.ReplacePlayerForConnection(conn, gamePlayerInstance.gameObject, true);
            }
        }
        else if (SceneManager.GetActiveScene().name.StartsWith("RS") && newSceneName == "Assets/Scenes/MainMenu.unity") {
            // Match to menu: the reverse conversion is keyed on the full main-menu scene path and
            // copies each game player's name and leader flag onto a new lobby player.
            for (int i = GamePlayers.Count - 1; i >= 0; i--)
            {
                var conn = GamePlayers[i].connectionToClient;

                NetworkRoomPlayerLobby lobbyPlayerInstance = Instantiate(roomPlayerPrefab);
                lobbyPlayerInstance.NetworkDisplayName = GamePlayers[i].DisplayName;
                lobbyPlayerInstance.isLeader = GamePlayers[i].isLeader;

                NetworkServer.Destroy(conn.identity.gameObject);

                NetworkServer.ReplacePlayerForConnection(conn, lobbyPlayerInstance.gameObject, true);
                Debug.Log("Added new RoomPlayer at Game Finish");
            }
        }
        Debug.Log("Room Players Count: "+RoomPlayers.Count.ToString());
        // Players are swapped before the base class starts loading the new scene.
        base.ServerChangeScene(newSceneName);
        
    }

    public override void OnServerSceneChanged(string sceneName) {
        Debug.Log("OnServerSceneChanged was called "+sceneName);
        // Match scenes are recognised by the "RS" prefix, and the root object named GameHandler
        // must carry a Game component.
        if (sceneName.StartsWith("RS")) {
            Scene currentScene = SceneManager.GetActiveScene();
            foreach (GameObject g in currentScene.GetRootGameObjects()) {
                
                if (g.name == "GameHandler") {
                    
                    g.GetComponent<Game>().StartGame();
                    // Player names are pushed to all game players after the game has started.
                    foreach (NetworkGamePlayer p in GamePlayers) {
                        p.UpdatePlayerListNames(true);
                    }
                }
            }
        }
        // The full scene path is compared here, so the menu is reset only when sceneName arrives
        // in that form.
        if (sceneName == "Assets/Scenes/MainMenu.unity") {
            Scene currentScene = SceneManager.GetActiveScene();
            foreach (GameObject g in currentScene.GetRootGameObjects()) {
                
                if (g.name == "MainMenu") {
                    g.GetComponent<MainMenu>().DisableStuffForNewGame();
                }
            }
            
        }
        base.OnServerSceneChanged(sceneName);
    }

    public override void OnClientSceneChanged()
    {
        // Clients compare the scene name rather than its path.
        if (SceneManager.GetActiveScene().name == "MainMenu") {
            foreach (GameObject g in SceneManager.GetActiveScene().GetRootGameObjects()) {
                
                if (g.name == "MainMenu") {
                    g.GetComponent<MainMenu>().DisableStuffForNewGame();
                }
            }
        }
        base.OnClientSceneChanged();
    }


    void DisableMainMenuStuff() {
        Scene currentScene = SceneManager.GetActiveScene();
        foreach (GameObject g in currentScene.GetRootGameObjects()) {
            
            if (g.name == "MainMenu") {
                g.GetComponent<MainMenu>().DisableStuffForNewGame();
            }
        }
    }

    public void StartGame()
    {
        // Does nothing outside the menu scene or while IsReadyToStart fails.
        if (SceneManager.GetActiveScene().path == menuScene)
        {
            

            if (!IsReadyToStart())
                return;

            // The first room player's map choice is loaded; a name starting with "RS", like those
            // in GameModeAndMap, triggers the lobby-to-game conversion in ServerChangeScene.
            ServerChangeScene(RoomPlayers[0].SelectedMap);
        }
    }

    /// <summary>
    /// Linear search by PlayerNumber that returns null when no game player has that number; Oven's
    /// FixedUpdate relies on this to pause cooking.
    /// </summary>
    public NetworkGamePlayer FindPlayer(int playerNumber) {
        foreach (NetworkGamePlayer p in GamePlayers) {
            if (p.PlayerNumber == playerNumber) {
                return p;
            }
        }
        return null;
    }
    public void AddToGamePlayers(NetworkGamePlayer player) {
        // Inserts at the front, so the most recently added player is at index 0.
        GamePlayers.Insert(0, player);
    }


    // QUIT
    // okay, we quit the game--Our server world is going to shutdown and
    // we should mark our lobby offline so no one else can join it.
    // OnApplicationQuit is the last thing called when our program closes.
    public override void OnApplicationQuit() {
        // Only a running server removes its lobby list entry.
        if (NetworkServer.active) {
            StartCoroutine(deleteServerFromList());
        }
        base.OnApplicationQuit();
    }

    System.Collections.IEnumerator deleteServerFromList()
    {
        // unity delete request: https://docs.unity3d.com/ScriptReference/Networking.UnityWebRequest.html now part of this new unity request.
        // DELETE REQUEST: 
        string url = lobbyListUrl + "/4999";

        // Deletes the entry by port, the same 4999 that getLobbyCode posts; the result is only
        // logged.
        using (UnityEngine.Networking.UnityWebRequest webRequest = new UnityEngine.Networking.UnityWebRequest(url, "DELETE"))
        {

            webRequest.downloadHandler = new UnityEngine.Networking.DownloadHandlerBuffer();

            // Send the request
            yield return webRequest.SendWebRequest();

            // Check for errors
            if (webRequest.result == UnityEngine.Networking.UnityWebRequest.Result.ConnectionError ||
                webRequest.result == UnityEngine.Networking.UnityWebRequest.Result.ProtocolError)
            {
                Debug.LogError("<color=red>Error during DELETE request: " + webRequest.error + "</color>");
            }
            else
            {
                // Log the success response
                Debug.Log($"<color=green>DELETE Request Successful!</color> Status Code: {webRequest.responseCode}");
            }
        }
    }
    
}
