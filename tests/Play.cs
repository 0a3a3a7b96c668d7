/*
 * Plays the game from end to end through Program's typed commands and checks the scene objects
 * those commands leave behind. Every test restarts with Program.Start(1), and most then load Main
 * through StartMain. Commands such as "x", "release", "jump" and "wait N" press or free buttons
 * and advance time, and the text they return is matched for scene names, music and the score line.
 * The helpers find the player by its CharacterController, and find blocks with the same downward
 * ray the game uses, so tests can prepare cells before digging. Because every test shares the
 * single engine world, the assembly attribute turns off parallel runs.
 */
using System.Linq;
using Stage;
using TelleLio.MainGameManager;
using UnityEngine;
using Xunit;

// The engine stand-in is one shared world: the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The game as the start joins it, played through typed commands.
/// </summary>
public class PlayTests
{
    /// <summary>
    /// Loads Main directly instead of digging through Title, then lets 0.05 s of frames run before
    /// the test touches the scene.
    /// </summary>
    internal static void StartMain()
    {
        Program.Start(1);
        Engine.Load("Main");
        Program.Command("wait 0.05");
    }

    /// <summary>
    /// A test that replaces the player must give the new object a CharacterController, or this
    /// lookup fails.
    /// </summary>
    internal static Transform Player() => ((CharacterController)Object.FindObjectOfType(typeof(CharacterController))).transform;

    /// <summary>The block whose cell is (x, y), found as the player's downward ray finds it.</summary>
    internal static GroundBlock Block(float x, float y)
    {
        // The ray starts one unit above cell (x, y) and is only 1 long, with triggers ignored. For
        // Block(0, -1) it runs from (0, 0, 0) to (0, -1, 0): a block centred at y 0 holds the
        // origin, which the stub's Raycast skips, so the block at y -1 is the one entered. If
        // nothing is hit, hit.collider is null and the next line throws.
        Physics.Raycast(new Vector3(x, y + 1, 0), Vector3.down, out RaycastHit hit, 1, ~0, QueryTriggerInteraction.Ignore);
        return hit.collider.GetComponent<GroundBlock>();
    }

    /// <summary>Digs the top block, which holds a ring, and lands on one that can't be mined.</summary>
    internal static void EndRound()
    {
        // Engine.Set writes the private _oParts field so that the dug block holds a ring. "x" then
        // digs and "release" frees the button, and the unmineable block below leaves the player
        // stuck, which the stuck-player test shows ends the round within the 1 s wait.
        Engine.Set(Block(0, 0), "_oParts", OParts.RING);
        Program.Command("x");
        Program.Command("release");
        Block(0, -1)._canMine = false;
        Program.Command("wait 1");
    }

    [Fact]
    public void TitleDigStartsMainOnceTheBreakEffectIsGone()
    {
        Program.Start(1);
        Assert.Contains("music Title_loop", Program.Command("x"));
        Program.Command("release");
        Program.Command("wait 1.9");
        Assert.NotNull(GameObject.Find("BreakEffect(Clone)"));
        Assert.StartsWith("Title", Program.Command("wait 0.2"));
        Assert.Null(GameObject.Find("BreakEffect(Clone)"));
        Assert.StartsWith("Main", Program.Command("wait 1"));
    }

    [Fact]
    public void GroundAddsRowsBelowTheLastAndReusesDugBlocks()
    {
        StartMain();
        var ground = (Ground)Object.FindObjectOfType(typeof(Ground));
        // Blocks count as a row by their exact y. The distinct-cell check rules out two blocks in
        // one cell. The count check holds only when the rows are one unit apart with no gap: rows
        // at 0 to -10 give 11 rows, and 0 - (-10) + 1 = 11.
        void AssertRows(float below)
        {
            var blocks = Enumerable.Range(0, ground.transform.childCount).Select(ground.transform.GetChild)
                .Where(child => child.gameObject.activeInHierarchy && child.GetComponent<GroundBlock>() != null).ToList();
            Assert.Equal(blocks.Count, blocks.Select(block => (block.position.x, block.position.y)).Distinct().Count());
            var rows = blocks.GroupBy(block => block.position.y).ToList();
            Assert.All(rows, row => Assert.Equal(6, row.Count()));
            Assert.Equal(rows.Count, rows.Max(row => row.Key) - rows.Min(row => row.Key) + 1);
            Assert.True(rows.Min(row => row.Key) < below);
        }
        AssertRows(-9);

        // The leftmost top block is kept so the test can show it is reused. After all six blocks
        // of row 0 are disabled and the player drops to -30, this same object is active again
        // below -9.
        GroundBlock first = Block(-3, 0);
        for (int x = -3; x < 3; x++)
        {
            ground.DisableBlock(Block(x, 0).GetComponent<Collider>());
        }
        Player().position = new Vector3(0, -30, 0);
        Program.Command("wait 0.5");
        Assert.True(first.gameObject.activeInHierarchy);
        Assert.True(first.transform.position.y < -9);
        AssertRows(-30);
    }

    /// <summary>
    /// An unmineable block survives "x". Once the block is mineable and holds a ring, 0.25 s with
    /// the button still held is enough to hide it and leave the ring at the block's y of 0, along
    /// with a break effect and a sound object.
    /// </summary>
    [Fact]
    public void DigHidesTheBlockBelowAndDropsItsOParts()
    {
        StartMain();
        GroundBlock block = Block(0, 0);
        block._canMine = false;
        Program.Command("x");
        Assert.True(block.gameObject.activeInHierarchy);

        block._canMine = true;
        Engine.Set(block, "_oParts", OParts.RING);
        Program.Command("wait 0.25");
        Assert.False(block.gameObject.activeInHierarchy);
        Assert.Equal(0, GameObject.Find("Ring(Clone)").transform.position.y);
        Assert.NotNull(GameObject.Find("BreakEffect(Clone)"));
        Assert.NotNull(GameObject.Find("SEStackPrefab"));
    }

    /// <summary>
    /// Each step button moves the player one unit. Holding jump for 2 s stops the player at y 5,
    /// under the CannotRise object, and after release the player falls back to rest at y 1, above
    /// the top row at 0.
    /// </summary>
    [Fact]
    public void ButtonsMoveJumpAndFallUnderTheBarrier()
    {
        StartMain();
        Program.Command("right");
        Assert.Equal(1, Player().position.x);
        Program.Command("left");
        Assert.Equal(0, Player().position.x);
        Program.Command("jump");
        Program.Command("wait 2");
        Assert.Equal(5, Player().position.y);
        Assert.True(GameObject.Find("CannotRise").transform.position.y > 5);
        Program.Command("release");
        Program.Command("wait 2");
        Assert.Equal(1, Player().position.y);
    }

    /// <summary>
    /// A single held dig goes down through all three stacked blocks. The ring copied to y 16 is
    /// removed as far away; the test compares it with == because a destroyed object equals null
    /// under the engine's overloaded equality. Each dug part is touched, so each count ends at 1.
    /// </summary>
    [Fact]
    public void TouchedOPartsAreCountedAndRemovedAndFarOnesRemoved()
    {
        StartMain();
        Engine.Set(Block(0, 0), "_oParts", OParts.RING);
        Engine.Set(Block(0, -1), "_oParts", OParts.CHALICE);
        Engine.Set(Block(0, -2), "_oParts", OParts.Ingot);
        Program.Command("x");
        GameObject far = Object.Instantiate(GameObject.Find("Ring(Clone)"), new Vector3(0, 16, 0), Quaternion.identity);
        Program.Command("wait 1.2");
        Program.Command("release");

        Assert.True(far == null);
        Assert.Null(GameObject.Find("Ring(Clone)"));
        MainGameManager manager = MainGameManager.getInstance;
        Assert.Equal((1, 1, 1), (manager.ringCount, manager.cheliceCount, manager.ingotCount));
    }

    /// <summary>
    /// After the round ends, jump no longer moves the player, who stays at y 0 in the dug cell, and
    /// within 2.5 s the board shows floor 1F and a score of 1.
    /// </summary>
    [Fact]
    public void StuckPlayerEndsTheRoundOnTheBoardAndButtonsStop()
    {
        StartMain();
        EndRound();
        Assert.True(MainGameManager.getInstance.m_GameEndFlag);
        Program.Command("jump");
        Assert.Contains("LastFloor:1F SCORE:1 ", Program.Command("wait 2.5"));
        Assert.Equal(0, Player().position.y);
    }

    /// <summary>
    /// Credit is active 1.1 s after the command, and its music starts within the next second. Two
    /// presses of space half a second apart still bring Title within 0.6 s of the second press.
    /// </summary>
    [Fact]
    public void CreditLeadsToCreditAndSpaceBackToTitleOnce()
    {
        StartMain();
        EndRound();
        Program.Command("credit");
        Assert.StartsWith("Credit", Program.Command("wait 1.1"));
        Assert.Contains("music Ending_loop", Program.Command("wait 1"));
        Program.Command("space");
        Program.Command("wait 0.5");
        Program.Command("space");
        Assert.StartsWith("Title", Program.Command("wait 0.6"));
    }
}
