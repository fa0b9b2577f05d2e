/*
 * Gathers achievement and leaderboard ID strings as constants in one static class, so game code
 * refers to each by name instead of repeating a literal. It holds seven achievement IDs and four
 * leaderboard IDs; the leaderboard names carry a word count of 40, 80, 120 or 160. The constants
 * are not in name order, so look each one up by its name.
 */
using UnityEngine;


public static class GPGSids 
{	
	public const string achievement_bonus_finder = "YOUR_ACHIEVEMENT_BONUS_FINDER_ID";
	public const string achievement_cube_destroyer = "YOUR_ACHIEVEMENT_CUBE_DESTROYER_ID";
	public const string leaderboard_best_scores_80_words = "YOUR_LEADERBOARD_BEST_SCORES_80_WORDS_ID";
	public const string achievement_cube_smasher = "YOUR_ACHIEVEMENT_CUBE_SMASHER_ID";
	public const string leaderboard_best_scores_120_words = "YOUR_LEADERBOARD_BEST_SCORES_120_WORDS_ID";
	public const string achievement_cube_beater = "YOUR_ACHIEVEMENT_CUBE_BEATER_ID";
	public const string achievement_word_expert = "YOUR_ACHIEVEMENT_WORD_EXPERT_ID";
	public const string leaderboard_best_scores_160_words = "YOUR_LEADERBOARD_BEST_SCORES_160_WORDS_ID";
	public const string achievement_word_master = "YOUR_ACHIEVEMENT_WORD_MASTER_ID";
	public const string leaderboard_best_scores_40_words = "YOUR_LEADERBOARD_BEST_SCORES_40_WORDS_ID";
	public const string achievement_cube_eradicator = "YOUR_ACHIEVEMENT_CUBE_ERADICATOR_ID";
}
