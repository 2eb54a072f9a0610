/*
 * Static settings shared across the game: UI colours, message and screen keys, statistics server
 * script names with their reply codes, build flags and data file names.
 */
using UnityEngine;

public class Constants
{
	// Unity colors
	public static Color colorOrange = new Color(255f/255f, 155f/255f, 0);
	public static Color colorPrune = new Color(219f/255f,28f/255f,69f/255f);
	
	// messages
	public const string GAMEOVER_FAILED = "gameoverFailed";
	public const string GAMEOVER_SUCCESS = "gameoverSuccess";
	public const string GAMEOVER_SUCCESS_AVERAGE = "gameoverSuccessAverage";
	
	// screens
	public const string SCREEN_TITLE = "screenTitle";
	public const string SCREEN_SCENARIO = "screenScenario";

	// save
	public const string __PHP_SCRIPT_FOLDER = "http://www.stats-server.example/edubiot/backoffice/php/";
	public const string __PHP_SCRIPT_SCENARIO_PLAYED_STAT = "set_scenario_played_stat.php";
	public const string __PHP_SCRIPT_SCENARIO_GAME_OVER_STAT = "set_scenario_game_over_stat.php";
	public const string __PHP_SCRIPT_SCENARIO_DETAILED_STAT = "set_scenario_detailed_stat.php";
	
	/// <summary>
	/// DatabaseManager compares __REQ_OK with the code field of a statistics reply, and a match
	/// counts as success.
	/// </summary>
	public const int __REQ_OK = 1;
	public const int __REQ_DB_ERROR = 200;
	
	
	public const string VERSION_NUMBER = "version 1.0.2";
	public const string TUTOR_NAME = "Tuteur";
	/// <summary>
	/// The default tutor password; the TUTOR_PASSWORD setting replaces it, so that a deployment
	/// keeps its own password out of the build.
	/// </summary>
	public const string TUTOR_PASSWORD = "TUTOR_PASSWORD_PLACEHOLDER";
	public const bool IS_LOCKED_VERSION = false;
	public const bool IS_TUTORIAL_ENABLED = true;
	public const string FILENAME_ACTIVITIES = "Activities.xml";
	public const string FILENAME_SCENARIOS = "Scenarios.xml";
	public const string FILENAME_SAVE = "player.dat";
}
