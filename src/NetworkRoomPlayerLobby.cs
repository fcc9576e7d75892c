using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NetworkRoomPlayerLobby : NetworkBehaviour
{
    [Header("UI")]
    [SerializeField] GameObject lobbyUI = null;
    [SerializeField] TMP_Text[] playerNameTexts = new TMP_Text[4];
    [SerializeField] TMP_Text[] playerReadyTexts = new TMP_Text[4];
    [SerializeField] TMP_Text lobbyCodeText = null;
    [SerializeField] TMP_Text gameModeText = null;
    [SerializeField] Button gameModeButton = null;
    [SerializeField] Button startGameButton = null;

    [Header("Imporant Lobby Facts")]
    [SyncVar(hook = nameof(HandleDisplayNameChange))]
    public string DisplayName = "Loading...";
    [SyncVar(hook = nameof(HandleReadyStatusChange))]
    public bool IsReady = false;
    [SyncVar(hook = nameof(HandleGameModeChange))]
    public string GameMode = "Classic";

    public bool isLeader = false;

    //The scene the game starts in, the first map of the chosen game mode
    public string SelectedMap => Room.GameModeAndMap[GameMode][0];

    public string NetworkDisplayName { get { return DisplayName; } set { DisplayName = value; } }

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
            return room = NetworkManager.singleton as NetworkManagerMK;
        }
    }

    public override void OnStartAuthority()
    {
        //Sends the name the player chose on the main menu to the server, then shows the lobby
        CmdSetDisplayName(PlayerNameInput.displayName);
        lobbyUI.SetActive(true);
    }

    public override void OnStartServer()
    {
        //A player that joins later plays the game mode the leader already chose
        if (Room.RoomPlayers.Count > 0)
        {
            GameMode = Room.RoomPlayers[0].GameMode;
        }
    }

    public override void OnStartClient()
    {
        //Keeps the room player around through different scenes, the leader is always the first room player
        DontDestroyOnLoad(gameObject);
        if (isLeader)
        {
            Room.RoomPlayers.Insert(0, this);
        }
        else
        {
            Room.RoomPlayers.Add(this);
        }
        UpdateDisplay();
    }

    //Removes the room player from the roomList when it stops, or gets replaced by a game player
    public override void OnStopClient()
    {
        Room.RoomPlayers.Remove(this);
        UpdateDisplay();
    }

    private void HandleDisplayNameChange(string oldName, string newName) => UpdateDisplay();
    private void HandleReadyStatusChange(bool oldReady, bool newReady) => UpdateDisplay();
    private void HandleGameModeChange(string oldMode, string newMode) => UpdateDisplay();

    public void UpdateDisplay()
    {
        //Only the main player shows the lobby, so the other players pass the update on to it
        if (!isOwned)
        {
            foreach (var player in Room.RoomPlayers)
            {
                if (player.isOwned)
                {
                    player.UpdateDisplay();
                    break;
                }
            }
            return;
        }

        //Shows every room player's name and ready state, empty places wait for a player
        for (int i = 0; i < playerNameTexts.Length; i++)
        {
            bool hasPlayer = i < Room.RoomPlayers.Count;
            playerNameTexts[i].text = hasPlayer ? Room.RoomPlayers[i].DisplayName : "Waiting For Player...";
            playerReadyTexts[i].text = hasPlayer ? (Room.RoomPlayers[i].IsReady ? "Ready" : "Not Ready") : string.Empty;
        }
        lobbyCodeText.text = "Lobby Code: " + Room.LobbyCode;
        gameModeText.text = "Game Mode: " + GameMode;

        //Only the leader chooses the game mode and starts the game, once every player is ready
        gameModeButton.gameObject.SetActive(isLeader);
        startGameButton.gameObject.SetActive(isLeader);
        startGameButton.interactable = Room.NotifyPlayersOfReadyState();
    }

    [Command]
    public void CmdSetDisplayName(string displayName)
    {
        DisplayName = displayName;
    }

    [Command]
    public void CmdReadyUp()
    {
        IsReady = !IsReady;
    }

    [Command]
    public void CmdChangeGameMode()
    {
        //Steps to the next game mode, every room player gets the same one
        if (!isLeader) return;

        int next = (Room.OrderedGamemodes.IndexOf(GameMode) + 1) % Room.OrderedGamemodes.Count;
        foreach (var player in Room.RoomPlayers)
        {
            player.GameMode = Room.OrderedGamemodes[next];
        }
    }

    [Command]
    public void CmdStartGame()
    {
        if (!isLeader) return;

        Room.StartGame();
    }
}
