/// <summary>
/// Names and numbers shared by the map screen. A level button holds a MapButton child, which holds
/// the three star children. A stored level entry is a Hashtable with the three Map*Key keys.
/// </summary>
public static class Settings
{
    public const string MapButton = "MapButton";
    public const string MapStar1 = "Star1";
    public const string MapStar2 = "Star2";
    public const string MapStar3 = "Star3";

    public const string MapLevelKey = "level";
    public const string MapScoreKey = "score";
    public const string MapStarKey = "star";

    // The first level of chapters 2 and 3.
    public const int Chapter2Level = 31;
    public const int Chapter3Level = 61;

    public const int UnlockChapterPrice = 300;
}
