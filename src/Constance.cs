/// <summary>
/// Keys and calls shared across the game.
/// </summary>
public static class Constance
{
    public const string BEST = "BEST";

    public static void RequestBanner()
    {
        SingletonMono<AdmodManager>.Instance.RequestBanner();
    }
}
