/// <summary>
/// Holds two leaderboard ID strings, one for stars, one for score.
/// </summary>
public static class EM_GPGSIds {

	public const string leaderboard_leaderboard_stars = "YOUR_LEADERBOARD_STARS_ID";
	public const string leaderboard_leaderboard_score = "YOUR_LEADERBOARD_SCORE_ID";

}
