/*
 * A grid cell that records whether it is free and serves as the target picker in block mode.
 * GameManager calls ChangeToCreateBlock on every cell to switch its button and cyan highlight on
 * or off. A click on a free cell records it as GameManager.currentIndexClick and places the
 * confirm and cancel buttons beside it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class IndexController : MonoBehaviour
{
    public List<GameObject> lstNeighbor;
    Color white;
    State state;
    Color currentCl;
    /// <summary>
    /// Semi-transparent white parsed in Awake; assigning State.None paints the cell with it.
    /// </summary>
    string whiteCl = "#FFFFFF4B";

    /// <summary>
    /// Offsets from the cell's local position: confirm goes up-right and cancel goes up-left, 85
    /// units each way.
    /// </summary>
    Vector3 btnOkOffset = new Vector3(85, 85, 0);
    Vector3 btnCancelOffset = new Vector3(-85, 85, 0);

    public State State
    {
        get
        {
            return state;
        }

        set
        {
            state = value;
            if (state == State.None)
            {
                GetComponent<Image>().color = white;
            }
        }
    }

    private void Start()
    {
        // Captured after GameManager has created and placed the cell; ChangeToCreateBlock(false)
        // restores this colour.
        currentCl = GetComponent<Image>().color;
    }

    public void ChangeToCreateBlock(bool isCreateBlock = false)
    {
        if (isCreateBlock)
        {
            GetComponent<Button>().enabled = true;
            GetComponent<Image>().color = Color.cyan;
        }
        else
        {
            GetComponent<Button>().enabled = false;
            GetComponent<Image>().color = currentCl;
        }
    }

    private void Awake()
    {
        // Awake runs during Instantiate, so the list exists before SpawnIndex adds neighbours.
        lstNeighbor = new List<GameObject>();
        ColorUtility.TryParseHtmlString(whiteCl, out white);
    }

    public void OnClick()
    {
        if (!SingletonMono<GameManager>.Instance.isUseBlock)
            return;
        // Cells filled by SpawnAItem or CreateABlock are marked Block and cannot be picked. The
        // previous pick goes back to cyan and this cell turns blue.
        if (State == State.None)
        {
            if (SingletonMono<GameManager>.Instance.currentIndexClick)
                SingletonMono<GameManager>.Instance.currentIndexClick.GetComponent<Image>().color = Color.cyan;
            SingletonMono<GameManager>.Instance.currentIndexClick = this.transform;
            SingletonMono<GameManager>.Instance.currentIndexClick.GetComponent<Image>().color = Color.blue;
            if (SingletonMono<GameManager>.Instance.BlockQuanlity > 0)
            {
                SingletonMono<GameManager>.Instance.btnOk.SetActive(true);
                SingletonMono<GameManager>.Instance.btnOk.transform.localPosition = transform.localPosition + btnOkOffset;
                SingletonMono<GameManager>.Instance.btnCancel.SetActive(true);
                SingletonMono<GameManager>.Instance.btnCancel.transform.localPosition = transform.localPosition + btnCancelOffset;
                Debug.Log("fdfdf");
            }
            else
            {
                Debug.Log("rerrr");
            }
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
