/*
 * Defines two leaderboard name strings, one ranking by score, one by stars.
 */
namespace EasyMobile
{
	/// <summary>
	/// EM_GameServices Constants
	/// </summary>
	public static class EM_GameServiceConstants {

		public const string Leaderboard_rank_score = "rank_score";
		public const string Leaderboard_rank_star = "rank_star";
	}
}
