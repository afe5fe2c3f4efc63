/*
 * Runs one puzzle round on a 7×7 grid of cell objects. Start builds the cells and their neighbour
 * links, and play or restart fills the board through InitAllItem, with SpawnAItem dropping items
 * into random free cells. Each swipe calls Move five times on every listed item and adds 0.2 to a
 * fill meter, which spawns a yellow item when it reaches 1. Matches raise Score, whose setter
 * resets the meter and spawns more items, until a nearly full board sets IsOver. IsOver then runs
 * a best-score tween, a screenshot, the game-over panel and an interstitial ad. Block mode lets
 * the player spend a block charge on a free cell picked through IndexController.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Assets.GifAssets.GifReplay;
using UnityEngine.SceneManagement;

public class GameManager : SingletonMono<GameManager>, IPointerEnterHandler
{
    public LeaderBoardManager leaderBoard;
    public GameObject btnOk;
    public GameObject btnCancel;
    public Recorder gif;
    public UniShare share;
    /// <summary>
    /// Grid size; static so the arrIndex initializer can use them. SpawnIndex and its neighbour
    /// bounds checks read the same values.
    /// </summary>
    private static int column = 7;
    private static int row = 7;
    public GameObject overObj;
    public GameObject btnPlay;
    public GameObject btnPause;
    public GameObject btnSound;
    public GameObject itemPre;
    public GameObject indexPre;
    public GameObject playerPre;
    public GameObject scorePre;
    public GameObject paused;
    public Transform contain;
    public Transform tempContain;
    public Image bg;
    /// <summary>
    /// Cell objects by [column, row], filled by SpawnIndex; each cell's name holds the same indices
    /// as "column_row".
    /// </summary>
    public GameObject[,] arrIndex = new GameObject[column, row];

    public Sprite sprPlay, sprPause, sprSound, sprMute;
    private int best;
    public bool isMute = false;
    /// <summary>
    /// SpawnAItem takes an item from here before instantiating a new one; both restart paths
    /// replace it with an empty queue.
    /// </summary>
    public Queue<GameObject> queItem;
    /// <summary>
    /// Items that OnSwipe moves. SpawnAItem adds each item it spawns, and ItemController removes
    /// one when it is matched. Blocks from CreateABlock are never added, so swipes do not move
    /// them.
    /// </summary>
    public List<GameObject> lstAllCurrentItem;
    public List<int> xExist;
    public List<int> yExist;
    private int indexCount;
    private int itemCount;
    public Text txtTarget;
    private bool isPause;
    private bool isPlay;
    private bool isChangeBG;
    private Color bgCl0;
    private Color bgCl1;
    /// <summary>
    /// Counts spawns and is written into the cell label by SpawnAItem; OnReloadClick resets it,
    /// InitContinue keeps it.
    /// </summary>
    private int currentValue;
    private bool isOver;
    public bool canMove;
    /// <summary>
    /// First cell's position in contain's local space; columns step right and rows step down by
    /// itemWidth, so 7 cells span -630 to 630 on each axis (-630 + 6 × 210 = 630).
    /// </summary>
    int xPos = -630;
    int yPos = 630;
    int itemWidth = 210;
    string SOUND = "SOUND";
    private int score;
    private float timeItemDelay = 2f;
    public int countPlayGame;
    float percent;
    int blockQuanlity;
    /// <summary>
    /// Cell picked in block mode by IndexController.OnClick; CreateABlock places its block here, so
    /// a pick must come first.
    /// </summary>
    public Transform currentIndexClick;
    public Color lerpedColor;
    private Color startCl, endCl;
    int c;
    /// <summary>
    /// BtnContinue on the game-over panel is disabled when this is a multiple of 3; Start and
    /// OnReloadClick set it to 1.
    /// </summary>
    public int countVideo = 0;
    private bool canSwipe;
    /// <summary>
    /// True while block mode waits for a cell pick; IndexController.OnClick ignores clicks
    /// otherwise.
    /// </summary>
    public bool isUseBlock;

    private List<Transform> lstColumn, lstRow;
    public bool IsOver
    {
        get
        {
            return isOver;
        }

        set
        {
            isOver = value;
            // Setting false only stores the flag; all the end-of-round work runs on true.
            if (isOver)
            {
                countPlayGame++;
                leaderBoard.ScoreReport(Score);
                // Drops pending Invokes such as WaitSpawn or ChangeStateMove; ShowAdsFull is
                // scheduled after this call, so it is kept.
                CancelInvoke();
                if (Score > Best)
                {
                    // A new best counts up from Best to Score over 0.75 s through UpdateBestScore,
                    // and CompleteChangeValueBest runs at the end. For example, Best 12 and Score
                    // 20 tween 12→20. Otherwise CompleteChangeValueBest runs at once.
                    iTween.ValueTo(gameObject, iTween.Hash("from", Best, "to", Score, "time", 0.75f, "onupdatetarget", gameObject, "onupdate", "UpdateBestScore", "oncomplete", "CompleteChangeValueBest", "easetype", iTween.EaseType.easeOutQuad));
                    PlayerPrefs.SetInt(Constance.BEST, Score);
                }
                else
                {
                    CompleteChangeValueBest();
                }
                canMove = false;
                Invoke("ShowAdsFull", 1.5f);
            }
        }
    }

    void DelayOver()
    {
        
    }

    void ShowAdsFull()
    {
        SingletonMono<AdmodManager>.Instance.ShowInterstitial();
    }

    /// <summary>
    /// Final step of the end sequence, reached from either IsOver branch; the panel appears 0.15 s
    /// after the screenshot request.
    /// </summary>
    void CompleteChangeValueBest()
    {
        StopAllCoroutines();
        share.TakeScreenshot();
        Invoke("ShowAllItemOver", 0.15f);
    }

    public void SpawnScore(Vector3 pos)
    {
        
    }

    public void StopRecord()
    {
        gif.StopRecording();
        gif.EncodeToGif();
    }

    /// <summary>
    /// Reactivates every panel child, since InitContinue hides them. BtnContinue stays interactable
    /// unless countVideo is a multiple of 3: countVideo 1 or 2 enables it, and 3 disables it.
    /// </summary>
    void ShowAllItemOver()
    {
        overObj.SetActive(true);
        foreach (Transform child in overObj.transform)
        {
            if (child.gameObject.name == "BtnContinue")
            {
                if (countVideo % 3 == 0)
                {
                    child.GetComponent<Button>().interactable = false;
                }
                else
                {
                    child.GetComponent<Button>().interactable = true;
                }
            }
            child.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Ignored while block mode has turned swiping off or after the round ends. From 0 the meter
    /// reaches about 1 after five swipes, and Percent's setter then schedules a spawn; any point
    /// scored resets it to 0.
    /// </summary>
    public void OnSwipe(Direction dir)
    {
        if (!canSwipe)
            return;
        if (IsOver)
            return;
        for (int i = 0; i < 5; i++)
        {
            foreach (GameObject item in lstAllCurrentItem)
            {
                item.GetComponent<MoveController>().Move(dir);
            }
        }
        SingletonMono<SoundManager>.Instance.PlayOneShot(SoundType.Move, 1f); 
        if (Percent < 1)
            Percent += 0.2f;
    }

    public void OnShareClick()
    {
        share.ShareScreenshot();
    }

    public void OnShareScreenshot()
    {
        share.TakeScreenshotAndShare();
    }

    /// <summary>
    /// Runs on every step of the best-score tween, so the score sound repeats while the number
    /// climbs.
    /// </summary>
    void UpdateBestScore(float newValue)
    {
        SingletonMono<SoundManager>.Instance.PlayOneShot(SoundType.Score, 1f);
        Best = (int)newValue;
    }

    public bool IsPlay
    {
        get
        {
            return isPlay;
        }

        set
        {
            // Any assignment, true or false, enables swiping and refills the board through
            // InitAllItem.
            isPlay = value;
            canSwipe = true;
            InitAllItem();
        }
    }

    public int ItemCount
    {
        get
        {
            return itemCount;
        }

        set
        {
            itemCount = value;
        }
    }

    public int Best
    {
        get
        {
            return best;
        }

        set
        {
            best = value;
            SingletonMono<UIManager>.Instance.txtBest.text = best.ToString();
        }
    }

    public int Score
    {
        get
        {
            return score;
        }

        set
        {
            score = value;
            SingletonMono<UIManager>.Instance.txtScore.text = score.ToString();
            // Every change resets the meter. Any positive score spawns a white trigger through
            // SpawnItemToNext, and multiples of 25 first spawn a yellow trigger, so going from 24
            // to 25 adds two items. Setting 0, as InitAllItem does, spawns nothing.
            Percent = 0;
            if (score % 25 == 0 && score != 0)
            {
                SpawnAItem(true, false, ColorType.Yellow);
            }
            if (score > 0)
            {
                SingletonMono<SoundManager>.Instance.PlayOneShot(SoundType.Score, 1f);
                SpawnItemToNext();
            }
        }
    }
    public float Percent
    {
        get
        {
            return percent;
        }

        set
        {
            percent = value;
            // Animates the fill image from its shown value to the new one. Only a full meter uses
            // the slower eased tween, and its completion leads to WaitSpawn.
            if (percent >= 1f)
            {
                iTween.ValueTo(gameObject, iTween.Hash("from", SingletonMono<UIManager>.Instance.imgItem.fillAmount, "to", percent, "time", 0.75f, "onupdatetarget", gameObject, "onupdate", "UpdateFill", "oncomplete", "CompleteChangeFill", "easetype", iTween.EaseType.easeOutQuad));
            }
            else
            {
                iTween.ValueTo(gameObject, iTween.Hash("from", SingletonMono<UIManager>.Instance.imgItem.fillAmount, "to", percent, "time", 0.5f, "onupdatetarget", gameObject, "onupdate", "UpdateFill", "oncomplete", "CompleteChangeFill", "easetype", iTween.EaseType.linear));
            }
        }
    }

    void UpdateFill(float val)
    {
        SingletonMono<UIManager>.Instance.imgItem.fillAmount = val;
        SingletonMono<UIManager>.Instance.imgItem.transform.GetChild(1).GetComponent<Text>().text = ((int)(val * 100)) + "%";
    }

    /// <summary>
    /// Reads the field when the tween ends, so the spawn happens only if the meter is still full
    /// then.
    /// </summary>
    void CompleteChangeFill()
    {
        if (percent >= 1f)
        {
            Invoke("WaitSpawn", 0.5f);
        }
    }

    /// <summary>
    /// SpawnAItem's defaults give a yellow normal item. The meter is then emptied by writing the
    /// field and UI directly, skipping Percent's tween.
    /// </summary>
    void WaitSpawn()
    {
        SpawnAItem();
        percent = 0;
        SingletonMono<UIManager>.Instance.imgItem.fillAmount = percent;
        SingletonMono<UIManager>.Instance.imgItem.transform.GetChild(1).GetComponent<Text>().text = ((int)(percent * 100)) + "%";
    }

    public int BlockQuanlity
    {
        get
        {
            return blockQuanlity;
        }

        set
        {
            blockQuanlity = value;
            // Above 0, child 2 shows the charge count and child 1 reads "Use Block"; at 0 the
            // badge hides and the label switches to "Get More".
            if (blockQuanlity > 0)
            {
                SingletonMono<UIManager>.Instance.imgBlock.transform.GetChild(2).gameObject.SetActive(true);
                SingletonMono<UIManager>.Instance.imgBlock.transform.GetChild(1).GetComponent<Text>().text = "Use\nBlock";
                SingletonMono<UIManager>.Instance.imgBlock.transform.GetChild(2).GetChild(0).GetComponent<Text>().text = blockQuanlity + "";
            }
            else
            {
                SingletonMono<UIManager>.Instance.imgBlock.transform.GetChild(2).gameObject.SetActive(false);
                SingletonMono<UIManager>.Instance.imgBlock.transform.GetChild(1).GetComponent<Text>().text = "Get\nMore";
            }
        }
    }

    /// <summary>
    /// Places a gray Block item in currentIndexClick and marks that cell Block. IsCountdownFill
    /// makes ItemController free the cell and remove the block about 20 s later.
    /// </summary>
    public void CreateABlock()
    {
        GameObject obj = Instantiate(itemPre);
        obj.transform.SetParent(currentIndexClick);
        obj.transform.localScale = Vector3.zero;
        obj.transform.localPosition = Vector3.zero;
        obj.name = "Item";
        obj.GetComponent<ItemController>().ItemColor = ColorType.Gray;
        obj.GetComponent<ItemController>().Type = ItemType.Block;
        obj.transform.parent.gameObject.GetComponent<IndexController>().State = State.Block;
        obj.GetComponent<ItemController>().IsCountdownFill = true;
    }

    void Start()
    {
        lstColumn = new List<Transform>();
        lstRow = new List<Transform>();
        countVideo = 1;
        lstAllCurrentItem = new List<GameObject>();
        Constance.RequestBanner();
        canMove = false;
        queItem = new Queue<GameObject>();
        // A missing SOUND key reads as 0, so sound starts unmuted; the button shows sprSound when
        // muted and sprMute otherwise.
        isMute = PlayerPrefs.GetInt(SOUND) == 1;
        btnSound.GetComponent<Button>().image.sprite = isMute ? sprSound : sprMute;
        btnSound.transform.GetChild(1).GetComponent<Image>().sprite = isMute ? sprSound : sprMute;
        xExist = new List<int>();
        yExist = new List<int>();
        SpawnIndex();
        Best = PlayerPrefs.GetInt(Constance.BEST);
    }

    public void OnSoundClick()
    {
        isMute = !isMute;
        btnSound.GetComponent<Button>().image.sprite = isMute ? sprSound : sprMute;
        btnSound.transform.GetChild(1).GetComponent<Image>().sprite = isMute ? sprSound : sprMute;
        PlayerPrefs.SetInt(SOUND, isMute ? 1 : 0);
    }

    public void OnPlayClick()
    {
        IsPlay = true;
        btnPlay.SetActive(false);
        txtTarget.transform.parent.gameObject.SetActive(true);
    }

    public void OnPauseClick(Button btn)
    {
        canMove = false;
        isPause = !isPause;
        btn.transform.GetChild(1).GetComponent<Image>().sprite = isPause ? sprPlay : sprPause;
        paused.SetActive(isPause);
        // Invoke runs on scaled time, so after pausing (timeScale 0) this ChangeStateMove waits
        // until the game resumes, and movement returns 0.5 s after resuming.
        Invoke("ChangeStateMove", 0.5f);
        Time.timeScale = isPause ? 0 : 1;
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        Debug.Log(eventData.pointerCurrentRaycast.gameObject.name);
    }

    IEnumerator SpawnItemRand()
    {
        yield return new WaitForSeconds(timeItemDelay);
        StartCoroutine(SpawnItemRand());
    }

    public void InitAllItem()
    {
        // Score 0 resets the meter without spawning, and each round starts with two block charges.
        Score = 0;
        BlockQuanlity = 2;
        Percent = 0;
        // Spawns 14 items: i = 1, 5 and 7 are white triggers, and 2, 4, 6 and 8 are gray blocks.
        // The other seven (3 and 9–14) fall to the yellow branch, since the colour argument only
        // applies to triggers.
        for (int i = 1; i <= 14; i++)
        {
            SpawnAItem(i == 1 || i == 5 || i == 7, i == 2 || i == 4 || i == 6 || i == 8, ColorType.White);
        }
        Invoke("ChangeStateMove", 0.5f);
    }

    void ChangeStateMove()
    {
        canMove = true;
    }

    public void SpawnItemToNext()
    {
        SpawnAItem(true, false, ColorType.White);
    }
    public void SpawnAItem(bool isTrigger = false, bool isBlock = false, ColorType color = ColorType.Yellow)
    {
        // Rises on every call, even when the board is full and nothing spawns.
        currentValue++;
        int rand = Random.Range(0, contain.childCount);
        // 48 of the 49 cells taken, placed blocks included, ends the game, but this spawn still
        // continues and takes the last free cell; with none free it stops there.
        int taken = 0;
        foreach (Transform trans in contain)
        {
            if (trans.childCount > 1 || trans.GetComponent<IndexController>().State == State.Block)
                taken++;
        }
        if (taken >= 48)
        {
            IsOver = true;
        }
        if (taken == contain.childCount)
            return;
        // Retries until it finds a cell with only its label child and not marked Block.
        while (contain.GetChild(rand).childCount > 1 || contain.GetChild(rand).GetComponent<IndexController>().State == State.Block)
        {
            rand = Random.Range(0, contain.childCount);
        }
        // Marks the cell Block whatever the item's type. The free-cell checks above and
        // IndexController.OnClick both test this state.
        contain.GetChild(rand).GetComponent<IndexController>().State = State.Block;
        itemCount++;
        contain.GetChild(rand).GetChild(0).gameObject.SetActive(true);
        contain.GetChild(rand).GetChild(0).GetComponent<Text>().text = currentValue + "";
        GameObject obj;
        
        // Reuses a queued item when one is available; otherwise a new one is instantiated from
        // itemPre.
        if (queItem.Count > 0)
        {
            obj = queItem.Dequeue();
            obj.SetActive(true);
        }
        else
        {
            obj = Instantiate(itemPre);
        }
        obj.transform.SetParent(contain.GetChild(rand));
        // The label text was written just above, but the label is hidden as soon as the item is
        // parented.
        contain.GetChild(rand).GetChild(0).gameObject.SetActive(false);
        obj.transform.localScale = Vector3.zero;
        obj.transform.localPosition = Vector3.zero;
        obj.name = "Item";

        // Triggers take the given colour and enable their collider through Type; blocks are gray
        // and pin the cell as Block; anything else is yellow, whatever color was passed.
        if (isTrigger)
        {
            obj.GetComponent<ItemController>().ItemColor = color;
            obj.GetComponent<ItemController>().Type = ItemType.Trigger;
        }
        else if (isBlock)
        {
            obj.GetComponent<ItemController>().ItemColor = ColorType.Gray;
            obj.GetComponent<ItemController>().Type = ItemType.Block;
            obj.transform.parent.gameObject.GetComponent<IndexController>().State = State.Block;
        }
        else
        {
            obj.GetComponent<ItemController>().ItemColor = ColorType.Yellow;
        }
        lstAllCurrentItem.Add(obj);
    }


    /// <summary>
    /// With charges left, enters block mode: swiping stops and every cell turns into a cyan
    /// clickable button until OnUseClick or OnCloseClick. With none, the rewarded video is shown
    /// instead.
    /// </summary>
    public void OnUseBlock()
    {
        if (blockQuanlity > 0)
        {
            isUseBlock = true;
            canSwipe = false;
            foreach (Transform trans in contain)
            {
                trans.GetComponent<IndexController>().ChangeToCreateBlock(true);
            }
        }
        else
            OnShowVideo();
    }

    public void ChangeIndexToNormal()
    {
        isUseBlock = false;
        canSwipe = true;
        foreach (Transform trans in contain)
        {
            trans.GetComponent<IndexController>().ChangeToCreateBlock(false);
        }
    }

    public void OnShowVideo()
    {
        SingletonMono<AdmodManager>.Instance.ShowRewardBasedVideo();
    }

    /// <summary>
    /// Clears the board for a continue, then refills it at once through InitAllItem. Setting each
    /// cell to None also whitens it. Unlike OnReloadClick, this keeps currentValue and countVideo
    /// and hides each panel child except BlackBG.
    /// </summary>
    public void InitContinue()
    {
        queItem = new Queue<GameObject>();
        itemCount = 0;
        IsOver = false;
        foreach (Transform trans in contain)
        {
            trans.GetComponent<IndexController>().State = State.None;
        }
        foreach (Transform child in tempContain)
        {
            Destroy(child.gameObject);
        }
        foreach (Transform trans in contain)
        {
            // Child 0 is the label; an item, when present, is child 1.
            if (trans.childCount > 1)
                Destroy(trans.GetChild(1).gameObject);
        }
        lstAllCurrentItem = new List<GameObject>();
        foreach (Transform trans in overObj.transform)
        {
            if (trans.name != "BlackBG")
                trans.gameObject.SetActive(false);
        }
        overObj.SetActive(false);
        InitAllItem();
    }


    public void OnReloadClick()
    {
        countVideo = 1;
        queItem = new Queue<GameObject>();
        itemCount = 0;
        currentValue = 0;
        IsOver = false;
        foreach (Transform trans in contain)
        {
            trans.GetComponent<IndexController>().State = State.None;
        }
        foreach (Transform child in tempContain)
        {
            Destroy(child.gameObject);
        }
        foreach (Transform trans in contain)
        {
            if (trans.childCount > 1)
                Destroy(trans.GetChild(1).gameObject);
        }
        lstAllCurrentItem = new List<GameObject>();
        // The refill waits 2 s; Destroy takes effect at the end of the frame, so the old items are
        // gone before it runs.
        Invoke("InitAllItem", 2);
        overObj.SetActive(false);
    }

    /// <summary>
    /// Lays out 49 cells column by column: column i steps right from x -630, and row j steps down
    /// from y 630, with yPos reset for each column.
    /// </summary>
    void SpawnIndex()
    {
        for (int i = 0; i < column; i++)
        {
            for (int j = 0; j < row; j++)
            {
                GameObject obj = Instantiate(indexPre);
                obj.transform.SetParent(contain);
                obj.transform.localScale = Vector3.one;
                obj.transform.localPosition = new Vector3(xPos, yPos, 0);
                obj.name = i + "_" + j;
                arrIndex[i, j] = obj;
                yPos = yPos - itemWidth;
            }
            yPos = 630;
            xPos = xPos + itemWidth;
        }
        // Each cell gets exactly four neighbour entries in fixed order: column-1, row-1 (above),
        // column+1, row+1 (below), with null past an edge. For example, cell 0_3 gets [null, 0_2,
        // 1_3, 0_4].
        foreach (GameObject cell in arrIndex)
        {
            int indexColumn = int.Parse(cell.name.Split('_')[0]);
            int indexRow = int.Parse(cell.name.Split('_')[1]);
            if (indexColumn - 1 > -1)
                cell.GetComponent<IndexController>().lstNeighbor.Add(arrIndex[indexColumn - 1, indexRow]);
            else
                cell.GetComponent<IndexController>().lstNeighbor.Add(null);
            if (indexRow - 1 > -1)
                cell.GetComponent<IndexController>().lstNeighbor.Add(arrIndex[indexColumn, indexRow - 1]);
            else
                cell.GetComponent<IndexController>().lstNeighbor.Add(null);
            if (indexColumn + 1 < column)
                cell.GetComponent<IndexController>().lstNeighbor.Add(arrIndex[indexColumn + 1, indexRow]);
            else
                cell.GetComponent<IndexController>().lstNeighbor.Add(null);
            if (indexRow + 1 < row)
                cell.GetComponent<IndexController>().lstNeighbor.Add(arrIndex[indexColumn, indexRow + 1]);
            else
                cell.GetComponent<IndexController>().lstNeighbor.Add(null);
        }
    }

    /// <summary>
    /// Confirms the pick: leaves block mode, spends one charge and places the block if any remain,
    /// then hides the confirm buttons.
    /// </summary>
    public void OnUseClick()
    {
        ChangeIndexToNormal();
        if (BlockQuanlity > 0)
        {
            BlockQuanlity--;
            CreateABlock();
        }
        btnOk.SetActive(false);
        btnCancel.SetActive(false);
    }

    /// <summary>
    /// Cancels block mode without spending a charge; ChangeIndexToNormal restores every cell's
    /// saved colour, including the blue pick.
    /// </summary>
    public void OnCloseClick()
    {
        ChangeIndexToNormal();
        btnOk.SetActive(false);
        btnCancel.SetActive(false);
    }
}
