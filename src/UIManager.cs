using UnityEngine.UI;

/// <summary>
/// The labels and images that GameManager updates.
/// </summary>
public class UIManager : SingletonMono<UIManager>
{
    public Text txtBest;
    public Text txtScore;
    /// <summary>
    /// The fill meter; child 1 is its percent label.
    /// </summary>
    public Image imgItem;
    /// <summary>
    /// The Use Block button's image; child 1 is its label, child 2 the count badge whose child 0
    /// shows the count.
    /// </summary>
    public Image imgBlock;
}
