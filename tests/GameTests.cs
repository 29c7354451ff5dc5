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
	const string ToMenu = "1", Confirm = "1 Menu_Confirm=1", Down = "1 Menu_Vertical=1";

	readonly StringWriter mOutput = new StringWriter();

	public GameTests()
	{
		Console.SetOut(mOutput);
		Program.Boot(2);
	}

	// Feeds the lines and returns what the game printed since the last call.
	string Play(params string[] lines)
	{
		mOutput.GetStringBuilder().Clear();
		foreach (string line in lines)
			Program.Run(line);
		return mOutput.ToString();
	}

	string StartMatch() => Play(ToMenu, Confirm, "20");

	static GameCharacterController Player(int number) => GameObject.Find("Player_" + number).GetComponent<GameCharacterController>();

	static Vector3 Position(string name) => GameObject.Find(name).transform.position;

	static GameController Controller => GameObject.Find("GameController").GetComponent<GameController>();

	static string Sprite(string path) => GameObject.Find(path).GetComponent<SpriteRenderer>().sprite.name;

	static int Count(string output, string pattern) => Regex.Matches(output, pattern).Count;

	static string Scene => SceneManager.GetActiveScene().name;

	const string ScoreDisplay1 = "TeamTorches/TeamTorch_1/ScoreDisplay", ScoreDisplay2 = "TeamTorches/TeamTorch_2/ScoreDisplay";

	[Fact]
	public void BootLoadsTheMainMenuWithTheIntroMusicThenTheGameplayLoop()
	{
		string output = Play(ToMenu);
		Assert.Equal("MainMenuScene", Scene);
		Assert.Contains("[music] music_intro", output);
		Assert.DoesNotContain("music_gameplay_loop", output);
		Assert.Contains("[music] music_gameplay_loop", Play("1500"));
	}

	[Fact]
	public void MenuMovesTheSelectionButNotPastEitherEnd()
	{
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
		Controller.ClearTeams();
		Controller.SetPlayerTeam(1, 2);
		Controller.SetPlayerTeam(2, 2);
		Controller.SetPlayerTeam(3, 1);
		StartMatch();
		Assert.Equal((3f, 3f, -3f), (Position("Player_1").x, Position("Player_2").x, Position("Player_3").x));
		Play("28 Player_3_Horizontal=1", "1 Player_3_Attack=1");
		Assert.Equal((1f, 0f), (Controller.GetTeamScore(1), Controller.GetTeamScore(2)));
	}
}
