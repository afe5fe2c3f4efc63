/*
 * A piece sitting in a grid cell. Its colour and type set its look and whether its collider is on.
 * When two same-coloured items touch, one is cleared and a point is added; a placed block counts
 * down and then removes itself.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ItemController : MonoBehaviour
{
    Color cl;

    ItemType type;

    ColorType itemColor;

    bool isCountdownFill;

    /// <summary>
    /// Countdown fill, running from 1 down to 0.
    /// </summary>
    float percent = 1;
    public ColorType ItemColor
    {
        get
        {
            return itemColor;
        }

        set
        {
            itemColor = value;
            // The enum name is read as an HTML colour string; Gray skips it and uses Color.gray.
            ColorUtility.TryParseHtmlString(itemColor.ToString(), out cl);
            if (itemColor == ColorType.Gray)
            {
                GetComponent<Image>().color = Color.gray;
            }
            else
            {
                GetComponent<Image>().color = cl;
            }
        }
    }

    public ItemType Type
    {
        get
        {
            return type;
        }

        set
        {
            type = value;
            // Only Trigger changes anything, enabling the BoxCollider2D; other types keep the
            // collider as it is.
            switch(type)
            {
                case ItemType.Block:
                    break;
                case ItemType.Normal:
                    break;
                case ItemType.Trigger:
                    GetComponent<BoxCollider2D>().enabled = true;
                    break;
            }
        }
    }

    public bool IsCountdownFill
    {
        get
        {
            return isCountdownFill;
        }

        set
        {
            isCountdownFill = value;
            if(isCountdownFill)
            {
                // Child 2 is the countdown image; it is shown only when the flag is set to true.
                transform.GetChild(2).gameObject.SetActive(true);
            }
        }
    }

    private void Update()
    {
        if(isCountdownFill)
        {
            if(percent>0)
            {
                transform.GetChild(2).GetComponent<Image>().fillAmount = percent;
                // Falls by deltaTime/20 each frame, so a block lasts about 20 s of scaled time and
                // stops counting while timeScale is 0.
                percent -= Time.deltaTime / 20f;
            }
            else
            {
                // Frees the cell, which also resets its colour, before the item goes. Countdown
                // items come from CreateABlock and are not in lstAllCurrentItem.
                transform.parent.gameObject.GetComponent<IndexController>().State = State.None;
                Destroy(this.gameObject);
            }
        }
    }


    private void Start()
    {
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.gameObject.GetComponent<ItemController>().ItemColor == ItemColor)
        {
            // Only the item further right, or higher in the same column, removes the other, so when
            // both colliders fire just one item is cleared and one point scored.
            if (transform.position.x > col.gameObject.transform.position.x || transform.position.x == col.gameObject.transform.position.x && transform.position.y > col.gameObject.transform.position.y)
            {
                // The removed item's cell returns to None and the item leaves the swipe list.
                // Score++ runs the Score setter, which resets the meter and spawns new items.
                col.transform.parent.GetComponent<IndexController>().State = State.None;
                SingletonMono<GameManager>.Instance.lstAllCurrentItem.Remove(col.gameObject);
                SingletonMono<GameManager>.Instance.Score++;
                Destroy(col.gameObject);
            }
        }
    }
}
