/*
 * Drives the whole game through Program.Boot and Program.Run, then checks its state and what it
 * prints. xUnit builds a fresh instance for every test, and its constructor points Console at a
 * StringWriter and boots the game. Tests then feed input lines and assert on the active scene,
 * positions of objects found by name, team scores, shown texts and the "[sound]"/"[music]" lines
 * the audio classes print. Time moves only through Play. A bare "1" is one frame of 0.02 s, and
 * the tests treat other leading numbers as frame counts, as the distance / 0.2 sum in the rock
 * test relies on.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in keeps its state in statics: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test boots the game as the start command does (two players) and types input lines to it.
public class GameTests
{
	/// <summary>
	/// ToMenu is the single frame after which the main menu is active; Confirm and Down are single
	/// frames holding a menu axis at 1.
	/// </summary>
	const string ToMenu = "1", Confirm = "1 Menu_Confirm=1", Down = "1 Menu_Vertical=1";

	/// <summary>
	/// Collects everything the game writes to Console, including each played sound and music track.
	/// </summary>
	readonly StringWriter mOutput = new StringWriter();

	public GameTests()
	{
		Console.SetOut(mOutput);
		Program.Boot(2);
	}

	// Feeds the lines and returns what the game printed since the last call.
	string Play(params string[] lines)
	{
		// Because each call clears, Until must add up the return values of its own Play calls.
		mOutput.GetStringBuilder().Clear();
		foreach (string line in lines)
			Program.Run(line);
		return mOutput.ToString();
	}

	// Runs frames one at a time until the condition holds, for at most 10 s.
	string Until(Func<bool> condition)
	{
		string output = "";
		// 500 frames of 0.02 s make the 10 s. The condition is tested before each frame, so one
		// that already holds runs no frame. One that never holds just stops without failing, and
		// the caller's assertions must catch it.
		for (int i = 0; i < 500 && !condition(); i++)
			output += Play("1");
		return output;
	}

	/// <summary>
	/// Confirm picks the preselected Play button; the 20 frames give the gameplay scene 0.4 s after
	/// its load to set itself up.
	/// </summary>
	string StartMatch() => Play(ToMenu, Confirm, "20");

	static GameCharacterController Player(int number) => GameObject.Find("Player_" + number).GetComponent<GameCharacterController>();

	static Vector3 Position(string name) => GameObject.Find(name).transform.position;

	static GameController Controller => GameObject.Find("GameController").GetComponent<GameController>();

	static string Sprite(string path) => GameObject.Find(path).GetComponent<SpriteRenderer>().sprite.name;

	static int Count(string output, string pattern) => Regex.Matches(output, pattern).Count;

	static string Scene => SceneManager.GetActiveScene().name;

	/// <summary>
	/// Paths from the TeamTorches root, per Find's '/' rule; Program.Shown gives "" for them
	/// outside matches and results.
	/// </summary>
	const string ScoreDisplay1 = "TeamTorches/TeamTorch_1/ScoreDisplay", ScoreDisplay2 = "TeamTorches/TeamTorch_2/ScoreDisplay";

	[Fact]
	public void BootLoadsTheMainMenuWithTheIntroMusicThenTheGameplayLoop()
	{
		string output = Play(ToMenu);
		Assert.Equal("MainMenuScene", Scene);
		Assert.Contains("[music] music_intro", output);
		Assert.DoesNotContain("music_gameplay_loop", output);
		// 1500 frames are 30 s, within which the intro gives way to the gameplay loop.
		Assert.Contains("[music] music_gameplay_loop", Play("1500"));
	}

	[Fact]
	public void MenuMovesTheSelectionButNotPastEitherEnd()
	{
		// Two Down presses give one select sound: the first moves from Play to Exit, and the
		// second finds Exit at the end and does nothing.
		Assert.Equal(1, Count(Play(ToMenu, Down, "1", Down, "1"), "sfx_menu_select"));
		Assert.Equal(("Play_out", "Exit_over"), (Sprite("MenuButtonGroup/PlayButton"), Sprite("MenuButtonGroup/ExitButton")));
		Assert.Equal(1, Count(Play("1 Menu_Vertical=-1", "1", "1 Menu_Vertical=-1", "1"), "sfx_menu_select"));
		Assert.Equal(("Play_over", "Exit_out"), (Sprite("MenuButtonGroup/PlayButton"), Sprite("MenuButtonGroup/ExitButton")));
	}

	[Fact]
	public void PlayStartsAMatchWithEachPlayerAtItsTeamsPoint()
	{
		Assert.Contains("Game Setup Finished", StartMatch());
		Assert.Equal("GameplayScene", Scene);
		// Team 1 starts at x = -3, team 2 at x = 3.
		Assert.Equal((1, -3f, false), (Player(1).team, Player(1).transform.position.x, Player(1).ReadyToRespawn()));
		Assert.Equal((2, 3f, false), (Player(2).team, Player(2).transform.position.x, Player(2).ReadyToRespawn()));
		Assert.Equal((0f, 0f), (Controller.GetTeamScore(1), Controller.GetTeamScore(2)));
		Assert.Equal(("0", "0", "120"), (Program.Shown(ScoreDisplay1), Program.Shown(ScoreDisplay2), Program.Shown("TimerDisplay")));
	}

	[Fact]
	public void ExitQuitsTheGame()
	{
		Assert.Contains("Goodbye!", Play(ToMenu, Down, "1", Confirm));
		Assert.True(Engine.quit);
	}

	[Fact]
	public void TeamsSetByACallerDecideTheStartPointsAndWhoScores()
	{
		// Teams are set before the match so its setup uses them: players 1 and 2 on team 2, player
		// 3 on team 1.
		Controller.ClearTeams();
		Controller.SetPlayerTeam(1, 2);
		Controller.SetPlayerTeam(2, 2);
		Controller.SetPlayerTeam(3, 1);
		StartMatch();
		Assert.Equal((3f, 3f, -3f), (Position("Player_1").x, Position("Player_2").x, Position("Player_3").x));
		// At 0.2 a frame, 28 frames carry player 3 from -3 to about 2.6, in reach of the players
		// at 3.
		Play("28 Player_3_Horizontal=1", "1 Player_3_Attack=1");
		Assert.Equal((1f, 0f), (Controller.GetTeamScore(1), Controller.GetTeamScore(2)));
	}

	[Fact]
	public void HorizontalRunsAndTurnsAndJumpWorksTwiceButNotAThirdTimeInTheAir()
	{
		StartMatch();
		// 10 frames at 0.2 a frame take the player from -3 to -1; the sign of localScale.x follows
		// the facing.
		Play("10 Player_1_Horizontal=1");
		Assert.Equal(-1f, Position("Player_1").x, 0.01f);
		Assert.Equal(1f, Player(1).transform.localScale.x);
		Play("5 Player_1_Horizontal=-1");
		Assert.Equal(-2f, Position("Player_1").x, 0.01f);
		Assert.Equal(-1f, Player(1).transform.localScale.x);
		string output = Play("1 Player_1_Jump=1", "10");
		Assert.True(Position("Player_1").y > 0);
		output += Play("1 Player_1_Jump=1", "5", "1 Player_1_Jump=1", "5");
		// The first jump and one in the air play sfx_jump; the third press plays nothing.
		Assert.Equal(2, Count(output, "sfx_jump"));
		Play("150");
		// After 150 frames the player has landed; -1.25 is the resting height on the platform, as
		// after a respawn.
		Assert.Equal(-1.25f, Position("Player_1").y, 0.01f);
	}

	[Fact]
	public void AttackStunsAndKnocksBackAnOpponentInReachAndTheStunWearsOff()
	{
		StartMatch();
		// From the start points, 6 apart, an attack plays no attack sound.
		Assert.DoesNotContain("sfx_attack_sound", Play("1 Player_1_Attack=1", "1"));
		Play("28 Player_1_Horizontal=1");
		string output = Play("1 Player_1_Attack=1");
		Assert.Contains("[sound] sfx_attack_sound", output);
		Assert.Matches(@"\[sound\] sfx_damaged_grunt_[12]\n", output);
		Assert.True(Player(2).IsStunned());
		// The team score rises at once; the display catches up over the next 60 frames with one
		// click.
		Assert.Equal((1f, "0"), (Controller.GetTeamScore(1), Program.Shown(ScoreDisplay1)));
		output = Play("60");
		Assert.Equal(("1", 1), (Program.Shown(ScoreDisplay1), Count(output, "sfx_point_click")));
		Assert.True(Position("Player_2").x > 3.5f);
		Assert.Matches(@"\[sound\] sfx_stun_finished_[123]\n", Play("80"));
		Assert.False(Player(2).IsStunned());
	}

	[Fact]
	public void GrabThrowPicksUpAStunnedOpponentAndThrowsItAfterTheCooldownHarderTheLongerItIsHeld()
	{
		StartMatch();
		Play("28 Player_1_Horizontal=1", "1 Player_1_GrabThrow=1", "1");
		// A grab on an opponent that is not stunned holds nothing.
		Assert.False(Player(1).isHoldingObject);
		// Stun, wait, close the knockback gap with 7 frames right, grab, then walk 10 frames to
		// show the held player kept at the HoldPoint.
		Play("1 Player_1_Attack=1", "60", "7 Player_1_Horizontal=1", "1 Player_1_GrabThrow=1", "10 Player_1_Horizontal=1", "1");
		Assert.Equal("Player_2", Player(1).heldObject.name);
		Assert.Equal(Position("Player_1/HoldPoint").x, Position("Player_2").x, 0.01f);
		Play("1 Player_1_GrabThrow=1", "1");
		// A press right after the pick-up does not throw yet.
		Assert.True(Player(1).isHoldingObject);
		string output = Play("30", "20 Player_1_GrabThrow=1", "1");
		Assert.False(Player(1).isHoldingObject || Player(2).isBeingHeld);
		// The 3.9 comes from these exact frame counts; other hold times give another speed.
		Assert.Equal(3.9f, Player(2).GetComponent<Rigidbody2D>().velocity.x, 0.01f);
		Assert.Matches(@"\[sound\] sfx_attacker_grunt_[123]\n", output);
	}

	[Fact]
	public void AThrownRockStunsThePlayerItHitsStopsOnThePlatformAndCanBePickedUpAgainAndABoulderKills()
	{
		StartMatch();
		// 10 frames left reach the rock at about -5; the last 30 carry it back toward x = 1 before
		// the throw.
		Play("10 Player_1_Horizontal=-1", "1 Player_1_GrabThrow=1", "30", "30 Player_1_Horizontal=1");
		Assert.Equal("Rock", Player(1).heldObject.name);
		string output = Play("1 Player_1_GrabThrow=1", "80");
		Assert.True(Player(2).IsStunned());
		Assert.Equal(2, Count(output, @"sfx_rock_smash_[123]\n"));
		// Physics2D.Step zeroes the x speed of a body resting on top of a solid collider.
		Assert.Equal((-1.5f, 0f), (Position("Rock").y, GameObject.Find("Rock").GetComponent<Rigidbody2D>().velocity.x));
		// Distance over 0.2 a frame, truncated, stops player 1 just short of the rock.
		Play((int)((Position("Rock").x - Position("Player_1").x) / 0.2f) + " Player_1_Horizontal=1", "1 Player_1_GrabThrow=1", "1");
		Assert.Equal("Rock", Player(1).heldObject.name);
		GameObject.Find("LavaManager").GetComponent<LavaManager>().SpawnRandomBoulder();
		GameObject.Find("Boulder(Clone)").transform.position = new Vector3(Position("Player_2").x, 3, 0);
		Assert.Contains("Player_2 Died", Play("60"));
		Assert.True(Player(2).ReadyToRespawn());
	}

	[Fact]
	public void SoundsPlayByNameWithARandomVariationAndMusicTracksSwitch()
	{
		var sound = GameObject.Find("SoundPlayer").GetComponent<SoundPlayer>();
		Play(ToMenu);
		for (int i = 0; i < 30; i++)
			sound.PlayAudioClip("sfx_rock_smash");
		sound.PlayAudioClip("sfx_jump");
		sound.PlayAudioClip("music_victory");
		string output = mOutput.ToString();
		Assert.Equal(30, Count(output, @"\[sound\] sfx_rock_smash_[123]\n"));
		Assert.True(new[] { 1, 2, 3 }.All(n => output.Contains("sfx_rock_smash_" + n)));
		Assert.Contains("[sound] sfx_jump\n", output);
		Assert.Contains("[music] music_victory", output);
		// A music name replaces the AudioSource's clip instead of playing as a one-shot.
		Assert.Equal("music_victory", sound.GetComponent<AudioSource>().clip.name);
	}

	[Fact]
	public void APlayerInTheLavaSplashesShakesTheScreenDiesAndDropsWhatItHoldsWhileARockIsDestroyedScoringNothing()
	{
		Play(ToMenu, Confirm);
		// The scene is loaded but not started: the camera's Start takes x = 2 as its base position.
		GameObject.Find("GameCamera").transform.position = new Vector3(2, 0, -10);
		Play("20");
		// 10 frames left to the rock, grab, then 15 more left into the lava.
		string output = Play("10 Player_1_Horizontal=-1", "1 Player_1_GrabThrow=1", "15 Player_1_Horizontal=-1") + Until(() => Player(1).ReadyToRespawn());
		Assert.Contains("[sound] sfx_volcano_rumble_short", output);
		Assert.Matches(@"\[sound\] sfx_lava_splash_[12]\n", output);
		Assert.True(GameObject.Find("LavaManager/LavaSplash(Clone)"));
		// Near the base x = 2 but not on it: the screen is shaking.
		Assert.InRange(Position("GameCamera").x, 1.95f, 2.05f);
		Assert.NotEqual(2f, Position("GameCamera").x);
		// A dead player is parked at (0, 10); team 2 gains 5 for the death.
		Assert.Equal((0f, 10f), (Position("Player_1").x, Position("Player_1").y));
		Assert.False(Player(1).isHoldingObject || GameObject.Find("Rock").GetComponent<GrabbableItem>().isHeld);
		Assert.Equal((0f, 5f), (Controller.GetTeamScore(1), Controller.GetTeamScore(2)));
		Assert.True(GameObject.Find("Boulder(Clone)"));
		output = Play("150");
		Assert.Equal(1, Count(output, "Something fell in the lava"));
		Assert.False(GameObject.Find("Rock") || GameObject.Find("LavaManager/LavaSplash(Clone)"));
		Assert.Equal((0f, 5f), (Controller.GetTeamScore(1), Controller.GetTeamScore(2)));
		Assert.Contains("Stop Screen Shake", output);
		// Once the rock has fallen in, the shake has ended and the camera is back exactly at its
		// base.
		Assert.Equal(2f, Position("GameCamera").x);
	}

	[Fact]
	public void DeadPlayersComeBackAtTheirTeamsPointAfterTheRespawnDelayAndNotBefore()
	{
		StartMatch();
		// 25 frames left take player 1 from -3 to -8, into the lava.
		Play("25 Player_1_Horizontal=-1", "60");
		Assert.True(Player(1).ReadyToRespawn());
		Play("350");
		Assert.True(Player(1).ReadyToRespawn());
		// Still dead 350 frames after the first check, respawned within the next 60.
		Assert.Contains("[sound] sfx_respawn", Play("60"));
		Assert.False(Player(1).ReadyToRespawn());
		Assert.Equal(-3f, Position("Player_1").x, 0.01f);
		Assert.Equal(-1.25f, Position("Player_1").y, 0.01f);
		Play("5 Player_1_Horizontal=1");
		// 1 unit in 5 frames shows control is back.
		Assert.Equal(-2f, Position("Player_1").x, 0.01f);
	}

	[Fact]
	public void TheTimerCountsDownRumblesWithTenSecondsLeftAndEndsInTheResultsWhoseButtonLeadsToAFreshMatch()
	{
		// Set before the match, so it runs 12 s instead of the 120 shown by default.
		Controller.gameTimer = 12;
		StartMatch();
		Play("28 Player_1_Horizontal=1", "1 Player_1_Attack=1");
		Assert.Equal("12", Program.Shown("TimerDisplay"));
		// 55 more frames (1.1 s) bring the display to 10, with the long rumble and the shake
		// started.
		string output = Play("55");
		Assert.Contains("[sound] sfx_volcano_rumble_long", output);
		Assert.Contains("Start Screen Shake", output);
		Assert.Equal("10", Program.Shown("TimerDisplay"));
		output = Until(() => Scene == "ResultsScene");
		Assert.Contains("[music] music_death", output);
		Assert.Equal(("1", "0"), (Program.Shown(ScoreDisplay1), Program.Shown(ScoreDisplay2)));
		Play(Confirm);
		// The menu blanks the displays; the next match starts with scores reset and player 2 no
		// longer stunned.
		Assert.Equal(("MainMenuScene", "", ""), (Scene, Program.Shown(ScoreDisplay1), Program.Shown(ScoreDisplay2)));
		Play(Confirm, "20");
		Assert.Equal(("GameplayScene", 0f, "0"), (Scene, Controller.GetTeamScore(1), Program.Shown(ScoreDisplay1)));
		Assert.False(Player(2).IsStunned());
	}

	[Fact]
	public void TheCameraFollowsATargetItIsGivenAndStopsWhenCleared()
	{
		StartMatch();
		var camera = GameObject.Find("GameCamera").GetComponent<GameCamera>();
		camera.SetTarget(null);
		Play("50");
		// With no target the camera stays at the origin.
		Assert.Equal((0f, 0f), (Position("GameCamera").x, Position("GameCamera").y));
		camera.SetTarget(Player(1).transform);
		Play("50");
		Assert.Equal(-3f, Position("GameCamera").x, 0.05f);
		Assert.Equal(-1.25f, Position("GameCamera").y, 0.05f);
		camera.ClearTarget();
		Play("20 Player_1_Horizontal=1", "50");
		// After ClearTarget the camera stays at -3 while player 1 walks away.
		Assert.Equal(-3f, Position("GameCamera").x, 0.05f);
	}

	[Fact]
	public void TheLavaOverlaySwaysAndPulsesAndTheBorderDetailsPulseBothRestartingWhenAMatchStarts()
	{
		Play(ToMenu, "100");
		var detail = GameObject.Find("BorderPlatforms/Detail_1").GetComponent<SpriteRenderer>();
		// The menu loads at the end of the first frame, so 100 frames are 2 s in: 0.3 + 0.7 × 2 /
		// 5 = 0.58.
		Assert.Equal(0.58f, detail.color.a, 0.01f);
		StartMatch();
		var overlay = GameObject.Find("LavaOverlay");
		// 0.4 s after the gameplay load, both pulses restart: 0.4 / 5 of a detail's rise, 0.4 / 2
		// of the overlay's.
		Assert.Equal(0.3f + 0.7f * 0.4f / 5, detail.color.a, 0.01f);
		Assert.Equal(0.3f + 0.7f * 0.4f / 2, overlay.GetComponent<SpriteRenderer>().color.a, 0.01f);
		Play("80");
		// At 2 s the overlay is at full alpha and has swayed to x = 0.05.
		Assert.Equal(1f, overlay.GetComponent<SpriteRenderer>().color.a, 0.01f);
		Assert.Equal(0.05f, overlay.transform.position.x, 0.001f);
		Play("50");
		// At 3 s the overlay is halfway back down, 0.65, and the details are at 3 / 5 of their
		// rise.
		Assert.Equal(0.65f, overlay.GetComponent<SpriteRenderer>().color.a, 0.02f);
		Assert.Equal(0.3f + 0.7f * 3 / 5, detail.color.a, 0.01f);
	}

	[Fact]
	public void ScoreDisplaysCountUpOneByOneWithAClickShowAtMost999AndHideOutsideMatchesAndResults()
	{
		Play(ToMenu);
		Assert.Equal("", Program.Shown(ScoreDisplay2));
		StartMatch();
		Play("25 Player_1_Horizontal=-1");
		Until(() => Player(1).ReadyToRespawn());
		Assert.Equal("0", Program.Shown(ScoreDisplay2));
		for (int shown = 1; shown <= 5; shown++)
		{
			// One point every 13 frames (0.26 s) with one click, up to the 5 points of the death.
			Assert.Equal(1, Count(Play("13"), "sfx_point_click"));
			Assert.Equal(shown.ToString(), Program.Shown(ScoreDisplay2));
		}
		GameObject.Find(ScoreDisplay2).GetComponent<ScoreDisplay>().SetDisplayScore(1500);
		Assert.Equal("999", Program.Shown(ScoreDisplay2));
		// A death in the last seconds: the count-up goes on after the results, hidden in the menu.
		Play("5500");
		// 5500 frames are 110 s; a death with 2 s left adds 5 points that are still counting up
		// when the results come.
		Until(() => Program.Shown("TimerDisplay") == "2");
		Play("25 Player_1_Horizontal=-1");
		Until(() => Scene == "ResultsScene");
		Assert.Matches("^[5-9]$", Program.Shown(ScoreDisplay2));
		Play(Confirm, "60");
		// The controller keeps 10 for team 2, while the menu hides the display.
		Assert.Equal(("MainMenuScene", 10f, ""), (Scene, Controller.GetTeamScore(2), Program.Shown(ScoreDisplay2)));
	}
}
