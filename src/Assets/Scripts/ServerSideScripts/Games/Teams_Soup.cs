/*
 * Runs only the shared respawn and countdown logic each physics tick.
 */
using Mirror;
using UnityEngine;

public class Teams_Soup : Game
{
	[ServerCallback]
	private void FixedUpdate()
    {
        BaseGameUpdate();
    }
}
