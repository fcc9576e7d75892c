/*
 * Plays full rounds on the host through keyboard and mouse input, each started by Play.StartRound
 * with Ann hosting and Bob joined remotely. Players are turned with Play.Face, which turns a
 * compass yaw into a mouse look of 50 units per degree over the shortest way round, and items on
 * the ground are found through their GroundItem components. The Classic fact walks the whole
 * recipe to a win and the return to the lobby, while ControlTests covers movement, punching, the
 * menus and the two special items. A few positions are set directly to put an object within reach
 * without walking there.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class RoundTests
{
    /// <summary>
    /// E picks up and interacts; the left mouse button cuts and punches.
    /// </summary>
    const string E = "<Keyboard>/e", Mouse = "<Mouse>/leftButton";

    // A Classic round from the countdown through beef, lettuce and cheese to the winner and back to the lobby.
    [Fact]
    public void ClassicTacoRoundPlaysToTheWinner()
    {
        Play.StartRound();
        NetworkGamePlayer me = Play.Me;
        // Movement is locked during the five-second countdown, and 5.1 s gets just past its end.
        Assert.False(me.CanMove);
        Play.Do("wait 5.1");
        Assert.True(me.CanMove);
        Assert.Equal("", Play.Text("TopText"));

        // The raw beef spawns at (0, 1.6, 3), ahead of a player facing +z, so E picks it up
        // without turning.
        Assert.Equal(new Vector3(0, 1.6f, 3), Play.Items(Item.ItemID.RAW_BEEF).Single().transform.position);
        Play.Do("wait 0.02");
        Assert.Equal("Press E to pick up raw-beef", Play.Text("PromptText"));
        Play.Key(E);
        Assert.Equal(Item.ItemID.RAW_BEEF, me.item.ID);
        Play.Face(90);
        // Facing +x aims at Oven0; E moves the held beef into the oven and leaves the hand empty.
        Play.Key(E);
        Oven oven = Play.Find<Oven>("Oven0");
        Assert.Equal(Item.ItemID.RAW_BEEF, oven.item.ID);
        Assert.Equal(Item.ItemID.EMPTY, me.item.ID);
        Play.Do("wait 10");
        // The score grows while the beef cooks: 900 to 1000 after 10 s, and 3300 to 3400 after 31
        // s, when it has become BEEF.
        Assert.InRange(me.Score, 900, 1000);
        Play.Do("wait 21");
        Assert.Equal(Item.ItemID.BEEF, oven.item.ID);
        Assert.InRange(me.Score, 3300, 3400);

        int score = me.Score;
        Play.Key(E);
        Play.Face(180);
        Play.Key(E);
        // Taking the cooked beef out and putting it on the taco behind the player, at yaw 180,
        // adds exactly 500.
        Assert.Equal(score + 500, me.Score);
        Play.Do("wait 0.02");
        Lettuce lettuce = Object.FindObjectOfType<Lettuce>();
        // (-2.12, 1.6, 2.12) is about 3 units out (2.12 times the square root of 2) at yaw 315,
        // the direction between -x and +z, so it is within the knife's reach.
        lettuce.transform.position = new Vector3(-2.12f, 1.6f, 2.12f);
        Play.Face(0);
        Play.Key(E);
        Assert.Equal(Item.ItemID.KITCHEN_KNIFE, me.item.ID);
        // From yaw 0, Face(315) gives ((315 - 0) % 360 + 540) % 360 - 180 = -45, a 45 degree turn
        // left sent as look -2250.
        Play.Face(315);
        score = me.Score;
        // Twenty clicks add 2000 in total and cut the lettuce through, destroying its object; E
        // then picks up the cut lettuce.
        for (int i = 0; i < 20; i++) Play.Key(Mouse);
        Assert.Equal(score + 2000, me.Score);
        // Unity's overloaded == makes a destroyed object compare equal to null.
        Assert.True(lettuce == null);
        Play.Key(E);
        Assert.Equal(Item.ItemID.LETTUCE, me.item.ID);
        Play.Face(180);
        Play.Key(E);
        Play.Do("wait 0.02");
        // Once the lettuce is on the taco, one block of cheese lies on the ground.
        Assert.Single(Play.Items(Item.ItemID.BLOCK_CHEESE));

        Play.Face(0);
        Play.Key(E);
        // Facing 45 with the cheese in hand, each round of four vertical looks grates it; the loop
        // ends when the hand empties or after 30 rounds.
        Play.Face(45);
        score = me.Score;
        for (int i = 0; i < 30 && me.item.ID == Item.ItemID.BLOCK_CHEESE; i++)
        {
            foreach (string look in new[] { "look 0 -500", "look 0 500", "look 0 500", "look 0 -500" })
            {
                Play.Do(look);
                // shredded cheese falls out of the way, as gravity would take it
                foreach (GroundItem shred in Play.Items(Item.ItemID.SHREDDED_CHEESE)) shred.transform.position = new Vector3(2.12f, 1.6f, -2.12f);
            }
        }
        Assert.Equal(Item.ItemID.EMPTY, me.item.ID);
        // Grating adds 890 to 960 and leaves three shreds, each moved to (2.12, 1.6, -2.12) at yaw
        // 135, where the loop below takes each one to the taco at yaw 180.
        Assert.InRange(me.Score - score, 890, 960);
        Assert.Equal(3, Play.Items(Item.ItemID.SHREDDED_CHEESE).Length);
        Taco taco = Object.FindObjectOfType<Taco>();
        for (int i = 0; i < 3; i++)
        {
            Play.Face(135);
            Play.Key(E);
            Play.Face(180);
            Play.Key(E);
        }
        Play.Do("wait 0.02");
        // Three shreds bring the taco to Taco_Ready, and only then does the prompt offer to pick
        // it up.
        Assert.Equal(Taco.Taco_Ready, taco.Level);
        Assert.Equal("Press E to pick up Taco", Play.Text("PromptText"));
        Play.Key(E);
        Assert.Equal(Item.ItemID.TACO, me.item.ID);
        Play.Face(270);
        score = me.Score;
        Play.Key(E);
        // Delivering the taco at yaw 270 adds 1000, and a second later Ann is named winner with
        // nine seconds left before the return.
        Assert.Equal(score + 1000, me.Score);
        Play.Do("wait 1");
        Assert.Equal("Winner <br>Ann<br> Return to menu in: 9", Play.Text("TopText"));

        // Printed captures console output for the last 9.1 s so the return to the menu can be
        // checked for printed exceptions.
        Assert.DoesNotContain("Exception", Play.Printed(() => Play.Do("wait 9.1")));
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        // Back in the lobby the same two players are room players again, in order, and Ann is
        // still leader.
        Assert.Equal(new[] { "Ann", "Bob" }, Play.Room.RoomPlayers.Select(p => p.DisplayName));
        Assert.True(Play.Room.RoomPlayers[0].isLeader);
        Assert.Equal("Ann", Play.Text("PlayerName0"));
    }
}

public class ControlTests
{
    const string E = "<Keyboard>/e", Mouse = "<Mouse>/leftButton";

    // Moving, turning, prompts, dropping, punching another player, pause, player list, falling out.
    [Fact]
    public void PlayerControlsMoveLookDropPunchPauseAndList()
    {
        Play.StartRound();
        NetworkGamePlayer me = Play.Me, bob = Play.Other;
        Play.Do("wait 5.1");
        // E picks up the beef ahead and Q drops it at (0, 1.6, 1), one unit in front of the player
        // at the origin.
        Play.Key(E);
        Play.Key("<Keyboard>/q");
        Assert.Equal(Item.ItemID.EMPTY, me.item.ID);
        Assert.Equal(new Vector3(0, 1.6f, 1), Play.Items(Item.ItemID.RAW_BEEF).Single().transform.position);

        Play.Face(90);
        Play.Do("look 4500");
        Assert.Equal(90f, me.transform.eulerAngles.y, 2);
        // Facing +x, half a second of W and then half a second of A moves about 2.6 along +x and
        // then 2.6 along +z, which lies to the left of +x.
        Play.Do("press <Keyboard>/w", "wait 0.5", "release <Keyboard>/w", "press <Keyboard>/a", "wait 0.5", "release <Keyboard>/a");
        Assert.Equal(2.6f, me.transform.position.x, 1);
        Assert.Equal(2.6f, me.transform.position.z, 1);

        // Bob is placed two units ahead holding lettuce, so the prompt offers a punch; the punch
        // sends him off at more than 5 units per second and his lettuce lands on the ground.
        bob.transform.position = me.transform.position + new Vector3(2, 0, 0);
        bob.Networkitem = new Item(Item.ItemID.LETTUCE);
        Play.Do("wait 0.02");
        Assert.Equal("Press LMB to punch", Play.Text("PromptText"));
        Play.Key(Mouse);
        Assert.True(bob.GetComponent<Rigidbody>().velocity.magnitude > 5);
        Assert.Equal(Item.ItemID.EMPTY, bob.item.ID);
        Assert.Single(Play.Items(Item.ItemID.LETTUCE));

        Play.Do("press <Keyboard>/escape", "release <Keyboard>/escape");
        Assert.True(Play.Shown("GameMenu"));
        // Pause shows GameMenu and unlocks the cursor, and W moves nothing until Resume hides the
        // menu and locks the cursor again.
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Vector3 paused = me.transform.position;
        Play.Do("press <Keyboard>/w", "wait 0.2", "release <Keyboard>/w");
        Assert.Equal(paused, me.transform.position);
        Play.Do("click ResumeButton");
        Assert.False(Play.Shown("GameMenu"));
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

        // The player list is shown only while Tab is held.
        Play.Do("press <Keyboard>/tab");
        Assert.True(Play.Shown("PlayerList"));
        Assert.Equal("Ann", Play.Text("ListName0"));
        Assert.Equal("Bob", Play.Text("ListName1"));
        Assert.Equal(me.Score.ToString(), Play.Text("ListScore0"));
        Play.Do("release <Keyboard>/tab");
        Assert.False(Play.Shown("PlayerList"));

        // Falling to y = -30 puts the player back at the origin within one short wait.
        me.transform.position = new Vector3(0, -30, 0);
        Play.Do("wait 0.02");
        Assert.Equal(Vector3.zero, me.transform.position);
    }

    // A grease fire empties the oven for 10 s; instant-rise dough rises on touch and launches the players near it.
    [Fact]
    public void GreaseFireAndInstantRiseDough()
    {
        Play.StartRound();
        NetworkGamePlayer me = Play.Me, bob = Play.Other;
        Play.Do("wait 5.1");
        // At the start one extra item, grease or dough, sits at one of the four knife spawns; 22 s
        // later there are two.
        GroundItem[] extras = Play.Items(Item.ItemID.GREASE_BOTTLE).Concat(Play.Items(Item.ItemID.INSTANT_RISE_DOUGH)).ToArray();
        Transform[] knifeSpawns = Enumerable.Range(0, 4).Select(i => Play.Find<Transform>("KnifeSpawn" + i)).ToArray();
        Assert.Contains(Assert.Single(extras).transform.position, knifeSpawns.Select(t => t.position));
        Play.Do("wait 22");
        Assert.Equal(2, Play.Items(Item.ItemID.GREASE_BOTTLE).Length + Play.Items(Item.ItemID.INSTANT_RISE_DOUGH).Length);

        Oven oven = Play.Find<Oven>("Oven0");
        Play.Key(E);
        Play.Face(90);
        Play.Key(E);
        Assert.Equal(Item.ItemID.RAW_BEEF, oven.item.ID);
        // Using the grease on the oven with beef inside sets it on fire, shows Fire, empties the
        // hand and throws the beef onto the ground.
        me.Networkitem = new Item(Item.ItemID.GREASE_BOTTLE); // as if picked up from a knife spawn location
        Play.Key(E);
        Play.Do("wait 0.02");
        Assert.True(oven.IsOnFire);
        Assert.True(Play.Shown("Fire"));
        Assert.Equal(Item.ItemID.EMPTY, oven.item.ID);
        Assert.Equal(Item.ItemID.EMPTY, me.item.ID);
        Assert.Single(Play.Items(Item.ItemID.RAW_BEEF));
        me.Networkitem = new Item(Item.ItemID.LETTUCE);
        Play.Do("wait 0.02");
        Assert.Equal("The oven is on fire! You can't put anything in there!", Play.Text("PromptText"));
        // While the oven burns it refuses items, so the lettuce stays in hand; after 10 s the fire
        // is out and E places it.
        Play.Key(E);
        Assert.Equal(Item.ItemID.EMPTY, oven.item.ID);
        Assert.Equal(Item.ItemID.LETTUCE, me.item.ID);
        Play.Do("wait 10");
        Assert.False(oven.IsOnFire);
        Assert.False(Play.Shown("Fire"));
        Play.Key(E);
        Assert.Equal(Item.ItemID.LETTUCE, oven.item.ID);

        Play.Face(0);
        // Bob stands 2.6 ahead holding a carrot; using the dough empties the hand, and within 0.1
        // s it has risen, launched both players and knocked the carrot to the ground.
        bob.transform.position = new Vector3(0, 0, 2.6f);
        bob.Networkitem = new Item(Item.ItemID.CARROT);
        me.Networkitem = new Item(Item.ItemID.INSTANT_RISE_DOUGH);
        Play.Do("wait 0.02");
        Play.Key(E);
        Assert.Equal(Item.ItemID.EMPTY, me.item.ID);
        DoughBall dough = Object.FindObjectOfType<DoughBall>();
        Play.Do("wait 0.1");
        Assert.True(Play.Shown("RisenDough"));
        Assert.True(bob.GetComponent<Rigidbody>().velocity.magnitude > 5);
        Assert.True(me.GetComponent<Rigidbody>().velocity.magnitude > 5);
        Assert.Equal(Item.ItemID.EMPTY, bob.item.ID);
        Assert.Single(Play.Items(Item.ItemID.CARROT));
        // A further 3.1 s later the dough's object has been destroyed.
        Play.Do("wait 3.1");
        Assert.True(dough == null);
    }
}
