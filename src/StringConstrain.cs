/// <summary>
/// Texts shown to the player.
/// </summary>
public static class StringConstrain
{
    public static string UnlockMapConfirmTitleFormat(int chapter)
    {
        return string.Format("Unlock chapter {0}", chapter);
    }

    public static string UnlockMapConfirmMsgFormat(int price)
    {
        return string.Format("Unlock it for {0} coins?", price);
    }
}
