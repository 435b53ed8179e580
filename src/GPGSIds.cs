/// <summary>
/// Holds the leaderboard ID strings for bull wins and player wins.
/// </summary>
public static class GPGSIds {
	public const string leaderboard_jallikattu_bull_wins = "YOUR_LEADERBOARD_ID_BULL_WINS";
	public const string leaderboard_jallikattu_player_wins = "YOUR_LEADERBOARD_ID_PLAYER_WINS";
}
