/*
 * Builds in code the scene a Unity scene file would hold: the canvas and its labels, the service
 * objects, the index and item prefabs, and the buttons wired to GameManager. It then reads console
 * lines until input ends or a line reads quit. Each line becomes a click, swipe or wait. Main then
 * runs commandTime of frames, 2.5 / 0.02 = 125, and prints the board. Command, Click and Print
 * find UI parts by child position, so the order in which the constructor adds children must stay
 * as it is.
 */
using System;
using System.Linq;
using System.Text;
using Assets.GifAssets.GifReplay;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Plays the engine's part: builds the scene that a Unity scene file would hold, turns typed
/// commands into a player's clicks and swipes, runs the frames and prints the board.
/// </summary>
public class Program
{
    /// <summary>
    /// Game time run after each command, long enough for the reload's two seconds.
    /// </summary>
    public const float commandTime = 2.5f;
    public GameManager gm;
    public GameObject btnPlay, btnPause, btnSound, btnUseBlock;

    public static void Main()
    {
        Program game = new Program();
        Console.WriteLine(game.Print());
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            game.Command(line);
            Engine.Run(commandTime);
            Console.WriteLine(game.Print());
        }
    }

    public Program()
    {
        // Destroys any earlier scene, its pending calls and its timeScale, so a second Program
        // starts from an empty scene.
        Engine.Clear();
        GameObject canvas = Node("Canvas", null);
        gm = Node("GameManager", canvas).AddComponent<GameManager>();
        UIManager ui = Node("UIManager", canvas).AddComponent<UIManager>();
        ui.txtBest = Node("Best", canvas).AddComponent<Text>();
        ui.txtScore = Node("Score", canvas).AddComponent<Text>();
        ui.imgItem = Node("Meter", canvas).AddComponent<Image>();
        // Fill becomes child 0 and Percent child 1; Print reads the percent label as child 1.
        Node("Fill", ui.imgItem.gameObject).AddComponent<Image>();
        Node("Percent", ui.imgItem.gameObject).AddComponent<Text>();
        btnUseBlock = Node("BtnUseBlock", canvas, gm.OnUseBlock);
        ui.imgBlock = btnUseBlock.GetComponent<Image>();
        // Icon is child 0, Label child 1 and Badge child 2, whose Count label is its child 0, as
        // UIManager and Print expect.
        Node("Icon", btnUseBlock).AddComponent<Image>();
        Node("Label", btnUseBlock).AddComponent<Text>();
        Node("Count", Node("Badge", btnUseBlock)).AddComponent<Text>();

        GameObject services = Node("Services", null);
        services.AddComponent<AudioSource>();
        // Makes one named clip per SoundType, in enum order, because SoundManager indexes clips by
        // (int)type.
        services.AddComponent<SoundManager>().clips = Enum.GetNames(typeof(SoundType)).Select(n => new AudioClip { name = n }).ToArray();
        services.AddComponent<AdmodManager>();
        gm.leaderBoard = services.AddComponent<LeaderBoardManager>();
        gm.gif = services.AddComponent<Recorder>();
        gm.share = services.AddComponent<UniShare>();

        // Prefabs sit outside the running scene.
        GameObject index = Node("Index", null);
        // Set before any component is added, so AddComponent sees no live object and calls no
        // Awake on the prefab.
        index.isPrefab = true;
        index.AddComponent<Image>();
        index.AddComponent<Button>().enabled = false;
        index.AddComponent<IndexController>();
        Node("Label", index).AddComponent<Text>();
        gm.indexPre = index;
        GameObject item = Node("Item", null);
        item.isPrefab = true;
        item.AddComponent<Image>();
        BoxCollider2D box = item.AddComponent<BoxCollider2D>();
        // Frame skips disabled boxes, so an item built from this prefab raises no trigger while
        // its box stays disabled.
        box.enabled = false;
        // Cells are 210 apart, so items in side-by-side cells overlap.
        box.size = new Vector2(220, 220);
        item.AddComponent<ItemController>();
        item.AddComponent<MoveController>();
        Node("Shadow", item).AddComponent<Image>();
        Node("Icon", item).AddComponent<Image>();
        Node("Fill", item).AddComponent<Image>().gameObject.SetActive(false);
        gm.itemPre = item;

        gm.contain = Node("Board", canvas).transform;
        gm.tempContain = Node("Temp", canvas).transform;
        gm.overObj = Node("Over", canvas);
        gm.overObj.SetActive(false);
        // BlackBG is child 0, so BtnContinue, BtnReload and BtnShare are children 1 to 3, the
        // indexes Command uses.
        Node("BlackBG", gm.overObj).AddComponent<Image>();
        Node("BtnContinue", gm.overObj, gm.OnShowVideo);
        Node("BtnReload", gm.overObj, gm.OnReloadClick);
        Node("BtnShare", gm.overObj, gm.OnShareClick);
        gm.btnPlay = btnPlay = Node("BtnPlay", canvas, gm.OnPlayClick);
        // The lambda reads btnPause only when clicked, after the assignment, so it hands over this
        // button's own Button.
        gm.btnPause = btnPause = Node("BtnPause", canvas, () => gm.OnPauseClick(btnPause.GetComponent<Button>()));
        gm.btnSound = btnSound = Node("BtnSound", canvas, gm.OnSoundClick);
        foreach (GameObject button in new[] { btnPause, btnSound })
        {
            // Frame becomes each button's child 0 and Icon its child 1.
            Node("Frame", button).AddComponent<Image>();
            Node("Icon", button).AddComponent<Image>();
        }
        gm.btnOk = Node("BtnOk", canvas, gm.OnUseClick);
        gm.btnCancel = Node("BtnCancel", canvas, gm.OnCloseClick);
        gm.btnOk.SetActive(false);
        gm.btnCancel.SetActive(false);
        gm.paused = Node("Paused", canvas);
        gm.paused.SetActive(false);
        gm.txtTarget = Node("Target", Node("TargetPanel", canvas)).AddComponent<Text>();
        // Hides the TargetPanel parent, which hides the Target label inside it.
        gm.txtTarget.transform.parent.gameObject.SetActive(false);
        gm.sprPlay = new Sprite { name = "Play" };
        gm.sprPause = new Sprite { name = "Pause" };
        gm.sprSound = new Sprite { name = "Sound" };
        gm.sprMute = new Sprite { name = "Mute" };
        // Runs a single frame so every live script has had Start and one Update before Main first
        // prints.
        Engine.Run(Engine.step);
    }

    /// <summary>
    /// With a null parent the node is a root. With onClick it also gets an Image and a Button whose
    /// listener is that action.
    /// </summary>
    static GameObject Node(string name, GameObject parent, UnityAction onClick = null)
    {
        GameObject node = new GameObject(name);
        node.transform.SetParent(parent?.transform);
        if (onClick != null)
        {
            node.AddComponent<Image>();
            node.AddComponent<Button>().onClick.AddListener(onClick);
        }
        return node;
    }

    /// <summary>
    /// Turns one typed command into the player's click or swipe; Main then runs the frames.
    /// </summary>
    public void Command(string line)
    {
        // A blank line yields no words and does nothing.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return;
        // Only a three-word line picks a cell: "cell 3 4" gives arrIndex[3, 4], column then row,
        // as Print reads it. A word that is not a number throws FormatException; otherwise cell
        // stays null.
        GameObject cell = words.Length == 3 ? gm.arrIndex[int.Parse(words[1]), int.Parse(words[2])] : null;
        switch (words[0])
        {
            case "play": Click(btnPlay); break;
            case "left": gm.OnSwipe(Direction.Left); break;
            case "up": gm.OnSwipe(Direction.Top); break;
            case "right": gm.OnSwipe(Direction.Right); break;
            case "down": gm.OnSwipe(Direction.Bottom); break;
            case "pause": Click(btnPause); break;
            case "sound": Click(btnSound); break;
            case "block": Click(btnUseBlock); break;
            // Applies the cell's Button checks but calls IndexController.OnClick instead of the
            // button's listeners.
            case "cell": Click(cell, cell.GetComponent<IndexController>().OnClick); break;
            case "ok": Click(gm.btnOk); break;
            case "cancel": Click(gm.btnCancel); break;
            case "continue": Click(gm.overObj.transform.GetChild(1).gameObject); break;
            case "reload": Click(gm.overObj.transform.GetChild(2).gameObject); break;
            case "share": Click(gm.overObj.transform.GetChild(3).gameObject); break;
            // shot and gif call GameManager directly and skip Click's checks.
            case "shot": gm.OnShareScreenshot(); break;
            case "gif": gm.StopRecord(); break;
            case "hover": gm.OnPointerEnter(new PointerEventData { pointerCurrentRaycast = new RaycastResult { gameObject = cell } }); break;
            // "wait 1" runs 50 frames, and Main then runs its own 125 after the command.
            case "wait": Engine.Run(float.Parse(words[1])); break;
            default: Console.WriteLine("Unknown command: " + line); break;
        }
    }

    // As in the engine, hidden, disabled and non-interactable buttons take no click, and while the
    // over screen is up only its buttons do.
    void Click(GameObject target, UnityAction onClick = null)
    {
        Button button = target.GetComponent<Button>();
        // While the over screen is active, BtnPlay is ignored and only children of overObj pass.
        // The onClick passed in takes the place of the button's listeners.
        if (target.activeInHierarchy && button.enabled && button.interactable && (!gm.overObj.activeSelf || target.transform.parent == gm.overObj.transform))
            (onClick ?? button.onClick.Invoke)();
    }

    /// <summary>
    /// The board (an item's colour initial, '.' for an empty cell, '*' for the cell picked in block
    /// mode) and the labels.
    /// </summary>
    public string Print()
    {
        StringBuilder text = new StringBuilder();
        // Rows form the outer loop and columns the inner one, so each printed line is one row of
        // the 7 by 7 grid.
        for (int row = 0; row < 7; row++)
        {
            for (int column = 0; column < 7; column++)
            {
                Transform cell = gm.arrIndex[column, row].transform;
                // A cell's label is child 0, so a second child means an item sits there; its
                // colour name's first letter is printed.
                text.Append(cell.childCount > 1 ? cell.GetChild(1).GetComponent<ItemController>().ItemColor.ToString()[0] : gm.isUseBlock && cell == gm.currentIndexClick ? '*' : '.');
            }
            text.AppendLine();
        }
        UIManager ui = SingletonMono<UIManager>.Instance;
        Transform badge = ui.imgBlock.transform.GetChild(2);
        text.Append("score " + ui.txtScore.text + "  best " + ui.txtBest.text + "  meter " + ui.imgItem.transform.GetChild(1).GetComponent<Text>().text);
        // Line breaks in the button label become spaces, and the count appears only while the
        // badge is active.
        text.Append("  " + ui.imgBlock.transform.GetChild(1).GetComponent<Text>().text.Replace('\n', ' ') + (badge.gameObject.activeSelf ? " " + badge.GetChild(0).GetComponent<Text>().text : ""));
        // Flags are appended only while the over screen or the paused marker is active.
        text.Append((gm.overObj.activeSelf ? "  [game over]" : "") + (gm.paused.activeSelf ? "  [paused]" : ""));
        return text.ToString();
    }
}
