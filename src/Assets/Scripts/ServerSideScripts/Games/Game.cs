/*
 * Base class for a round, shared by the game modes. StartGame puts each player at the spawn point
 * for their number and shows the countdown. Subclasses call BaseGameUpdate every physics tick; it
 * respawns fallen players and drives HandleCountdownAndEndTimer. That method counts down the
 * start, then lets players move. EndGame picks the winner, restarts the timer at 10 and sets
 * isEnding, which switches the same timer to a return-to-menu countdown and then a scene change.
 */
using Mirror;
using UnityEngine;

public abstract class Game : NetworkBehaviour
{
    [Header("All Games")]
    [SerializeField]
    protected Transform[] spawnLocations;
    //location that "server" items spawn until needed.
    //spawns and stays still in mid-air for use in the start game function.
    [SerializeField]
    public Transform ultraSpawnLocation;
    [SerializeField]
    protected GroundItem groundItemPrefab;
    [SerializeField]
    protected float countDown = 5f;
    [SerializeField]
    protected int lastCountDown = 5;
    protected bool isEnding = false;

    [SerializeField]
    [Scene]
    private string mainMenu;
    protected string winnerName = string.Empty;

    //Reference to network room
    protected NetworkManagerMK room;
    /// <summary>
    /// Casts the network manager singleton once and caches it; the result is null if the manager
    /// isn't a NetworkManagerMK.
    /// </summary>
    protected NetworkManagerMK Room
    {
        get
        {
            if (room != null) { return room; }
            return room = NetworkManager.singleton as NetworkManagerMK;
        }
    }

    [Server]
    public virtual void StartGame()
    {
        foreach(NetworkGamePlayer player in Room.GamePlayers)
        {
            // Spawn points are indexed by PlayerNumber, so spawnLocations must cover every player
            // number in use.
            player.gameObject.transform.position = spawnLocations[player.PlayerNumber].position;
            player.gameObject.transform.rotation = spawnLocations[player.PlayerNumber].rotation;
            player.gameObject.GetComponent<Rigidbody>().velocity *= 0;
            player.CanCollide = true;
            player.ChangeTopText("Game Starts In: <br>" + lastCountDown);
        }
    }

    [Server]
    protected void BaseGameUpdate()
    {
        foreach(NetworkGamePlayer player in Room.GamePlayers)
        {
            if(player.transform.position.y < -25)
            {
                player.SetPos(spawnLocations[player.PlayerNumber].position);
                player.SetRotation(spawnLocations[player.PlayerNumber].rotation);
            }
        }

        HandleCountdownAndEndTimer();
    }

    [Server]
    protected void HandleCountdownAndEndTimer()
    {
        if (countDown > 0f&& !isEnding)
        {
            countDown -= Time.fixedDeltaTime;
            // The on-screen number drops once per whole second: with countDown at 5 and
            // lastCountDown at 5, crossing 4.0 shows 4, crossing 3.0 shows 3, and so on.
            if(countDown <= lastCountDown - 1)
            {
                lastCountDown--;
                foreach(NetworkGamePlayer player in Room.GamePlayers)
                {
                    player.ChangeTopText("Game Starts In: <br>" + lastCountDown);
                }
            }
        }
        //if game countdown is done allow players to move.
        else if(Room.GamePlayers[0] != null && !Room.GamePlayers[0].CanMove && !isEnding)
        {
            foreach(NetworkGamePlayer player in Room.GamePlayers)
            {
                player.CanMove = true;
                player.ChangeTopText("");
            }
        }

        // The same whole-second stepping is reused after EndGame, with the winner text instead of
        // the start text.
        if (countDown > 0f && isEnding)
        {
            countDown -= Time.fixedDeltaTime;
            if(countDown <= lastCountDown - 1)
            {
                lastCountDown--;
                foreach(NetworkGamePlayer player in Room.GamePlayers)
                {
                    player.ChangeTopText("Winner <br>" + winnerName + "<br> Return to menu in: " + lastCountDown);
                }
            }
        }
        else if(isEnding)
        {
            //the scene change is asked for once, the game stops updating while the menu loads
            enabled = false;
            Room.ServerChangeScene(mainMenu);
        }
    }

	[Server]
	public virtual void UpdateGame(Object o)
	{
	}

	[Server]
    public void EndGame()
    {
        // Both values are reset so the ending countdown always runs from 10, however the start
        // countdown ended.
        lastCountDown = 10;
        countDown = 10;

        // A player needs a score above 0 to be picked, and the strict comparison keeps the first
        // of any tied players; if no one scores, winnerName keeps its previous value.
        int highestScore = 0;
        foreach(NetworkGamePlayer player in Room.GamePlayers)
        {
            if(player.Score > highestScore)
            {
                winnerName = player.DisplayName;
                highestScore = player.Score;
            }
        }

        foreach(NetworkGamePlayer player in Room.GamePlayers)
        {
            player.ChangeTopText("Winner <br>" + winnerName + "<br> Return to menu in: " + lastCountDown);
        }
        // Set last; from the next tick the start branch is skipped and the ending branch runs.
        isEnding = true;
    }
}
