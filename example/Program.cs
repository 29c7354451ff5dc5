// The start: the engine's part for the game's scripts. Builds the four scenes and the prefabs in code
// (no scene files; art and sounds are blank placeholders), reads input lines and runs frames.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public static class Program
{
	/// <summary>
	/// Takes the player count from the first argument, or 2 without one, then runs one input line
	/// at a time until the input ends or a script quits, and prints the final state.
	/// </summary>
	public static void Main(string[] args)
	{
		Boot(args.Length > 0 ? int.Parse(args[0]) : 2);
		string line;
		while (!Engine.quit && (line = Console.ReadLine()) != null)
			Run(line);
		Report();
	}

	public static void Boot(int players)
	{
		Engine.Reset();
		Physics2D.IgnoreLayerCollision(0, 0); // the attack reach and the lava meet players and rocks, not each other
		// Scenes are registered in this order, so their build indices are 0 for the launcher, 1
		// for the main menu, 2 for gameplay and 3 for results. The menu lambdas look up the
		// controller only when a button is clicked.
		Engine.AddScene("GameLauncherScene", () => BuildLauncher(players));
		Engine.AddScene("MainMenuScene", () => BuildMenu(("Play", () => Controller().LoadLevel("GameplayScene")), ("Exit", () => Controller().ExitGame())));
		Engine.AddScene("GameplayScene", BuildGameplay);
		Engine.AddScene("ResultsScene", () => BuildMenu(("MainMenu", () => Controller().LoadLevel("MainMenuScene"))));
		// The load is only queued here. The next frame runs with no objects and builds the
		// launcher at its end. Being the first load, it sends Awake but not OnLevelWasLoaded.
		SceneManager.LoadScene("GameLauncherScene");
		Engine.Frame();
	}

	// A line is "FRAMES [Axis=value ...]": those axes held for that many frames, all others 0.
	public static void Run(string line)
	{
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return;
		// Axes are cleared for every line, so an axis a line leaves out reads 0. For example, "50
		// Horizontal=1" holds Horizontal at 1 for 50 frames, or one second at 0.02 s a frame.
		Engine.axes.Clear();
		foreach (string[] axis in words.Skip(1).Select(w => w.Split('=')))
			Engine.axes[axis[0]] = float.Parse(axis[1], CultureInfo.InvariantCulture);
		// A count of 0 or less runs no frame but still replaces the held axes. A quit during the
		// frames stops the loop before the count is used up.
		for (int i = int.Parse(words[0]); i > 0 && !Engine.quit; i--)
			Engine.Frame();
	}

	public static void Report()
	{
		Console.WriteLine("Scene: " + SceneManager.GetActiveScene().name);
		foreach (GameObject g in GameObject.FindGameObjectsWithTag("Player"))
		{
			var c = g.GetComponent<GameCharacterController>();
			Console.WriteLine($"{g.name}: team {c.team} at {g.transform.position} {(c.ReadyToRespawn() ? "dead" : "alive")}"
				+ (c.IsStunned() ? " stunned" : "") + (c.heldObject ? " holding " + c.heldObject.name : ""));
		}
		Console.WriteLine($"Scores: team 1 {Controller().GetTeamScore(1)}, team 2 {Controller().GetTeamScore(2)}");
		Console.WriteLine($"Shown: timer [{Shown("TimerDisplay")}] team 1 [{Shown("TeamTorches/TeamTorch_1/ScoreDisplay")}] team 2 [{Shown("TeamTorches/TeamTorch_2/ScoreDisplay")}]");
	}

	// The digits a display shows: the sprites of its enabled renderers.
	public static string Shown(string path)
	{
		// Looks at Digit_0 to Digit_2 and skips any that are missing or whose renderer is
		// disabled. Because DigitSprites names each sprite after its digit, a timer showing 45
		// (Digit_2 disabled) gives "45".
		return string.Concat(Enumerable.Range(0, 3).Select(i => GameObject.Find(path + "/Digit_" + i)).Where(d => d)
			.Select(d => d.GetComponent<SpriteRenderer>()).Where(r => r.enabled).Select(r => r.sprite.name));
	}

	/// <summary>
	/// Looked up by name at each call, so every caller reaches whichever GameController object
	/// exists at that moment.
	/// </summary>
	static GameController Controller() => GameObject.Find("GameController").GetComponent<GameController>();

	static GameObject Make(string name, float x, float y, GameObject parent = null)
	{
		var g = new GameObject(name);
		// The parent is set before the position, so x and y are local to the parent when there is
		// one and world coordinates when there is none.
		g.transform.parent = parent ? parent.transform : null;
		g.transform.localPosition = new Vector3(x, y, 0);
		return g;
	}

	static SpriteRenderer Art(GameObject g, string sprite)
	{
		var r = g.AddComponent<SpriteRenderer>();
		r.sprite = new Sprite(sprite);
		return r;
	}

	static void Box(GameObject g, float width, float height, bool trigger = false)
	{
		var c = g.AddComponent<Collider2D>();
		c.size = new Vector2(width, height);
		c.isTrigger = trigger;
	}

	static UnityEvent Wire(UnityAction call)
	{
		var e = new UnityEvent();
		e.AddListener(call);
		return e;
	}

	/// <summary>
	/// Three renderers placed one unit apart from the display's origin, each starting on sprite
	/// "0".
	/// </summary>
	static SpriteRenderer[] Digits(GameObject display) => Enumerable.Range(0, 3).Select(i => Art(Make("Digit_" + i, i, 0, display), "0")).ToArray();

	/// <summary>
	/// Sprite i is named after the digit i, so indexing by a digit character minus '0' picks the
	/// matching sprite.
	/// </summary>
	static Sprite[] DigitSprites() => Enumerable.Range(0, 10).Select(i => new Sprite(i.ToString())).ToArray();

	// Kept for the whole run. The score displays are made before GameController, so that their OnLevelWasLoaded runs first.
	static void BuildLauncher(int players)
	{
		var border = Make("BorderPlatforms", 0, 0).AddComponent<BorderPlatforms>();
		border.fadeDetailSpriteRenderer = new[] { Art(Make("Detail_1", -8, -3, border.gameObject), "detail"), Art(Make("Detail_2", 8, -3, border.gameObject), "detail") };
		var torches = Make("TeamTorches", 0, 0);
		// The torches and the score displays under them survive scene loads. Their world positions
		// come out at (-8, 4) for team 1 and (8, 4) for team 2.
		GameObject.DontDestroyOnLoad(torches);
		for (int team = 1; team <= 2; team++)
		{
			var display = Make("ScoreDisplay", 0, 1, Make("TeamTorch_" + team, team == 1 ? -8 : 8, 3, torches)).AddComponent<ScoreDisplay>();
			display.scoreDigitRenderers = Digits(display.gameObject);
			display.scoreDigitSprites = DigitSprites();
		}
		var sound = Make("SoundPlayer", 0, 0).AddComponent<SoundPlayer>();
		sound.gameObject.AddComponent<AudioSource>();
		// Fills every public AudioClip field of SoundPlayer by reflection with a clip named after
		// the field. A name starting with "music_" gets 30 seconds, any other 1 second.
		foreach (var field in typeof(SoundPlayer).GetFields().Where(f => f.FieldType == typeof(AudioClip)))
			field.SetValue(sound, new AudioClip(field.Name, field.Name.StartsWith("music_") ? 30 : 1));
		var controller = Make("GameController", 0, 0).AddComponent<GameController>();
		controller.playerTeam1Prefab = PlayerPrefab(1);
		controller.playerTeam2Prefab = PlayerPrefab(2);
		// as a team-select screen would: odd players on team 1, even on team 2
		controller.ClearTeams();
		// 2 - player % 2 gives player 1 team 1, player 2 team 2, player 3 team 1, and so on.
		for (int player = 1; player <= players; player++)
			controller.SetPlayerTeam(player, 2 - player % 2);
	}

	static GameObject PlayerPrefab(int team)
	{
		var player = Make("PlayerTeam" + team, 0, 0);
		player.tag = "Player";
		player.layer = LayerMask.NameToLayer("Player");
		player.AddComponent<Rigidbody2D>();
		Box(player, 1, 1);
		var c = player.AddComponent<GameCharacterController>();
		c.characterRig = Make("CharacterRig", 0, 0, player);
		c.characterRig.AddComponent<Animator>();
		Art(c.characterRig, "player_team_" + team);
		c.mGroundCheckTransform = Make("GroundCheck", 0, -0.5f, player).transform;
		c.holdTransform = Make("HoldPoint", 0, 1, player).transform;
		// A trigger box 0.5 wide placed 0.75 to the side of the body's centre, on the default
		// layer.
		c.targetCollider = Make("TargetCollider", 0.75f, 0, player).AddComponent<TargetCollider>();
		Box(c.targetCollider.gameObject, 0.5f, 1, true);
		// Layer numbers come from NameToLayer, so each mask has just that layer's bit set.
		c.mGroundLayerMask = 1 << LayerMask.NameToLayer("Ground");
		c.mGrabbableLayerMask = 1 << LayerMask.NameToLayer("Grabbable");
		// The finished object is taken out of the scene, so only GameController's spawned copies
		// run.
		return Engine.Prefab(player);
	}

	static GameObject Rock(string name, float x, float y, bool killsOnImpact)
	{
		var rock = Make(name, x, y);
		rock.tag = "GrabbableItem";
		rock.layer = LayerMask.NameToLayer("Grabbable");
		rock.AddComponent<Rigidbody2D>();
		Box(rock, 0.5f, 0.5f);
		Art(rock, name.ToLower());
		var item = rock.AddComponent<GrabbableItem>();
		item.killsOnImpact = killsOnImpact;
		item.projectileImpactVelocity = new Vector2(50, 250);
		return rock;
	}

	static void BuildMenu(params (string name, UnityAction click)[] entries)
	{
		var group = Make("MenuButtonGroup", 0, 0).AddComponent<MenuButtonGroup>();
		group.buttons = entries.Select((entry, i) =>
		{
			var button = Make(entry.name + "Button", 0, -i, group.gameObject).AddComponent<MenuButton>();
			// Each button is drawn with its "_out" sprite at first and only stores the "_over"
			// sprite. Buttons stack one unit apart downward in the order given, which is also
			// their order in group.buttons.
			button.buttonOutSprite = Art(button.gameObject, entry.name + "_out").sprite;
			button.buttonOverSprite = new Sprite(entry.name + "_over");
			button.buttonClickedCallback = Wire(entry.click);
			return button;
		}).ToArray();
	}

	// The arena: platforms over the lava from x -6 to 6, team 1 starts left, team 2 right, a rock behind team 1.
	static void BuildGameplay()
	{
		var timer = Make("TimerDisplay", -1, 4).AddComponent<TimerDisplay>();
		timer.timerDigitRenderers = Digits(timer.gameObject);
		timer.timerDigitSprites = DigitSprites();
		var lava = Make("LavaManager", 0, 0).AddComponent<LavaManager>();
		lava.lavaOverlay = Make("LavaOverlay", 0, -4.5f);
		Art(lava.lavaOverlay, "lava_overlay");
		lava.deathCollider = Make("DeathCollider", 0, -6);
		// A trigger 40 wide centred at y -6, so it spans y -7 to -5, under the lowest platform.
		Box(lava.deathCollider, 40, 2, true);
		lava.deathCollider.AddComponent<DeathCollider>().triggeredCallback = Wire(lava.OnDeathColliderTriggered);
		lava.gameCamera = Make("GameCamera", 0, 0);
		lava.gameCamera.transform.position = new Vector3(0, 0, -10);
		lava.gameCamera.AddComponent<Camera>();
		lava.gameCamera.AddComponent<GameCamera>();
		// The prefab is taken out of the scene before its components are added. The LavaSplash and
		// art still end up on the object, which stays out of the scene.
		lava.splashAnimPrefab = Engine.Prefab(Make("LavaSplash", 0, 0));
		lava.splashAnimPrefab.AddComponent<LavaSplash>();
		Art(lava.splashAnimPrefab, "lava_splash");
		lava.boulderPrefab = Engine.Prefab(Rock("Boulder", 0, 0, true));
		timer.tenSecondsRemainingCallback = Wire(lava.OnTenSecondsRemaining);
		timer.timeUpCallback = Wire(() => Controller().LoadLevel("ResultsScene"));
		Make("RespawnManager", 0, 0).AddComponent<RespawnManager>();
		for (int team = 1; team <= 2; team++)
		{
			// At y -1, a player's box (1 tall) has its bottom at -1.5 and drops 0.25 onto the main
			// platform's top at -1.75.
			var point = Make("RespawnPoint_" + team, team == 1 ? -3 : 3, -1);
			point.tag = "Respawn";
			point.AddComponent<RespawnPoint>().team = team;
		}
		// The main platform centred at y -2 is 12 wide, spanning x -6 to 6. The upper one at y 1.5
		// is 4 wide.
		foreach (var (x, y, width) in new[] { (0f, -2f, 12f), (0f, 1.5f, 4f) })
		{
			var ground = Make("Ground", x, y);
			ground.layer = LayerMask.NameToLayer("Ground");
			Box(ground, width, 0.5f);
			Art(ground, "platform");
		}
		// At x -5 the rock's 0.5-high box starts with its bottom at -1.75, exactly on the main
		// platform's top. Unlike the boulder prefab, it does not kill on impact.
		Rock("Rock", -5, -1.5f, false);
	}
}
