using UnityEngine;

/// <summary>
/// Moves its item one cell into a free neighbouring cell.
/// </summary>
public class MoveController : MonoBehaviour
{
    public void Move(Direction dir)
    {
        // Blocks never move, and nothing moves until GameManager allows it.
        if (!SingletonMono<GameManager>.Instance.canMove || GetComponent<ItemController>().Type == ItemType.Block)
            return;
        IndexController index = transform.parent.GetComponent<IndexController>();
        // lstNeighbor runs left, up, right, down, as Direction counts.
        GameObject next = index.lstNeighbor[(int)dir];
        if (next != null && next.GetComponent<IndexController>().State == State.None)
        {
            index.State = State.None;
            next.GetComponent<IndexController>().State = State.Block;
            transform.SetParent(next.transform);
            transform.localPosition = Vector3.zero;
        }
    }
}
