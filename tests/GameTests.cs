/*
 * Tests the tile puzzle end to end by seeding Unity's random state, building a Program, feeding it
 * text commands and advancing Engine time, then checking the cell hierarchy under gm.contain, the
 * text from Print, and everything written to the console. Each test gets a fresh PlayerPrefs file
 * and a fresh console writer from the constructor. Tests run one at a time because the random
 * state, console and PlayerPrefs path are static. The helpers share one convention: a cell with
 * one child is empty, and a cell with more holds its item at child 1.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the example's scene with a player's commands and reads the results from the scene and
/// from what the stand-ins print. Seeds fix where items spawn.
/// </summary>
public class GameTests
{
    // With this seed no match happens in the first swipes; with the other two white triggers start
    // side by side.
    const int calm = 4, match = 14;
    /// <summary>
    /// Collects all console text of the current test; tests check service messages such as ads,
    /// sharing, sound and the leaderboard against it.
    /// </summary>
    readonly StringWriter output = new StringWriter();

    /// <summary>
    /// xUnit builds a new instance for every test, so this runs before each one.
    /// </summary>
    public GameTests()
    {
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "tile-puzzle-test-prefs.txt");
        // Removing the file keeps saved best scores and mute flags from earlier tests out of this
        // one; File.Delete does not throw when the file is absent.
        File.Delete(PlayerPrefs.path);
        System.Console.SetOut(output);
    }

    [Fact]
    public void StartBuildsTheBoardAndShowsTheSavedBest()
    {
        // Saved before Start so the new game reads it at construction.
        PlayerPrefs.SetInt(Constance.BEST, 7);
        Program game = Start(calm, false);
        // A 7 by 7 board, so 49 cells.
        Assert.Equal(49, game.gm.contain.childCount);
        // Cells are indexed [column, row] and named "column_row".
        Assert.Equal("3_5", game.gm.arrIndex[3, 5].name);
        // Neighbors come in left, up, right, down order, with up being row minus one; a missing
        // neighbor at an edge prints "-".
        Assert.Equal("-,-,1_0,0_1", Neighbors(game, 0, 0));
        Assert.Equal("2_3,3_2,4_3,3_4", Neighbors(game, 3, 3));
        Assert.Equal("5_6,6_5,-,-", Neighbors(game, 6, 6));
        Assert.Contains("best 7", game.Print());
    }

    [Fact]
    public void PlayPlacesTheStartingItems()
    {
        Program game = Start(calm, false);
        game.Command("play");
        ItemController[] items = Items(game);
        Assert.Equal(14, items.Length);
        Assert.Equal(3, items.Count(i => i.ItemColor == ColorType.White && i.GetComponent<BoxCollider2D>().enabled));
        Assert.Equal(4, items.Count(i => i.ItemColor == ColorType.Gray && i.Type == ItemType.Block));
        Assert.Equal(7, items.Count(i => i.ItemColor == ColorType.Yellow));
        Assert.False(game.btnPlay.activeSelf);
        Assert.True(game.gm.txtTarget.transform.parent.gameObject.activeSelf);
        // The status line is checked only after the play command's time has run.
        Engine.Run(Program.commandTime);
        Assert.Contains("score 0  best 0  meter 0%  Use Block 2", game.Print());
    }

    [Fact]
    public void SwipesSlideFreeItemsAndFillTheMeter()
    {
        Program game = Start(calm);
        string[] commands = { "left", "up", "right", "down" };
        for (int d = 0; d < 4; d++)
        {
            // Records each item's cell before the swipe; parents are compared right after Command,
            // before any time runs.
            var before = Items(game).ToDictionary(i => i, i => i.transform.parent);
            game.Command(commands[d]);
            foreach (var (item, cell) in before)
            {
                // Free items slide along the swipe, at most five cells, to a wall or a taken cell;
                // blocks stay.
                Transform at = cell;
                // Walks from the old cell along direction d, which matches lstNeighbor's order,
                // counting cells until it reaches the item's new cell; blocks skip the walk with
                // zero steps.
                int steps = 0;
                for (; at != item.transform.parent && item.Type != ItemType.Block; steps++)
                    at = at.GetComponent<IndexController>().lstNeighbor[d].transform;
                // The cell beyond the landing cell: null at a wall.
                GameObject next = at.GetComponent<IndexController>().lstNeighbor[d];
                // A row holds 7 cells, so the five-cell cap matters: an item leaving column 6 on a
                // left swipe stops at column 1 after five steps, not at column 0.
                Assert.True(item.Type == ItemType.Block ? at == item.transform.parent : steps == 5 || !next || next.GetComponent<IndexController>().State == State.Block);
            }
            Engine.Run(Program.commandTime);
            // The meter grows by 20% per swipe, giving 20, 40, 60 and 80.
            Assert.Contains("meter " + (d + 1) * 20 + "%", game.Print());
        }
        // The fifth swipe wraps the meter back to 0%.
        Do(game, "left");
        Assert.Equal(15, Items(game).Length);
        Assert.Contains("score 0  best 0  meter 0%", game.Print());
    }

    [Fact]
    public void TouchingWhiteTriggersClearTheLeftOrLowerOne()
    {
        Program game = Start(match, false);
        game.Command("play");
        ItemController[] whites = Items(game).Where(i => i.ItemColor == ColorType.White).ToArray();
        // Single also asserts that exactly one white has a white neighbor right of or above it.
        ItemController lost = whites.Single(w => whites.Any(o => RightOrAbove(o, w)));
        ItemController kept = whites.Single(o => RightOrAbove(o, lost));
        Engine.Run(Program.commandTime);
        // Unity's bool operator on a destroyed object is false, so this asserts that the left or
        // lower white was destroyed.
        Assert.False(lost);
        Assert.True(kept);
        Assert.Equal(3, Items(game).Count(i => i.ItemColor == ColorType.White));
        Assert.Equal(4, Items(game).Count(i => i.ItemColor == ColorType.Gray));
        Assert.Contains("score 1  best 0  meter 0%", game.Print());
    }

    [Fact]
    public async Task FullBoardEndsTheGameAndSavesTheBest()
    {
        Program game = Start(match);
        PlaceBlock(game);
        // The placed block counts as a taken cell, and a spawn on the full board adds nothing.
        await Task.Run(() => { Fill(game); game.gm.SpawnAItem(); }).WaitAsync(System.TimeSpan.FromSeconds(10));
        // No cell is left with only one child, so every cell is taken.
        Assert.DoesNotContain(game.gm.contain.Cast<Transform>(), c => c.childCount == 1);
        string text = game.Print();
        Assert.Contains("score 1  best 1", text);
        Assert.Contains("[game over]", text);
        Assert.True(Continue(game).interactable);
        Assert.Contains("Leaderboard " + GPGSIds.leaderboard_brain_board + ": 1", output.ToString());
        Assert.Contains("Ad: interstitial shown", output.ToString());
        game.Command("left");
        // After game over a swipe leaves the printout unchanged.
        Assert.Equal(text, game.Print());
        game.Command("share");
        Assert.Contains("Share: screenshot shared", output.ToString());
        // A new game in the same test reads the best score saved by the finished one.
        Assert.Contains("best 1", Start(calm, false).Print());
    }

    [Fact]
    public void PauseStopsGameTimeAndMovement()
    {
        Program game = Start(calm, false);
        game.Command("play");
        string board = Board(game);
        game.Command("left");
        // Right after play a swipe does not change the board.
        Assert.Equal(board, Board(game));
        Engine.Run(Program.commandTime);
        Do(game, "pause");
        // Do runs the swipe's time, so the meter reads 20% when the pause takes effect.
        Assert.Contains("meter 20%  Use Block 2  [paused]", game.Print());
        // While paused the pause button shows the "Play" sprite.
        Assert.Equal("Play", game.btnPause.transform.GetChild(1).GetComponent<Image>().sprite.name);
        Do(game, "left");
        Assert.Equal(board, Board(game));
        Assert.Contains("meter 20%", game.Print());
        game.Command("pause");
        game.Command("left");
        Assert.Equal(board, Board(game));
        Engine.Run(0.6f);
        // The appended newline makes the assertion require that nothing, such as "[paused]",
        // follows "Use Block 2".
        Assert.Contains("meter 60%  Use Block 2\n", game.Print() + "\n");
        game.Command("left");
        Assert.NotEqual(board, Board(game));
    }

    [Fact]
    public void SoundCanBeMutedAndStaysSoAfterARestart()
    {
        Program game = Start(calm);
        Do(game, "sound");
        Assert.Equal("Sound", game.btnSound.transform.GetChild(1).GetComponent<Image>().sprite.name);
        // Clears earlier output so only sounds from the next swipe are counted.
        output.GetStringBuilder().Clear();
        Do(game, "left");
        Assert.DoesNotContain("Sound:", output.ToString());
        game = Start(calm);
        // The mute flag survives a restart through PlayerPrefs.
        Assert.True(game.gm.isMute);
        Do(game, "sound");
        Assert.Equal("Mute", game.btnSound.transform.GetChild(1).GetComponent<Image>().sprite.name);
        Do(game, "left");
        Assert.Contains("Sound: Move", output.ToString());
    }

    [Fact]
    public void UseBlockPlacesAMeltingBlockInAFreeCell()
    {
        Program game = Start(calm);
        Do(game, "block");
        // Block mode enables the cells' buttons.
        Assert.True(game.gm.arrIndex[0, 0].GetComponent<Button>().enabled);
        string board = Board(game);
        Do(game, "left");
        // Swipes are ignored while a cell is being chosen.
        Assert.Equal(board, Board(game));
        Transform taken = Items(game)[0].transform.parent, free = game.gm.contain.Cast<Transform>().First(c => c.childCount == 1);
        Do(game, "cell " + taken.name.Replace('_', ' '));
        // Choosing a taken cell shows no OK button.
        Assert.False(game.gm.btnOk.activeSelf);
        Do(game, "cell " + free.name.Replace('_', ' '));
        Assert.Equal(Color.blue, free.GetComponent<Image>().color);
        // OK sits 85 units right of the chosen cell and Cancel 85 left and 85 up; a cell at (0,
        // 210) puts OK at x 85 and Cancel at (-85, 295).
        Assert.Equal(free.localPosition.x + 85, game.gm.btnOk.transform.localPosition.x);
        Assert.Equal(free.localPosition.x - 85, game.gm.btnCancel.transform.localPosition.x);
        Assert.Equal(free.localPosition.y + 85, game.gm.btnCancel.transform.localPosition.y);
        Do(game, "ok");
        Assert.Contains("Use Block 1", game.Print());
        Assert.Equal(ColorType.Gray, free.GetChild(1).GetComponent<ItemController>().ItemColor);
        // After 16 seconds the block is still there; by 18 it has melted and the cell is free
        // again.
        Engine.Run(16);
        Assert.Equal(2, free.childCount);
        Engine.Run(2);
        Assert.Equal(1, free.childCount);
        Assert.Equal(State.None, free.GetComponent<IndexController>().State);
        Do(game, "block");
        Do(game, "cell " + free.name.Replace('_', ' '));
        Do(game, "cancel");
        // Cancel leaves block mode without placing a block or spending one.
        Assert.False(game.gm.isUseBlock);
        Assert.Equal(1, free.childCount);
        Assert.Contains("Use Block 1", game.Print());
    }

    [Fact]
    public void GetMorePlaysTheVideoForTwoBlocks()
    {
        Program game = Start(calm);
        for (int i = 0; i < 2; i++)
            PlaceBlock(game);
        Assert.Contains("Get More", game.Print());
        Do(game, "block");
        Assert.Contains("Ad: rewarded video shown", output.ToString());
        Assert.Contains("Use Block 2", game.Print());
    }

    [Fact]
    public void ContinueGivesAFreshBoardUntilTheThirdVideoAndReloadStartsAgain()
    {
        Program game = Start(match);
        for (int video = 1; video < 3; video++)
        {
            Fill(game);
            // The first two continues each give a fresh 14-item board, reset the score and keep
            // the best of 1.
            Do(game, "continue");
            Assert.Equal(14, Items(game).Length);
            Assert.Contains("score 0", game.Print());
            Engine.Run(5);
            Assert.Contains("best 1", game.Print());
            Assert.DoesNotContain("[game over]", game.Print());
        }
        string board = Board(game);
        game.Command("left");
        Assert.NotEqual(board, Board(game));
        Fill(game);
        // On the third fill the continue button can no longer be pressed.
        Assert.False(Continue(game).interactable);
        Do(game, "continue");
        Assert.Contains("[game over]", game.Print());
        game.Command("reload");
        Assert.DoesNotContain("[game over]", game.Print());
        Assert.Empty(Items(game));
        // A reloaded board starts empty and holds 14 items after 2.1 seconds.
        Engine.Run(2.1f);
        Assert.Equal(14, Items(game).Length);
        Fill(game);
        // Reload makes continue available again.
        Assert.True(Continue(game).interactable);
    }

    [Fact]
    public void ShareGifAndPointerReachTheirServices()
    {
        Program game = Start(calm, false);
        foreach (string command in new[] { "share", "shot", "gif", "hover 2 3" })
            game.Command(command);
        // Starting at the first "Share" skips whatever was printed before; hover prints the cell's
        // name.
        Assert.Equal("Share: screenshot taken\nShare: screenshot shared\nGif: recording stopped\nGif: encoded\n2_3\n", output.ToString().Substring(output.ToString().IndexOf("Share")));
    }

    [Fact]
    public void EveryTwentyFifthPointAddsAYellowTrigger()
    {
        Program game = Start(calm);
        // Setting Score directly; 24 adds nothing, while reaching 25 adds two items, exactly one
        // of them a yellow trigger with its collider on.
        game.gm.Score = 24;
        Assert.Equal(15, Items(game).Length);
        game.gm.Score = 25;
        ItemController[] items = Items(game);
        Assert.Equal(17, items.Length);
        Assert.Single(items, i => i.ItemColor == ColorType.Yellow && i.GetComponent<BoxCollider2D>().enabled);
    }

    // True when item sits in the cell right of or above other.
    static bool RightOrAbove(ItemController item, ItemController other)
    {
        float x = item.transform.position.x - other.transform.position.x, y = item.transform.position.y - other.transform.position.y;
        return x == 210 && y == 0 || x == 0 && y == 210;
    }

    static Program Start(int seed, bool play = true)
    {
        // Seeding before the Program is built makes every spawn in the test repeatable.
        UnityEngine.Random.InitState(seed);
        Program game = new Program();
        if (play)
            Do(game, "play");
        return game;
    }

    /// <summary>
    /// Runs a command and then advances time by commandTime so its effects have settled before the
    /// next check.
    /// </summary>
    static void Do(Program game, string command)
    {
        game.Command(command);
        Engine.Run(Program.commandTime);
    }

    /// <summary>
    /// Places a block in the first empty cell, in gm.contain's child order.
    /// </summary>
    static void PlaceBlock(Program game)
    {
        foreach (string command in new[] { "block", "cell " + game.gm.contain.Cast<Transform>().First(c => c.childCount == 1).name.Replace('_', ' '), "ok" })
            Do(game, command);
    }

    static string Board(Program game)
    {
        // The first 56 characters are taken as the board drawing, so comparisons ignore the status
        // text after it.
        return game.Print().Substring(0, 56);
    }

    static ItemController[] Items(Program game)
    {
        // Returns items in gm.contain's child order; empty cells are skipped.
        return game.gm.contain.Cast<Transform>().Where(c => c.childCount > 1).Select(c => c.GetChild(1).GetComponent<ItemController>()).ToArray();
    }

    static void Fill(Program game)
    {
        // Spawns until the game reports it is over.
        while (!game.gm.IsOver)
            game.gm.SpawnAItem();
        Engine.Run(Program.commandTime);
    }

    static Button Continue(Program game)
    {
        // The continue button is child 1 of the game-over panel.
        return game.gm.overObj.transform.GetChild(1).GetComponent<Button>();
    }

    static string Neighbors(Program game, int column, int row)
    {
        // Uses Unity's bool operator, so a null or destroyed neighbor prints "-".
        return string.Join(",", game.gm.arrIndex[column, row].GetComponent<IndexController>().lstNeighbor.Select(n => n ? n.name : "-"));
    }
}
