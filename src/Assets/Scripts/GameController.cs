/*
 * Persists across scenes and runs a match. When the gameplay scene loads, it starts the timer,
 * resets both team score displays and the lava and border faders, spawns one player prefab per
 * entry in the player-to-team map, and then has the respawn manager refresh and check. Characters
 * report stuns and deaths here, which score for every team other than the victim's. The team map
 * has to be filled through ClearTeams and SetPlayerTeam before the gameplay scene loads.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameController : MonoBehaviour
{
	public int playerCount = 0;
	public GameObject playerTeam1Prefab;
	public GameObject playerTeam2Prefab;

	/// <summary>
	/// Maps player number to team number, with teams counted from 1. SetPlayerTeam uses Add, so
	/// adding the same player twice throws ArgumentException unless ClearTeams ran first.
	/// </summary>
	private Dictionary<int, int> mPlayerTeamMap = new Dictionary<int, int>();
	private int teamCount = 2;
	public int gameTimer = 120;
	public int scoreGoal = 100;
	public int teamLifeLimit = 10;

	private TimerDisplay mTimerDisplay;
	private ScoreDisplay[] mScoreDisplays;
	private LavaManager mLavaManager;
	private RespawnManager mRespawnManager;

	// SoundPlayer
	private SoundPlayer mSoundPlayer;

	void Awake() {
		DontDestroyOnLoad(this);
	}
	
	// Use this for initialization
	void Start ()
	{		
		mSoundPlayer = GameObject.Find("SoundPlayer").GetComponent<SoundPlayer>();

		string scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
		// From the launcher scene, control passes straight to the main menu.
		if (scene == "GameLauncherScene") {
			LoadLevel("MainMenuScene");
		}
	}

	void OnLevelWasLoaded(int level) {

		string scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

		Debug.Log ("Loaded Scene: " + scene);

		if (scene == "GameplayScene") {
			LaunchGame();
		}
		else if (scene == "ResultsScene") {
			mSoundPlayer.PlayNextMusicTrack("music_death");
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

	public void ClearTeams() {
		mPlayerTeamMap.Clear ();
	}

	public void SetPlayerTeam(int player, int team) {
		mPlayerTeamMap.Add (player, team);
	}

	private void LaunchGame() {

		int index = 0;

		// playerCount is only ever raised, to at least the number of mapped players.
		if (playerCount < mPlayerTeamMap.Count) {
			playerCount = mPlayerTeamMap.Count;
		}

		// Timer
		if (gameTimer > 0) {
			mTimerDisplay = GameObject.Find("TimerDisplay").GetComponent<TimerDisplay>();
			mTimerDisplay.StartTimer(gameTimer);
		}

		// Score
		if (teamCount > 1) {

			mScoreDisplays = new ScoreDisplay[teamCount];
			for (index = 0; index < teamCount; index++) {

				// Displays are found by path: index 0 reads TeamTorch_1, index 1 reads
				// TeamTorch_2.
				string name = "TeamTorches/TeamTorch_" + (index + 1).ToString() + "/ScoreDisplay";
				mScoreDisplays[index] = GameObject.Find(name).GetComponent<ScoreDisplay>();
				mScoreDisplays[index].ResetScore();
				mScoreDisplays[index].SetScoreDisplayVisible(true);
				mScoreDisplays[index].SetDisplayScore(0.0f);
			}
		}

		// Lava
		mLavaManager = GameObject.Find("LavaManager").GetComponent<LavaManager>();
		mLavaManager.ResetOverlayFader();

		GameObject.Find ("BorderPlatforms").GetComponent<BorderPlatforms> ().ResetDetailFader ();

		mRespawnManager = GameObject.Find("RespawnManager").GetComponent<RespawnManager>();

		CreatePlayers();

		mRespawnManager.UpdatePlayerList ();
		mRespawnManager.UpdateRespawnList ();
		mRespawnManager.CheckForRespawn ();

		Debug.Log ("Game Setup Finished");
	}

	private void CreatePlayers() {

		foreach (KeyValuePair<int, int> kvp in mPlayerTeamMap) {
	
			GameObject g;
			
			// Team 1 gets its own prefab; any other team value gets the team 2 prefab.
			if (kvp.Value == 1) {
				g = Instantiate(playerTeam1Prefab);
			}
			else {
				g = Instantiate(playerTeam2Prefab);
			}
			
			GameCharacterController c = g.GetComponent<GameCharacterController>();
			
			c.mPlayerNumber = kvp.Key;
			c.team = kvp.Value;
			c.SetupPlayer();
		}
	}

	public float GetTeamScore(int team) {

		if (mScoreDisplays == null) {
			return 0;
		}

		// Teams are 1-based, so team 1 reads index 0; before a match has launched this returns 0.
		return mScoreDisplays[team -1].GetScore();
	}

	public void ExitGame() {
		Debug.Log("Goodbye!");
		Application.Quit();
	}

	public void LoadLevel(string levelName) {

		Debug.Log ("Loading Scene: " + levelName);
		UnityEngine.SceneManagement.SceneManager.LoadScene(levelName);		
	}

	public void OnPlayerStunned(int playerNumber) {

		// For example, stunning a team 1 player gives team 2 one point, while a death gives five
		// points and also spawns a boulder.
		int scoreValue = 1;

		// A player number missing from the map throws KeyNotFoundException.
		int team = mPlayerTeamMap[playerNumber];
		
		for (int index = 0; index < teamCount; index++) {

			int iteratedTeam = index + 1;
			if (iteratedTeam != team) {
				mScoreDisplays[index].AdjustScore(scoreValue);
			}
		}
	}

	public void OnPlayerDied(int playerNumber) {

		int scoreValue = 5;
	
		int team = mPlayerTeamMap[playerNumber];

		for (int index = 0; index < teamCount; index++) {
			
			int iteratedTeam = index + 1;
			if (iteratedTeam != team) {
				mScoreDisplays[index].AdjustScore(scoreValue);
			}
		}

		mLavaManager.SpawnRandomBoulder();
	}
}
