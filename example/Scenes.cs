using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The objects that Unity's scenes would hold, built in code with the scripts' own classes and the
/// inspector values they need: scene 0 is the shell (title, join and start menus), 1 the tutorial
/// level, 2 the level and 3 a test scene with the debug tools. Prefabs the scenes name are built
/// here too; the ones the scripts load by path are in Resources/.
/// </summary>
public static class Scenes
{
	// Shorter names for the timeline's condition kinds.
	class Subcondition
	{
		public const GnomadSubcondition.SubconditionType GAME_STARTED = GnomadSubcondition.SubconditionType.GAME_STARTED,
			CURRENT_CHECKPOINT = GnomadSubcondition.SubconditionType.CURRENT_CHECKPOINT,
			TRIGGER_ENTERED = GnomadSubcondition.SubconditionType.TRIGGER_ENTERED,
			TOWER_HEIGHT = GnomadSubcondition.SubconditionType.TOWER_HEIGHT,
			ENEMIES_KILLED = GnomadSubcondition.SubconditionType.ENEMIES_KILLED,
			ENEMIES_ALIVE = GnomadSubcondition.SubconditionType.ENEMIES_ALIVE,
			ENEMIES_ONSCREEN = GnomadSubcondition.SubconditionType.ENEMIES_ONSCREEN,
			PREV_WAVE_PERCENT_ALIVE = GnomadSubcondition.SubconditionType.PREV_WAVE_PERCENT_ALIVE,
			OBJECT_HEALTH_PERCENT = GnomadSubcondition.SubconditionType.OBJECT_HEALTH_PERCENT,
			CURRENT_PHASE = GnomadSubcondition.SubconditionType.CURRENT_PHASE,
			BLOCKS_IN_TRIGGER = GnomadSubcondition.SubconditionType.BLOCKS_IN_TRIGGER;
	}

	public static void Setup(string dataPath)
	{
		Application.dataPath = dataPath;
		Screen.width = 1280;
		Screen.height = 720;
		Host.frameLength = 1f / 60f;
		Host.scenes[0] = Shell;
		Host.scenes[1] = () => Level(true);
		Host.scenes[2] = () => Level(false);
		Host.scenes[3] = TestScene;
		MakeBlockPrefabs();
		MakeEnemyPrefabs();
	}

	static GameObject Make(string name, GameObject parent, Vector3 localPosition)
	{
		GameObject go = new GameObject(name);
		if (parent)
			go.transform.parent = parent.transform;
		go.transform.localPosition = localPosition;
		return go;
	}

	static GameObject Prefab(string name)
	{
		return Host.Prefab(new GameObject(name));
	}

	// Sensors and other helper triggers lie on Unity's Ignore Raycast layer.
	const int IgnoreRaycast = 2;
	// Peons' triggers and the enemy spawner lie where enemies' probes see them and turrets'
	// sights do not.
	const int ProbeOnlyLayer = 12;

	static BoxCollider Box(GameObject go, Vector3 center, Vector3 size, bool isTrigger)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.center = center;
		box.size = size;
		box.isTrigger = isTrigger;
		return box;
	}

	static GUIText Text(GameObject go, string text)
	{
		GUIText guiText = go.AddComponent<GUIText>();
		guiText.text = text;
		return guiText;
	}

	static GameObject TextPrefab(string name)
	{
		GameObject prefab = Prefab(name);
		Text(prefab, "");
		return prefab;
	}

	static GUITexture Background(string name)
	{
		GUITexture background = Prefab(name).AddComponent<GUITexture>();
		background.texture = new Texture2D(512, 256);
		return background;
	}

	// An effect prefab: a particle emitter.
	static GameObject Effect(string name)
	{
		GameObject effect = Prefab(name);
		effect.AddComponent<ParticleEmitter>();
		return effect;
	}

	static GameObject MainCamera(Vector3 position)
	{
		GameObject camera = Make("Main Camera", null, position);
		camera.AddComponent<Camera>();
		camera.AddComponent<AudioSource>();
		return camera;
	}

	//-----------------------------------------------------------------------------------------
	// scene 0: the shell
	//-----------------------------------------------------------------------------------------
	static GameObject MenuItemPrefab(string name, string label)
	{
		GameObject prefab = Prefab(name);
		if (label == null)
		{
			// Hidden: bound to a button, always listening, and the menu stays open.
			prefab.AddComponent<MenuItemBase>()._shouldTriggerOutro = false;
			return prefab;
		}
		MenuItem item = prefab.AddComponent<MenuItem>();
		item._displayRegular = Text(Make(name + " text", prefab, Vector3.zero), label);
		item._displaySelected = Text(Make(name + " selected", prefab, Vector3.zero), "> " + label + " <");
		item._scale = 1;
		item._selectedFactor = 1;
		return prefab;
	}

	static T MenuEventOn<T>(GameObject item, string button, bool anyController) where T : MenuEvent
	{
		T menuEvent = item.AddComponent<T>();
		menuEvent._activateButtons = new List<string> { button };
		menuEvent._activateAxes = new List<string>();
		item.GetComponent<MenuItemBase>()._dominantPlayerOnly = !anyController;
		return menuEvent;
	}

	static T MenuPrefab<T>(string name, params GameObject[] items) where T : SelectableMenu
	{
		T menu = Prefab(name).AddComponent<T>();
		menu._backgroundPrefab = Background(name + " background");
		menu._introTime = 0.5f;
		menu._startX = 0.5f;
		menu._startY = 0.4f;
		foreach (GameObject item in items)
			menu._itemPrefabs.Add(item.GetComponent<MenuItemBase>());
		return menu;
	}

	// A player's model as a menu shows it: its animations and its skin.
	static GameObject PlayerModel(string name, GameObject parent, Vector3 position)
	{
		GameObject model = Make(name, parent, position);
		model.AddComponent<Animation>();
		model.AddComponent<PlayerAnimations>();
		Make("Renderer", model, Vector3.zero).AddComponent<SkinnedMeshRenderer>();
		return model;
	}

	// An options item that changes a setting on its input, which stays open while it does, with
	// the setting's value beside its label.
	static GameObject Setting<T>(string label, string setting, string input) where T : MenuEvent
	{
		GameObject item = MenuItemPrefab(label, label);
		T change = MenuEventOn<T>(item, input, false);
		if (input.StartsWith("LStick"))
		{
			change._activateAxes = change._activateButtons;
			change._activateButtons = new List<string>();
		}
		item.GetComponent<MenuItemBase>()._shouldTriggerOutro = false;
		Text(Make(label + " value", item, new Vector3(0.2f, 0, 0)), "").gameObject.AddComponent<LinkGlobal>()._globalToLink = setting;
		return item;
	}

	// A screen of stats, a line each down most of the screen.
	static StatsMenu StatsMenuPrefab(string name, bool postGame, params GameObject[] items)
	{
		StatsMenu stats = MenuPrefab<StatsMenu>(name, items);
		stats._postGame = postGame;
		stats._textPrefab = TextPrefab("Stat text").guiText;
		stats._startY = 0.9f;
		stats._padding = 0.05f;
		return stats;
	}

	static void Shell()
	{
		MainCamera(new Vector3(0, 1, -10));
		// Not a level: the Game here starts the globals and is what the menus ask about.
		Game game = Make("Game", null, Vector3.zero).AddComponent<Game>();
		game._isLevel = false;
		game._checkpoints = new List<Checkpoint>();
		game._phases = new List<Phase>();

		GameObject pressStart = MenuItemPrefab("Press start", "Press Start");
		PressStartEvent pressStartEvent = MenuEventOn<PressStartEvent>(pressStart, "Start", true);
		SelectableMenu title = MenuPrefab<SelectableMenu>("Title menu", pressStart);

		// The options change the settings while the stick is held sideways or A is pressed, and
		// show each value; the stats screen lists the dominant player's stats; the credits run
		// their slides. Each goes back to the join menu.
		GameObject sfx = Setting<IncrementDecrementEvent>("Sound effects", "sfxVolume", "LStickX");
		sfx.GetComponent<IncrementDecrementEvent>()._varToSet = "sfxVolume";
		GameObject music = Setting<IncrementDecrementEvent>("Music", "musicVolume", "LStickX");
		music.GetComponent<IncrementDecrementEvent>()._varToSet = "musicVolume";
		GameObject rumble = Setting<ToggleEvent>("Rumble", "rumbleEnabled", "A");
		rumble.GetComponent<ToggleEvent>()._globalToLink = "rumbleEnabled";
		SelectableMenu options = MenuPrefab<SelectableMenu>("Options", sfx, music, rumble);
		StatsMenu stats = StatsMenuPrefab("Stats", false);
		CreditsMenu credits = Prefab("Credits").AddComponent<CreditsMenu>();
		credits._backgroundPrefab = Background("Credits background");
		credits._textPrefab = TextPrefab("Credits text");
		credits._slideText = new List<string> { "Made by the team", "Thanks for playing" };
		credits._slideDuration = 2;
		credits._fadeTime = 0.5f;

		GameObject startGame = MenuItemPrefab("Start game", "Start the game");
		MenuEventOn<StartGameEvent>(startGame, "Start", false);
		List<GameObject> items = new List<GameObject> { startGame };
		foreach (Menu menu in new Menu[] { options, stats, credits })
		{
			GameObject opener = MenuItemPrefab(menu.name + " item", menu.name);
			MenuEventOn<NewMenuEvent>(opener, "A", false)._nextMenu = menu.gameObject;
			items.Add(opener);
		}
		GameObject quit = MenuItemPrefab("Quit", "Quit");
		MenuEventOn<QuitEvent>(quit, "A", false);
		GameObject join = MenuItemPrefab("Join", null);
		MenuEventOn<RegisterPlayerEvent>(join, "A", true);
		GameObject leave = MenuItemPrefab("Leave", null);
		MenuEventOn<UnregisterPlayerEvent>(leave, "B", true);
		items.AddRange(new[] { quit, join, leave });
		CharacterMenu joinMenu = MenuPrefab<CharacterMenu>("Join menu", items.ToArray());
		joinMenu._backMenu = title.gameObject;
		options._backMenu = stats._backMenu = credits._backMenu = joinMenu.gameObject;
		joinMenu._items = new List<CharacterMenuItem>();
		foreach (int i in Menu._controllerNumbers)
		{
			CharacterMenuItem slot = new CharacterMenuItem();
			slot._signInText = Make("Sign in " + i, joinMenu.gameObject, Vector3.zero);
			Text(Make("Sign in text " + i, slot._signInText, new Vector3(0.2f * i, 0.6f, 0)), "Press A to join");
			slot._signOutText = Make("Sign out " + i, joinMenu.gameObject, Vector3.zero);
			Text(Make("Sign out text " + i, slot._signOutText, new Vector3(0.2f * i, 0.6f, 0)), "Press B to leave");
			slot._playerName = Make("Player name " + i, joinMenu.gameObject, new Vector3(0.2f * i, 0.7f, 0));
			Text(slot._playerName, "");
			slot._playerModel = PlayerModel("Player model " + i, joinMenu.gameObject, new Vector3(2 * i - 5, 0, 0));
			joinMenu._items.Add(slot);
		}
		pressStartEvent._nextMenu = joinMenu.gameObject;

		Object.Instantiate(title.gameObject);
	}

	//-----------------------------------------------------------------------------------------
	// scenes 1 and 2: a level
	//-----------------------------------------------------------------------------------------
	// The pause menu: only the player who paused steers it and picks its items.
	static GameObject PauseMenuPrefab()
	{
		GameObject resume = MenuItemPrefab("Resume", "Resume");
		MenuEventOn<SendMessageEvent>(resume, "A", true)._message = "ResumeGame";
		GameObject colour = MenuItemPrefab("Switch colour", "Switch colour");
		MenuEventOn<SendMessageEvent>(colour, "A", true)._message = "SwitchColor";
		colour.GetComponent<MenuItemBase>()._shouldTriggerOutro = false;
		GameObject quit = MenuItemPrefab("Quit to title", "Quit to title");
		MenuEventOn<SendMessageEvent>(quit, "A", true)._message = "ReturnToShell";
		foreach (GameObject item in new[] { resume, colour, quit })
			item.GetComponent<MenuItemBase>()._pausePlayerOnly = true;
		return MenuPrefab<PauseMenu>("Pause menu", resume, colour, quit).gameObject;
	}

	// After a won level: the game's stats; A opens the level-up screen.
	static Menu PostGameMenu(GameObject player)
	{
		GameObject next = MenuItemPrefab("Continue", null);
		MenuEventOn<NewMenuEvent>(next, "A", false)._nextMenu = LevelUpMenuPrefab(player).gameObject;
		next.GetComponent<MenuItemBase>()._shouldTriggerOutro = true;
		return StatsMenuPrefab("Post-game menu", true, next);
	}

	// The level-up screen: its texts, prompts and model, a row of rank icons for each meter, and
	// the player's attack, bow and hookshot for the base values of the bonuses.
	static LevelUpMenu LevelUpMenuPrefab(GameObject player)
	{
		LevelUpMenu menu = Prefab("Level-up menu").AddComponent<LevelUpMenu>();
		GameObject go = menu.gameObject;
		menu._backgroundPrefab = Background("Level-up background");
		GUIText[] texts = new GUIText[9];
		string[] names = { "Player name", "Skill points", "Level", "Description", "XP", "Health", "Melee bonus", "Ranged bonus", "Build bonus" };
		for (int i = 0; i < texts.Length; i++)
			texts[i] = Text(Make(names[i], go, new Vector3(0.1f, 0.9f - 0.05f * i, 0)), "");
		menu._playerNameText = texts[0];
		menu._skillPointsRemainingText = texts[1];
		menu._levelText = texts[2];
		menu._descriptionText = texts[3];
		menu._xpText = texts[4];
		menu._healthText = texts[5];
		menu._meleeBonusText = texts[6];
		menu._rangedBonusText = texts[7];
		menu._buildBonusText = texts[8];
		menu._purchaseSkill = Make("Purchase skill", go, Vector3.zero);
		Text(Make("Purchase prompt", menu._purchaseSkill, new Vector3(0.6f, 0.1f, 0)), "A: buy");
		menu._cancelPurchases = Make("Cancel purchases", go, Vector3.zero);
		Text(Make("Cancel prompt", menu._cancelPurchases, new Vector3(0.8f, 0.1f, 0)), "B: undo");
		menu._meters = new List<HorizontalList>();
		string[] meters = { "melee", "ranged", "build" };
		int[] ranks = { 7, 9, 5 };
		for (int i = 0; i < meters.Length; i++)
		{
			HorizontalList row = Make(meters[i] + " row", go, Vector3.zero).AddComponent<HorizontalList>();
			row._definitions = meters[i] + "Meter";
			row._rank = meters[i] + "Rank";
			LevelUpIcons icons = row.gameObject.AddComponent<LevelUpIcons>();
			icons._textures = new List<Texture2D>();
			for (int rank = 0; rank < ranks[i]; rank++)
				icons._textures.Add(new Texture2D(64, 64));
			icons._obtainedTexture = icons._lockedTexture = icons._cursorTexture = new Texture2D(64, 64);
			icons._startPosition = new Vector2(0.4f, 0.6f - 0.15f * i);
			menu._meters.Add(row);
		}
		menu._model = PlayerModel("Model", go, Vector3.zero);
		menu._playerAttack = player.GetComponentInChildren<PlayerAttack>();
		menu._playerBow = player.GetComponentInChildren<Bow>();
		menu._playerHookshot = player.GetComponentInChildren<Hookshot>();
		return menu;
	}

	// A unit cube scaled to size, as the scripts measure boxes by their transforms. A trigger cube
	// is a helper volume, out of sight lines.
	static GameObject Cube(string name, Vector3 position, Vector3 scale, bool isTrigger)
	{
		GameObject cube = Make(name, null, position);
		cube.transform.localScale = scale;
		Box(cube, Vector3.zero, Vector3.one, isTrigger);
		if (isTrigger)
			cube.layer = IgnoreRaycast;
		return cube;
	}

	static Phase MakePhase(string name, string objective, List<GameObject> spawners, GameObject winTrigger, PeonTargetPoint left, PeonTargetPoint right)
	{
		Phase phase = Make(name, null, Vector3.zero).AddComponent<Phase>();
		phase._enemySpawners = spawners;
		phase._killVolumes = new List<GameObject>();
		phase._trapVolumes = new List<GameObject>();
		phase._catwalksToLockMoveUp = new List<Catwalk>();
		phase._catwalksToLockMoveDown = new List<Catwalk>();
		phase._winTrigger = winTrigger;
		phase._leftPeonTarget = left;
		phase._rightPeonTarget = right;
		phase._cameraY = 4;
		phase._maxCameraZoom = -12;
		phase._objective = objective;
		return phase;
	}

	// One spawner a controller number, each for its own player.
	static Checkpoint MakeCheckpoint(string name, Phase phase, GameObject player, float x)
	{
		Checkpoint checkpoint = Make(name, null, Vector3.zero).AddComponent<Checkpoint>();
		checkpoint._phaseToLoad = phase;
		checkpoint._playerSpawners = new List<GameObject>();
		foreach (int i in Menu._controllerNumbers)
		{
			PlayerSpawner playerSpawner = Make(name + " player spawner " + i, null, new Vector3(x + 2 * i, 1, 0)).AddComponent<PlayerSpawner>();
			playerSpawner._playerNum = i;
			playerSpawner._spawnPrefab = player;
			checkpoint._playerSpawners.Add(playerSpawner.gameObject);
		}
		return checkpoint;
	}

	static void Level(bool tutorial)
	{
		MainCamera(new Vector3(0, 4, -20)).AddComponent<GlowEffect>();
		GameObject floor = Cube("Floor", new Vector3(0, -0.5f, 0), new Vector3(60, 1, 4), false);
		floor.AddComponent<Wall>();
		floor.AddComponent<MeshRenderer>();
		if (!tutorial)
			Buildings();

		PeonTargetPoint left = Make("Left peon target", null, new Vector3(-25, 1, 0)).AddComponent<PeonTargetPoint>();
		PeonTargetPoint right = Make("Right peon target", null, new Vector3(25, 1, 0)).AddComponent<PeonTargetPoint>();

		GameObject spawnerObject = Make("Enemy spawner", null, new Vector3(20, 1, 0));
		spawnerObject.layer = ProbeOnlyLayer;
		Box(spawnerObject, Vector3.zero, new Vector3(2, 2, 2), true);
		EnemySpawner spawner = spawnerObject.AddComponent<EnemySpawner>();
		spawner._thingsToSpawn = new List<GameObject>();
		spawner._spawnVelocity = new Vector3(-2, 0, 0);

		GameObject winTrigger = Make("Win trigger", null, new Vector3(28, 1, 0));
		Box(winTrigger, Vector3.zero, new Vector3(2, 4, 4), true);

		List<GameObject> spawners = new List<GameObject> { spawnerObject };
		GameObject player = PlayerPrefab();
		List<Phase> phases;
		List<Checkpoint> checkpoints;
		TimelineScript timeline = Make("Timeline", null, Vector3.zero).AddComponent<TimelineScript>();
		List<HitPoints> destructible = new List<HitPoints>();
		if (tutorial)
		{
			Phase phase = MakePhase("Phase", "Defend the tower", spawners, winTrigger, left, right);
			phases = new List<Phase> { phase };
			checkpoints = new List<Checkpoint> { MakeCheckpoint("Checkpoint", phase, player, -6) };
			timeline.Events.Add(When(Condition(Subcondition.GAME_STARTED, 3), Wave("First wave", spawner, _peonPrefab)));
		}
		else
		{
			phases = new List<Phase> {
				MakePhase("Phase 0", "Build a tower in the zone", spawners, null, left, right),
				MakePhase("Phase 1", "Stop the machine", spawners, null, left, right),
				MakePhase("Phase 2", "Blow up its gears, then escape", new List<GameObject>(), winTrigger, left, right) };
			PlayerThings(phases);
			// While the gears are blown up, players on the catwalk can't drop through it.
			phases[2]._catwalksToLockMoveDown.Add(GameObject.Find("Walk").GetComponent<Catwalk>());
			checkpoints = new List<Checkpoint> { MakeCheckpoint("Checkpoint 0", phases[0], player, -6), MakeCheckpoint("Checkpoint 1", phases[1], player, -3) };
			LevelFlow(timeline, spawner, phases, destructible);
		}

		Make("AI Director", null, Vector3.zero).AddComponent<AIDirector>();

		GameObject gameObject = Make("Game", null, Vector3.zero);
		Game game = gameObject.AddComponent<Game>();
		game._isTutorial = tutorial;
		game._dynamiteLocked = game._hookshotLocked = !tutorial;
		game._levelXP = 100;
		game._checkpoints = checkpoints;
		game._phases = phases;
		game._destructibleObjects = destructible;
		game._pauseMenu = PauseMenuPrefab();
		game._postGameMenu = PostGameMenu(player);
		// The level-up screen after the tutorial leads to the level, after the level to the title.
		game._winLevel = tutorial ? 2 : 0;
		game._rightArrowTexture = new Texture2D(32, 32);
		game._leftArrowTexture = new Texture2D(32, 32);
		game._rightArrowLocation = new Vector2(0.95f, 0.5f);
		game._leftArrowLocation = new Vector2(0.05f, 0.5f);
		Countdown countdown = gameObject.AddComponent<Countdown>();
		countdown._textPrefab = TextPrefab("HUD text");
		countdown._playerIndicators = new List<GameObject>();
		foreach (int i in Menu._controllerNumbers)
		{
			GameObject indicator = TextPrefab("Escaped player " + i);
			indicator.AddComponent<GUITexture>();
			countdown._playerIndicators.Add(indicator);
		}
		TooltipDisplay tooltips = gameObject.AddComponent<TooltipDisplay>();
		tooltips._textPrefab = TextPrefab("Tooltip text");
		tooltips._pauseTextPrefab = TextPrefab("Pause tooltip text");
		tooltips._screenPosition = new Vector2(0.5f, 0.2f);
		tooltips._pausePosition = new Vector2(0.5f, 0.5f);
		tooltips._fadeTime = 0.5f;
	}

	// A plain object that is only drawn.
	static GameObject Decor(string name, Vector3 scale)
	{
		GameObject decor = Prefab(name);
		decor.transform.localScale = scale;
		decor.AddComponent<MeshRenderer>();
		return decor;
	}

	// Behind the play plane: grass and hills that loop past as the camera pans, with dandelions
	// and dust; clouds that scroll; a waterfall drawn from a sprite sheet; a row of ground tiles;
	// rocks turned at random; a marker on the tower zone where it is nearest the camera; and a
	// camera for the far background that copies the main one.
	static GrassManager Scenery()
	{
		GameObject camera = GameObject.Find("Main Camera");
		GrassManager grass = Make("Grass", null, new Vector3(0, 0, 10)).AddComponent<GrassManager>();
		grass._superFrontGrassPrefab = Decor("Super front grass", new Vector3(60, 2, 1));
		grass._frontGrassPrefab = Decor("Front grass", new Vector3(10, 1, 1));
		grass._frontGrassOffset = 10;
		grass._backGrassPrefab = Decor("Back grass", new Vector3(12, 2, 1));
		grass._backGrassOffset = 12;
		grass._farBackGrassPrefab = Decor("Far back grass", new Vector3(15, 3, 1));
		grass._farBackGrassOffset = 15;
		grass._hillPrefab = Decor("Hill", new Vector3(20, 8, 1));
		grass._hillOffset = 20;
		grass._hillFarBackPrefab = Decor("Far hills", new Vector3(120, 20, 1));
		grass._dandelionFrontPrefab = Effect("Dandelions");
		grass._dandelionMiddlePrefab = Effect("Middle dandelions");
		grass._dustBackPrefab = Effect("Dust motes");
		grass._movingStuff = grass._mainCamera = grass._initialCameraWaypoint = camera;
		grass._plane = GameObject.Find("Floor");

		GameObject clouds = Make("Clouds", null, new Vector3(-30, 16, 40));
		clouds.transform.localScale = new Vector3(60, 4, 1);
		clouds.AddComponent<MeshRenderer>();
		clouds.AddComponent<Scrolling>()._speed = 0.5f;
		AnimateSpriteSheet waterfall = Make("Waterfall", null, new Vector3(22, 6, 12)).AddComponent<AnimateSpriteSheet>();
		waterfall.gameObject.AddComponent<MeshRenderer>();
		waterfall.uvAnimationTileX = 4;
		waterfall.uvAnimationTileY = 2;
		waterfall.framesPerSecond = 8;
		FloorManager ground = Make("Ground", null, new Vector3(-30, -0.5f, 6)).AddComponent<FloorManager>();
		ground._floorPrefab = Decor("Ground tile", new Vector3(2, 1, 4));
		ground._floorLength = 30;
		ground._floorWidth = 2;
		ground._trackingTarget = camera;
		for (int i = 0; i < 4; i++)
			Make("Rock " + i, null, new Vector3(-21 + 14 * i, 0.3f, 3)).AddComponent<RandomizeOrientation>()._maxRotationAxes = new Vector3(0, 0, 25);
		NearestPoint marker = camera.AddComponent<NearestPoint>();
		marker._target = GameObject.Find("Tower zone").transform;
		marker._surface = Make("Zone marker", null, Vector3.zero).transform;
		Camera background = Make("Background camera", null, Vector3.zero).AddComponent<Camera>();
		background.gameObject.AddComponent<LinkCamera>()._linkedCamera = camera.GetComponent<Camera>();
		return grass;
	}

	//-----------------------------------------------------------------------------------------
	// the level's timeline
	//-----------------------------------------------------------------------------------------
	public static GnomadSubcondition Condition(GnomadSubcondition.SubconditionType type, float wait)
	{
		GnomadSubcondition condition = new GnomadSubcondition();
		condition.Type = type;
		condition._minWait = condition._maxWait = wait;
		return condition;
	}

	public static GnomadSubcondition Compare(GnomadSubcondition.SubconditionType type, GnomadSubcondition.EqualityType equality, int value, GameObject target)
	{
		GnomadSubcondition condition = Condition(type, 0);
		condition._equalityType = equality;
		condition._integerValue = value;
		condition._triggerObject = target;
		return condition;
	}

	static GnomadSubcondition Completed(int eventIndex)
	{
		GnomadSubcondition condition = Condition(GnomadSubcondition.SubconditionType.EVENT_COMPLETE, 0);
		condition._eventToCheckIndex = eventIndex;
		return condition;
	}

	static GnomadSubcondition ScriptDone(CustomEventScript script)
	{
		GnomadSubcondition condition = Condition(GnomadSubcondition.SubconditionType.CUSTOM_SCRIPT_COMPLETE, 0);
		condition._triggerObject = script.gameObject;
		return condition;
	}

	// An event whose one condition group holds all the given subconditions.
	public static GnomadEvent When(GnomadSubcondition condition, GnomadEvent e, params GnomadSubcondition[] more)
	{
		e.addInitialCondition();
		e.InitialConditions[0].Subconditions.Add(condition);
		e.InitialConditions[0].Subconditions.AddRange(more);
		return e;
	}

	static GnomadEvent Wave(string name, EnemySpawner spawner, params GameObject[] enemies)
	{
		GnomadEvent wave = new GnomadEvent(name);
		wave._isWaveEvent = true;
		foreach (GameObject enemy in enemies)
			wave._waveList.Add(new EnemyWave { _enemyPrefab = enemy, _enemySpawner = spawner });
		return wave;
	}

	static GnomadEvent Tooltip(string name, string text)
	{
		GnomadEvent tooltip = new GnomadEvent(name);
		tooltip._isTooltipEvent = true;
		tooltip._tooltipText = text;
		return tooltip;
	}

	static GnomadEvent Script(string name, CustomEventScript script)
	{
		GnomadEvent e = new GnomadEvent(name);
		e._isCustomScriptEvent = true;
		e._customScript = script.gameObject;
		return e;
	}

	// Goblins come in waves of peons and exploding peons, more of the latter at higher party
	// levels.
	static GameObject Goblins()
	{
		EnemyLeveledList goblins = Prefab("Goblins").AddComponent<EnemyLeveledList>();
		goblins._tierList = new GameObject[] { _peonPrefab, _explodingPeonPrefab, null, null, null };
		goblins._level02Chances = new int[] { 70, 30, 0, 0, 0 };
		goblins._level03Chances = goblins._level04Chances = goblins._level05Chances = new int[] { 50, 50, 0, 0, 0 };
		return goblins.gameObject;
	}

	// The level: build a tower in the zone under the first waves; when it has stood, the second
	// checkpoint brings the giant machine, which walks until its leg meets the tower; then its gears
	// must be blown up with dynamite, its heart drops and the players escape before the countdown
	// ends. Along the way a door, rubble, tooltips and a test script follow the other conditions.
	static void LevelFlow(TimelineScript timeline, EnemySpawner spawner, List<Phase> phases, List<HitPoints> destructible)
	{
		GameObject zone = GameObject.Find("Tower zone");
		GoblinWalkerAnimations machine = GiantMachine(destructible);
		foreach (Phase phase in phases)
			phase._gyrocopterLaneMarker = phases.IndexOf(phase) == 0 ? GyrocopterLanes() : phases[0]._gyrocopterLaneMarker;

		CameraFlyThrough tour = Make("Machine tour", null, Vector3.zero).AddComponent<CameraFlyThrough>();
		tour._cameraSpeed = 10;
		tour._fadetextPrefab = TextPrefab("Tour caption");
		tour._fadetextPrefab.AddComponent<FadingText>();
		tour._titlePrefab = TextPrefab("Tour title");
		tour._titlePrefab.AddComponent<FadingText>();
		tour._shouldUseInitialPositionAsFinalWaypoint = true;
		tour._waypoints = new List<GameObject> { machine.gameObject };
		tour._titles = new List<string> { "The Machine" };
		tour._waypointText = new List<string> { "Stop it with a tall tower" };
		tour._delayTimes = new List<float> { 2 };
		tour._functions = new List<string>();
		// The camera stands back from what it shows, as it does in play.
		tour._perWaypointTransformOffset = new Vector3(0, 4, -20);
		GiantMachineFlyIn flyIn = Make("Machine fly-in", null, Vector3.zero).AddComponent<GiantMachineFlyIn>();
		flyIn._machine = machine.gameObject;
		GiantMachineWalking walking = Make("Machine walking", null, Vector3.zero).AddComponent<GiantMachineWalking>();
		walking._machine = machine.gameObject;
		walking._grassManager = Scenery().gameObject;

		// A gate over the way to the exit, out of the way of what is thrown.
		Door door = Cube("Exit door", new Vector3(26.5f, 7, 0), new Vector3(0.5f, 4, 4), false).AddComponent<Door>();
		door._startClosed = true;
		PlayerCheckTriggerVolume exit = Cube("Exit", new Vector3(27.5f, 2, 0), new Vector3(2, 4, 4), true).AddComponent<PlayerCheckTriggerVolume>();
		GameObject rubble = Cube("Rubble", new Vector3(0, 12, 0), new Vector3(2, 1, 2), false);

		GnomadEvent checkpoint = new GnomadEvent("Tower stands");
		checkpoint._isCheckpointEvent = checkpoint._autoIncrementCheckpoint = true;
		GnomadEvent gears = Tooltip("Machine stopped", "Blow up its gears with dynamite!");
		gears._isPhaseEvent = true;
		gears._phaseNumber = 2;
		GnomadEvent opens = new GnomadEvent("Exit opens");
		opens._isDoorOpenEvent = true;
		opens._doorToOpen = door;
		GnomadEvent closes = new GnomadEvent("Exit closes");
		closes._isDoorCloseEvent = true;
		closes._doorToClose = door;
		GnomadEvent clear = new GnomadEvent("Rubble cleared");
		clear._isDestroyObjectEvent = true;
		clear._objectToDestroy = rubble;
		GnomadEvent heart = Script("Heart drops", machine.GetComponentInChildren<HeartDroppingScript>());
		heart._delayUntilTriggerAction = 2;
		GnomadEvent warning = Tooltip("Enemies in sight", "Watch out!");
		warning._isRepeatable = true;
		warning._delayUntilRepeatRecheck = 10;
		warning.addRepeatCondition();
		warning.RepeatConditions[0].Subconditions.Add(Compare(Subcondition.ENEMIES_ONSCREEN, GnomadSubcondition.EqualityType.GREATER_THAN_OR_EQUAL_TO, 3, null));
		GnomadSubcondition halfGone = Compare(Subcondition.PREV_WAVE_PERCENT_ALIVE, GnomadSubcondition.EqualityType.LESS_THAN_OR_EQUAL_TO, 50, null);
		halfGone._spawner = spawner;

		List<GnomadEvent> events = timeline.Events;
		GnomadEvent first = Wave("First wave", spawner, Goblins());
		first._waveList[0]._1PlayerEnemyCount = 2;
		first._waveList[0]._2PlayerEnemyCount = 3;
		first._waveList[0]._3PlayerEnemyCount = 4;
		first._waveList[0]._4PlayerEnemyCount = 5;
		events.Add(When(Condition(Subcondition.GAME_STARTED, 3), first));
		events.Add(When(Completed(0), Tooltip("Build a tower", "Build a tower in the zone!")));
		events.Add(When(Compare(Subcondition.TOWER_HEIGHT, 0, 0, zone), checkpoint));
		events.Add(When(Compare(Subcondition.CURRENT_CHECKPOINT, GnomadSubcondition.EqualityType.EQUAL_TO, 1, null), Wave("Second wave", spawner, _cannonEnemyPrefab, _turretPeonPrefab, _gyrocopterPrefab)));
		events.Add(When(Compare(Subcondition.CURRENT_CHECKPOINT, GnomadSubcondition.EqualityType.EQUAL_TO, 1, null), Script("Machine tour", tour)));
		events.Add(When(ScriptDone(tour), Script("Machine flies in", flyIn)));
		events.Add(When(ScriptDone(flyIn), Script("Machine walks", walking)));
		events.Add(When(ScriptDone(walking), gears));
		events.Add(When(Compare(Subcondition.OBJECT_HEALTH_PERCENT, GnomadSubcondition.EqualityType.LESS_THAN_OR_EQUAL_TO, 0, machine._gearLeftObject),
			Script("Hatch opens", machine.GetComponent<HatchOpenScript>()),
			Compare(Subcondition.OBJECT_HEALTH_PERCENT, GnomadSubcondition.EqualityType.LESS_THAN_OR_EQUAL_TO, 0, machine._gearRightObject)));
		events.Add(When(Completed(8), heart));
		events.Add(When(Compare(Subcondition.CURRENT_PHASE, GnomadSubcondition.EqualityType.EQUAL_TO, 2, null), opens));
		events.Add(When(Condition(Subcondition.TRIGGER_ENTERED, 0), closes, Completed(10)));
		events[11].InitialConditions[0].Subconditions[0]._triggerObject = exit.gameObject;
		events[11].InitialConditions[0].Subconditions[0]._triggerVolumeCheckType = GnomadSubcondition.TriggerVolumeCheckType.ANY_PLAYER_IS_INSIDE;
		// A player inside the exit closes it only once it is open: both must hold together.
		events[11].InitialConditions[0]._concurrentActivation = true;
		events.Add(When(Compare(Subcondition.ENEMIES_KILLED, GnomadSubcondition.EqualityType.GREATER_THAN_OR_EQUAL_TO, 3, null), clear));
		events.Add(When(halfGone, Tooltip("Wave thinning", "Keep it up!"), Compare(Subcondition.ENEMIES_ALIVE, GnomadSubcondition.EqualityType.LESS_THAN_OR_EQUAL_TO, 2, null),
			Compare(Subcondition.ENEMIES_KILLED, GnomadSubcondition.EqualityType.GREATER_THAN_OR_EQUAL_TO, 1, null)));
		events.Add(When(Compare(Subcondition.BLOCKS_IN_TRIGGER, GnomadSubcondition.EqualityType.GREATER_THAN_OR_EQUAL_TO, 3, zone), Tooltip("Tall tower", "What a tower!")));
		events.Add(When(Compare(Subcondition.ENEMIES_ONSCREEN, GnomadSubcondition.EqualityType.GREATER_THAN_OR_EQUAL_TO, 3, null), warning));
		events.Add(When(Condition(Subcondition.GAME_STARTED, 0), Script("Test script", Make("Custom script test", null, Vector3.zero).AddComponent<CustomScriptTest>())));
	}

	// The gyrocopters' three lanes start four above the highest player; they turn at the bounds
	// near each end of the level.
	static GyrocopterLaneMarker GyrocopterLanes()
	{
		GyrocopterLaneMarker lanes = Make("Gyrocopter lanes", null, new Vector3(0, 16, 0)).AddComponent<GyrocopterLaneMarker>();
		lanes._numOfLanes = 3;
		lanes._spaceBetweenLanes = 2;
		lanes._distanceFromHighestPlayer = 4;
		Cube("Gyrocopter bounds left", new Vector3(-24, 12, 0), new Vector3(1, 12, 4), true).AddComponent<GyrocopterBounds>();
		Cube("Gyrocopter bounds right", new Vector3(24, 12, 0), new Vector3(1, 12, 4), true).AddComponent<GyrocopterBounds>();
		return lanes;
	}

	// The giant machine walks in from the left behind the play plane: its front leg passes over the
	// tower zone, its gears (hidden until it stops) hang behind it with the heart between them, and
	// a rocket at its back sends down a barrier of rocks behind it.
	static GoblinWalkerAnimations GiantMachine(List<HitPoints> destructible)
	{
		GameObject root = Make("Giant machine", null, new Vector3(-20, 0, 0)), walkerObject = root;
		walkerObject.AddComponent<Animation>();
		walkerObject.AddComponent<AudioSource>();
		GoblinWalkerAnimations walker = walkerObject.AddComponent<GoblinWalkerAnimations>();
		walker.rootJoint = Make("Root joint", walkerObject, Vector3.zero);
		// The walk clip moves the root joint a stride of 2 over its 2 seconds.
		walkerObject.GetComponent<Animation>()[GoblinWalkerAnimations.walkName].length = 2;
		Swing(walker.rootJoint, walkerObject.GetComponent<Animation>(), new Vector3(2, 0, 0), 2, GoblinWalkerAnimations.walkName);
		walker._movingStuff = root;
		walker._frontLegBone = Make("Front leg bone", walker.rootJoint, new Vector3(14, 6, 0)).transform;

		// High enough that only a tower five blocks tall stops it.
		GameObject leg = Make("Front leg", walker.rootJoint, new Vector3(14, 6, 0));
		Box(leg, Vector3.zero, new Vector3(1, 3, 2), true);
		leg.AddComponent<GiantMachineLegTrigger>()._heightCheckTrigger = GameObject.Find("Tower zone").GetComponent<TriggerVolumeBlock>();
		leg.AddComponent<WalkerLeg>()._ground = GameObject.Find("Floor").transform;

		walker._gearLeftObject = Gear(root, walker, new Vector3(6, 6, 0), true, destructible);
		walker._gearRightObject = Gear(root, walker, new Vector3(10, 6, 0), false, destructible);

		GameObject leftMount = Make("Left rocket mount", root, new Vector3(-6, 9, 0));
		walker._leftRocket = Rocket(leftMount);
		RockEmitter rocks = Make("Rock emitter", leftMount, Vector3.zero).AddComponent<RockEmitter>();
		rocks._ground = GameObject.Find("Floor").transform;
		rocks._spawnDelay = 0.25f;
		rocks._rockPrefab = Prefab("Barrier rock");
		rocks._rockPrefab.AddComponent<Rigidbody>();
		Box(rocks._rockPrefab, Vector3.zero, new Vector3(0.6f, 0.6f, 0.6f), true);
		rocks._rockPrefab.AddComponent<BarrierRock>()._collisionTypes = new List<string> { "Mover" };
		walker._rightRocket = Rocket(Make("Right rocket mount", root, new Vector3(-3, 9, 0)));

		HatchOpenScript hatch = walkerObject.AddComponent<HatchOpenScript>();
		hatch._raysOfGodFadeMaterial = Make("Rays", root, new Vector3(8, 9, 0)).AddComponent<FadeMaterial>();
		hatch._raysOfGodFadeMaterial._fadeDuration = 1;
		GameObject rays = Make("Ray", hatch._raysOfGodFadeMaterial.gameObject, Vector3.zero);
		rays.AddComponent<MeshRenderer>();
		hatch._raysOfGodFadeMaterial._objectsToFade = new List<GameObject> { rays };

		GameObject heart = Make("Heart", root, new Vector3(8, 9, 0));
		Rigidbody body = heart.AddComponent<Rigidbody>();
		body.isKinematic = true;
		body.useGravity = false;
		Box(heart, Vector3.zero, new Vector3(1.5f, 1.5f, 1.5f), false);
		heart.AddComponent<MachineHeart>();
		heart.AddComponent<HeartDroppingScript>();
		return walker;
	}

	static GameObject Gear(GameObject root, GoblinWalkerAnimations walker, Vector3 position, bool left, List<HitPoints> destructible)
	{
		GameObject gear = Make(left ? "Left gear" : "Right gear", root, position);
		Box(gear, Vector3.zero, new Vector3(2, 2, 2), true);
		gear.AddComponent<MeshRenderer>();
		gear.AddComponent<BaseMaterialModifier>();
		SpecialHitPoints hitPoints = gear.AddComponent<SpecialHitPoints>();
		hitPoints._startinghealth = 40;
		hitPoints._dynamiteOnly = true;
		hitPoints.isLeftGear = left;
		hitPoints._gearDestroyAnimationObj = walker;
		hitPoints._onDeathParticleEffect = Effect("Gear explosion");
		// The wreck burns on, its fire dying down.
		hitPoints._afterDeathParticleEffect = Effect("Gear fire");
		hitPoints._afterDeathParticleEffect.AddComponent<ParticleAnimator>();
		hitPoints._afterDeathParticleEffect.AddComponent<ShrinkingFire>();
		destructible.Add(hitPoints);
		return gear;
	}

	static MachineRocketSmoke Rocket(GameObject mount)
	{
		GameObject rocket = Make("Rocket", mount, Vector3.zero);
		rocket.AddComponent<ParticleEmitter>();
		MachineRocketSmoke smoke = rocket.AddComponent<MachineRocketSmoke>();
		smoke._plane = GameObject.Find("Floor");
		return smoke;
	}

	// The player's root holds the controls and hit points; its mover child carries the body,
	// the movement, attacks, bow, hookshot and carrying, with the sensors below it.
	static GameObject PlayerPrefab()
	{
		GameObject player = Prefab("Player");
		GameObject mover = Make("Mover", player, Vector3.zero);
		mover.layer = 8;
		mover.transform.localRotation = Quaternion.Euler(0, 90, 0);
		Rigidbody body = mover.AddComponent<Rigidbody>();
		body.mass = 0.2f;
		body.useGravity = false;
		body.freezeRotation = true;
		CapsuleCollider capsule = mover.AddComponent<CapsuleCollider>();
		capsule.center = new Vector3(0, 1, 0);

		GameObject model = Make("Renderer", mover, Vector3.zero);
		SkinnedMeshRenderer skin = model.AddComponent<SkinnedMeshRenderer>();
		PlayerMaterialModifier materialModifier = model.AddComponent<PlayerMaterialModifier>();
		model.AddComponent<FullBodyGlower>();
		Hookshotable hookshotable = mover.AddComponent<Hookshotable>();
		hookshotable.myCanBeHitBy = Hookshotable.CanBeHitBy.UPGRADED_GRAB_PLAYERS;
		// A hooked teammate is pulled back, not carried.
		hookshotable.canBeCarried = false;
		GameObject center = Make("CenterMarker", mover, new Vector3(0, 1, 0));
		center.AddComponent<CenterMarker>();
		GameObject hand = Make("Hand", mover, new Vector3(0, 1, 0.5f));
		GameObject shoulders = Make("Shoulders", mover, new Vector3(0, 1.8f, 0));

		GameObject floorSensor = Make("FloorSensor", mover, Vector3.zero);
		floorSensor.layer = IgnoreRaycast;
		Box(floorSensor, Vector3.zero, new Vector3(0.8f, 0.3f, 0.8f), true);
		GameObject wallSensor = Make("WallSensor", mover, new Vector3(0, 1.2f, 0));
		wallSensor.layer = IgnoreRaycast;
		Box(wallSensor, Vector3.zero, new Vector3(1, 0.8f, 1.4f), true);
		GameObject climbSensor = Make("ClimbSensor", mover, new Vector3(0, 1.2f, 0));
		climbSensor.layer = IgnoreRaycast;
		Box(climbSensor, Vector3.zero, new Vector3(1, 1, 1.6f), true);
		// The teeter sensor's half-unit ray, ahead of the feet, reaches 0.2 below them.
		GameObject teeterSensor = Make("TeeterSensor", mover, new Vector3(0, 0.3f, 0.6f));
		teeterSensor.layer = IgnoreRaycast;
		teeterSensor.transform.localRotation = Quaternion.Euler(90, 0, 0);
		// The hammer's reach: raised over the head, each swing brings it down in front.
		GameObject attackVolume = Make("AttackVolume", mover, new Vector3(0, 2.8f, 0.3f));
		attackVolume.layer = IgnoreRaycast;
		Box(attackVolume, Vector3.zero, new Vector3(1, 1.5f, 1.5f), true);
		GameObject carryTrigger = Make("CarryTrigger", mover, new Vector3(0, 2.5f, 0));
		carryTrigger.layer = IgnoreRaycast;
		Box(carryTrigger, Vector3.zero, Vector3.one, true);

		Mover moverScript = mover.AddComponent<Mover>();
		moverScript._cogBone = center.transform;
		moverScript._floorSensor = floorSensor.AddComponent<FloorSensor>();
		moverScript._wallSensor = wallSensor.AddComponent<WallSensor>();
		moverScript._climbSensor = climbSensor.AddComponent<WallSensor>();
		moverScript._teeterSensor = teeterSensor.AddComponent<TeeterSensor>();
		attackVolume.AddComponent<AttackTriggerVolume>();
		mover.AddComponent<PlayerMovement>();
		Swing(attackVolume, mover.AddComponent<Animation>(), new Vector3(0, 1, 1), 0.2f, PlayerAnimations._melee1AttackAnimationName,
			PlayerAnimations._melee2AttackAnimationName, PlayerAnimations._meleeChargeSwingAnimationName);
		PlayerAnimations animations = mover.AddComponent<PlayerAnimations>();
		AudioSource audio = mover.AddComponent<AudioSource>();

		PlayerAttack attack = mover.AddComponent<PlayerAttack>();
		attack._playerCenter = center.GetComponent<CenterMarker>();
		attack._quickAttackDamage = 20;
		attack._cooldownTimeQuickAttack = 0.3f;
		attack._maxNumStrikes = 3;
		attack._continueComboStrikeTime = 0.3f;
		attack._stopComboStrikeTime = 0.6f;
		attack._timeBeforeCharging = 0.3f;
		attack._chargeTime = 1;
		attack._cooldownTimeChargeAttack = 0.5f;
		attack._minChargeDamage = 20;
		attack._maxChargeDamage = 60;
		attack._enemyForceMultiplier = 1;
		attack._chargeBarWidth = 40;
		attack._chargeBarHeight = 6;
		attack._groundPoundDamage = 30;
		attack._gpBaseAttackDist = 2;
		attack._jumpOnEnemyDamageDealt = 10;
		attack._jumpOnEnemyDamageTaken = 5;
		attack._cooldownTimeGroundPound = 0.5f;
		attack._inAirTimeBeforeGroundPound = 0.2f;
		attack._minChargeForce = 200;
		attack._maxChargeForce = 600;
		attack.blockAttackMovementVector = new Vector3(1, 0.5f, 0);
		attack._gpUpgrFullDamageRadius = 2;
		attack._gpUpgrMinDamageRadius = 4;
		attack._gpUpgrMaxDamage = 40;
		attack._gpUpgrMinDamage = 10;
		attack._gpUpgrExplosionEffect = Effect("Ground pound explosion");
		// The strong attacks finish a dazed enemy.
		attack._chargeAttackKillsEnemies = attack._groundPoundKillsEnemies = true;

		Bow bow = mover.AddComponent<Bow>();
		bow._ammoPrefab = DynamitePrefab();
		bow._startLocation = hand.transform;
		bow._bowChargeMaterial = new Material((Shader)null);
		Hookshot hookshot = mover.AddComponent<Hookshot>();
		hookshot.lineMaterial = new Material((Shader)null);
		hookshot.handLocation = hand.transform;
		hookshot.aimCenter = center.transform;
		hookshot.hookshotEnd = Prefab("Hookshot end");
		hookshot.hookshotEnd.AddComponent<MeshRenderer>();
		Box(hookshot.hookshotEnd, Vector3.zero, new Vector3(0.3f, 0.3f, 0.3f), true);
		hookshot.hookshotEnd.AddComponent<HookshotCollisionManager>();
		hookshot._hookshotFireEffect = Effect("Hookshot fire");

		PlayerCarryManager carry = mover.AddComponent<PlayerCarryManager>();
		carry._playerCarryTrigger = carryTrigger.AddComponent<PlayerCarryTrigger>();
		carry._playerShoulders = shoulders.transform;
		carry.offsetFromShoulders = new Vector3(0, 0.7f, 0);
		carry._playerAnimations = animations;
		carry._movement = mover.GetComponent<PlayerMovement>();
		carry._mover = moverScript;
		carry._audioSource = audio;
		mover.AddComponent<SpecialAttack>().explosionEffect = Effect("Special attack explosion");
		mover.AddComponent<Defend>();
		mover.AddComponent<PlayerParticles>()._dustCloudEffect = Effect("Dust cloud");
		PlayerName label = mover.AddComponent<PlayerName>();
		label._textPrefab = TextPrefab("Player name");
		label._displayTime = 3;
		label._fadeTime = 0.5f;

		// On the mover, so it stays with the body.
		GameObject deathTrigger = Make("DeathTrigger", mover, new Vector3(0, 1, 0));
		Box(deathTrigger, Vector3.zero, new Vector3(2, 2, 2), true);
		deathTrigger.AddComponent<DeathTrigger>();

		PlayerControls controls = player.AddComponent<PlayerControls>();
		controls._animations = animations;
		controls._deathTrigger = deathTrigger;
		controls._skinnedMeshRenderer = skin;
		PlayerHitPoints hitPoints = player.AddComponent<PlayerHitPoints>();
		hitPoints._materialModifier = materialModifier;
		hitPoints._healthRegenDelay = 3;
		hitPoints._healthRegenRate = 5;
		hitPoints._invulnerabilityTime = 0.5f;
		hitPoints._arrowImage = new Texture2D(32, 32);
		hitPoints._reviveImages = new List<Texture2D> { new Texture2D(32, 32), new Texture2D(32, 32) };
		hitPoints._startinghealth = 100;
		HealthBar healthBar = Make("HealthBar", player, Vector3.zero).AddComponent<HealthBar>();
		healthBar._regenColor = Color.green;
		healthBar._regenHealthColorFlashRate = 6;
		hitPoints._healthBar = healthBar;
		Make("XPBar", player, Vector3.zero).AddComponent<XPBar>()._verticalOffsetFromPlayerInWorldSpace = 2.5f;
		player.AddComponent<ActionManager>();
		// The melee rank scales the hammer.
		player.AddComponent<BoneScale>()._objectsToScale = new List<Transform> { Make("Hammer", hand, Vector3.zero).transform };
		return player;
	}

	//-----------------------------------------------------------------------------------------
	// the level's blocks and buildings
	//-----------------------------------------------------------------------------------------
	public static GameObject _blockPrefab, _generatorPrefab, _turretPrefab, _peonPrefab;

	// A block: a unit cube on the block layer with its model first (a hit shakes it), a glow, and
	// the four edge sensors in the order up, right, down, left, each turned to face out.
	static GameObject BlockPrefab(string name)
	{
		GameObject block = Prefab(name);
		block.layer = 9;
		block.AddComponent<Rigidbody>().freezeRotation = true;
		block.AddComponent<TwoD>();
		Box(block, Vector3.zero, Vector3.one, false);
		Make("Model", block, Vector3.zero).AddComponent<MeshRenderer>();
		GameObject glow = Make("Glow", block, Vector3.zero);
		glow.AddComponent<MeshRenderer>();
		glow.AddComponent<Glower>();
		Vector3[] sides = { Vector3.up, Vector3.right, Vector3.down, Vector3.left };
		for (int i = 0; i < 4; i++)
		{
			GameObject sensor = Make("Sensor " + i, block, sides[i] * 0.55f);
			sensor.layer = IgnoreRaycast;
			sensor.transform.localRotation = Quaternion.Euler(0, 0, -90 * i);
			Box(sensor, Vector3.zero, new Vector3(0.5f, 0.2f, 0.5f), true);
			sensor.AddComponent<MeshRenderer>();
			sensor.AddComponent<BlockSensor>();
		}
		block.AddComponent<Block>();
		block.AddComponent<BlockHitPoints>()._startinghealth = 100;
		block.AddComponent<Hookshotable>().myCanBeHitBy = Hookshotable.CanBeHitBy.ALL_HOOKSHOTS;
		return block;
	}

	static void MakeBlockPrefabs()
	{
		_blockPrefab = BlockPrefab("Block");

		_generatorPrefab = BlockPrefab("Generator block");
		Generator generator = _generatorPrefab.AddComponent<Generator>();
		generator._healthRegenDelay = 2;
		generator._healthRegenPerLevel = new float[] { 0, 10, 5, 2 };
		GeneratorBlockAnimations propellor = _generatorPrefab.AddComponent<GeneratorBlockAnimations>();
		propellor._propellor = Make("Propellor", _generatorPrefab, new Vector3(0, 0, -0.5f)).transform;
		propellor._minRotationsPerSecond = 0.5f;
		propellor._maxRotationsPerSecond = 1;

		_turretPrefab = BlockPrefab("Turret block");
		GameObject cannon = Make("Turret", _turretPrefab, Vector3.zero);
		Make("Shot Spawner", cannon, new Vector3(0, 0.8f, 0));
		cannon.AddComponent<AudioSource>();
		Turret turret = cannon.AddComponent<Turret>();
		turret._isOwnedByPlayer = true;
		turret._turretFireEffect = Effect("Turret fire");
		GameObject shell = Prefab("Cannon ball");
		Box(shell, Vector3.zero, new Vector3(0.4f, 0.4f, 0.4f), true);
		CannonBall cannonBall = shell.AddComponent<CannonBall>();
		cannonBall._damage = 20;
		cannonBall._speed = 1;
		turret._shotType = shell;
	}

	static Block PlaceBlock(GameObject prefab, Vector3 position)
	{
		return ((GameObject)Object.Instantiate(prefab, position, Quaternion.identity)).GetComponent<Block>();
	}

	// Players and blocks stand on the floor (a wall, which floor blocks ignore); set in it, a
	// joint's length apart and a joint's length below a block on the floor, is the row of surface
	// floor blocks that anchors towers to the ground. Two walls close the ends; there is a small
	// tower of two plain blocks and a turret block (a generator is first met when an enemy drops
	// one, so its first sighting never comes with the turret's), a zone for a tower, a catwalk, a
	// one-way wall, a forcefield by the exit, a blocking volume and a peon barrier over
	// the enemy spawner.
	static void Buildings()
	{
		for (int i = 0; i <= 50; i++)
		{
			Block floorBlock = PlaceBlock(_blockPrefab, new Vector3(-27.5f + 1.1f * i, -0.6f, 0));
			floorBlock.name = "Floor block " + i;
			floorBlock._floor = true;
			floorBlock._surfaceFloor = true;
		}
		Cube("Left wall", new Vector3(-28.6f, 5, 0), new Vector3(1, 12, 4), false).AddComponent<Wall>();
		Cube("Right wall", new Vector3(28.6f, 5, 0), new Vector3(1, 12, 4), false).AddComponent<Wall>();

		// On the floor over floor blocks 30 and 31 (x 5.5 and 6.6), with a turret on the first.
		PlaceBlock(_blockPrefab, new Vector3(5.5f, 0.5f, 0));
		PlaceBlock(_blockPrefab, new Vector3(6.6f, 0.5f, 0));
		PlaceBlock(_turretPrefab, new Vector3(5.5f, 1.6f, 0));

		GameObject zone = Cube("Tower zone", new Vector3(0, 3, 0), new Vector3(4, 6, 4), true);
		zone.AddComponent<TriggerVolumeBlock>();

		GameObject catwalk = Make("Catwalk", null, new Vector3(-12, 4, 0));
		GameObject walk = Make("Walk", catwalk, Vector3.zero);
		walk.transform.localScale = new Vector3(6, 0.3f, 4);
		Box(walk, Vector3.zero, Vector3.one, false);
		walk.AddComponent<Catwalk>();
		GameObject below = Make("Below", catwalk, new Vector3(0, -0.6f, 0));
		below.transform.localScale = new Vector3(6, 0.9f, 4);
		Box(below, Vector3.zero, Vector3.one, true);
		below.AddComponent<CatwalkBelow>();

		GameObject oneWay = Make("One-way wall", null, new Vector3(-20, 1.5f, 0));
		// Its up points left: what comes from the right passes, what comes from the left is stopped.
		GameObject wall = Make("Wall", oneWay, Vector3.zero);
		wall.transform.localScale = new Vector3(3, 0.3f, 4);
		wall.transform.localRotation = Quaternion.Euler(0, 0, 90);
		Box(wall, Vector3.zero, Vector3.one, false);
		wall.AddComponent<OneWayWall>();
		GameObject outside = Make("Outside", oneWay, new Vector3(0.6f, 0, 0));
		outside.transform.localScale = new Vector3(0.9f, 3, 4);
		Box(outside, Vector3.zero, Vector3.one, true);
		outside.AddComponent<OneWayWallOutside>();

		// A forcefield keeps blocks, and players carrying them, out of the way to the exit.
		Cube("Forcefield", new Vector3(27.5f, 1.5f, 0), new Vector3(3, 5, 4), true).AddComponent<BlockForcefield>();

		BlockingVolume blocking = Cube("Blocking volume", new Vector3(-24, 3, 0), new Vector3(1, 6, 4), false).AddComponent<BlockingVolume>();
		blocking._collideWithEnemies = true;
		blocking._killBlocks = true;
		blocking._killPlayerProjectiles = true;

		Cube("Peon barrier", new Vector3(20, 4, 0), new Vector3(3, 1, 4), false).AddComponent<PeonBarrier>();
	}

	//-----------------------------------------------------------------------------------------
	// what players meet in the level
	//-----------------------------------------------------------------------------------------
	static NPCDialogue Dialogue(string name, string tooltip, int experience, params string[] pages)
	{
		NPCDialogue dialogue = Prefab(name).AddComponent<NPCDialogue>();
		dialogue._portraitTexture = new Texture2D(128, 128);
		dialogue._boxTexture = new Texture2D(512, 128);
		dialogue._portraitWidth = 128;
		dialogue._portraitPosition = new Vector2(0.05f, 0.95f);
		dialogue._stringList = new List<string>(pages);
		dialogue._textPrefab = TextPrefab(name + " text");
		dialogue._tooltipText = tooltip;
		dialogue._experienceToAward = experience;
		return dialogue;
	}

	// A block wall to climb, loose blocks, the dynamite and hookshot pickups near the start (both
	// are locked until picked up), an NPC, a kill volume at the far left and a trap volume that
	// keeps players within the level.
	static void PlayerThings(List<Phase> phases)
	{
		for (int i = 0; i < 3; i++)
			PlaceBlock(_blockPrefab, new Vector3(-6.6f, 0.5f + 1.1f * i, 0));
		PlaceBlock(_blockPrefab, new Vector3(3.3f, 0.5f, 0));
		PlaceBlock(_blockPrefab, new Vector3(12.1f, 0.5f, 0));

		Cube("Dynamite pickup", new Vector3(1, 1, 0), new Vector3(0.8f, 0.8f, 0.8f), true).AddComponent<UnlockDynamite>()._dialogue =
			Dialogue("Dynamite dialogue", "", 0, "Hold B to throw dynamite.");
		Cube("Hookshot pickup", new Vector3(-3, 1, 0), new Vector3(0.8f, 0.8f, 0.8f), true).AddComponent<UnlockHookshot>()._dialogue =
			Dialogue("Hookshot dialogue", "", 0, "Aim with the right stick and let go to hook.");

		GameObject npcObject = Cube("NPC", new Vector3(9, 1, 0), new Vector3(3, 2, 2), true);
		npcObject.AddComponent<Animation>();
		NPC npc = npcObject.AddComponent<NPC>();
		npc._dialogueList = new List<NPCDialogue> { Dialogue("NPC dialogue", "Build towers to hold them off", 20, "The goblins are coming!", "Stack blocks to stop them.") };
		// After talking, the NPC walks on to its next stop.
		npc._destinationList = new List<Transform> { Make("NPC stop", null, new Vector3(15, 1, 0)).transform };
		npc._worldTextPrefab = TextPrefab("NPC help text");

		GameObject killVolume = Cube("Kill volume", new Vector3(-26.5f, 1.5f, 0), new Vector3(2, 3, 4), true);
		// Enemies' probes look for it.
		killVolume.layer = 0;
		KillVolume kill = killVolume.AddComponent<KillVolume>();
		kill._shouldAffectPlayers = kill._shouldAffectEnemies = kill._shouldAffectBlocks = true;
		kill._deathLocation = new Vector3(-26.5f, 0.5f, 0);
		foreach (Phase phase in phases)
			phase._killVolumes.Add(killVolume);

		GameObject trap = Cube("Trap volume", new Vector3(0, 6, 0), new Vector3(57, 16, 4), true);
		trap.AddComponent<TrapVolume>();
		Make("ResolutionVolume", trap, Vector3.zero);
		foreach (Phase phase in phases)
			phase._trapVolumes.Add(trap);
	}

	static Dynamite DynamitePrefab()
	{
		GameObject dynamite = Prefab("Dynamite");
		dynamite.AddComponent<Rigidbody>().useGravity = false;
		Box(dynamite, Vector3.zero, new Vector3(0.4f, 0.4f, 0.4f), true);
		dynamite.AddComponent<MeshRenderer>();
		Dynamite script = dynamite.AddComponent<Dynamite>();
		script._damage = 20;
		script._gravity = 20;
		script._minAOEDamage = 5;
		script._maxAOEDamage = 30;
		script._canKillEnemies = true;
		// Dynamite lies as a mine until something sets it off.
		script._killAfterLifetime = false;
		return script;
	}

	//-----------------------------------------------------------------------------------------
	// scene 3: a test scene
	//-----------------------------------------------------------------------------------------
	// The tutorial level with the team's debug tools: a peon that shows its health every four
	// seconds, blocks dropped at random and blocks kept at three, markers that bob and are added
	// or taken with the stick buttons, a log of player 1's controls, an object for the remote
	// control's movement messages (the remote's stand-in sends them from player 1's controls), and
	// a block spawner that holds still with its buttons on screen.
	static void TestScene()
	{
		Level(true);
		DebugSpawner peons = Make("Debug peons", null, new Vector3(15, 1, 0)).AddComponent<DebugSpawner>();
		peons._spawnPrefab = PeonPrefab("Debug peon", true);
		peons._delay = 4;
		BlockSpawner drops = Make("Block drops", null, Vector3.zero).AddComponent<BlockSpawner>();
		drops._randomlyJump = true;
		drops._randomBounds = Cube("Drop area", new Vector3(0, 10, 0), new Vector3(20, 2, 1), true).transform;
		drops._blockPrefab = _blockPrefab;
		drops._spawnFrameWait = 120;
		BlockSpawner buttons = Make("Block buttons", null, new Vector3(4, 8, 0)).AddComponent<BlockSpawner>();
		buttons._randomBounds = drops._randomBounds;
		buttons._blockPrefab = _blockPrefab;
		buttons._spawnFrameWait = 120;
		AutoSpawner kept = Make("Kept blocks", null, new Vector3(-10, 3, 0)).AddComponent<AutoSpawner>();
		kept.gameObject.AddComponent<MeshRenderer>();
		kept._prefab = _blockPrefab;
		TestSpawner markers = Make("Markers", null, Vector3.zero).AddComponent<TestSpawner>();
		markers.spawnObject = Decor("Marker", new Vector3(0.3f, 0.3f, 0.3f));
		markers.numToSpawn = markers.numPerRow = 4;
		markers.distanceBetweenObjectsHoriz = markers.distanceBetweenObjectsVert = 1.5f;
		markers.startSpawnLocation = new Vector3(-8, 8, 2);
		markers.createButton = "1LStickButton";
		markers.destroyButton = "1RStickButton";
		Make("Controls log", null, Vector3.zero).AddComponent<TestControls>();
		GameObject remote = Make("Remote player", null, Vector3.zero);
		remote.AddComponent<TestPlayerMovement>();
		remote.AddComponent<RemoteControl>();
	}

	//-----------------------------------------------------------------------------------------
	// the enemies
	//-----------------------------------------------------------------------------------------
	public static GameObject _explodingPeonPrefab, _cannonEnemyPrefab, _turretPeonPrefab, _gyrocopterPrefab, _enemyShellPrefab;

	// An enemy on the enemy layer: a light rigidbody its mover pushes (kinematic for a flyer), its
	// box, a model with its animation and glow, a centre marker, the whole-body trigger that peons
	// climb, hit effects, sensors, hit points and the blocks it drops by their weights.
	static T EnemyPrefab<T>(string name, float height, int health, bool flies) where T : Enemy
	{
		GameObject enemy = Prefab(name);
		enemy.layer = 11;
		Rigidbody body = enemy.AddComponent<Rigidbody>();
		body.mass = 0.2f;
		body.useGravity = false;
		body.isKinematic = flies;
		body.freezeRotation = true;
		Box(enemy, new Vector3(0, height / 2, 0), new Vector3(1, height, 1), false);
		enemy.AddComponent<AudioSource>();

		GameObject pivot = Make("Pivot", enemy, Vector3.zero);
		GameObject model = Make("Model", pivot, Vector3.zero);
		model.AddComponent<Animation>();
		model.AddComponent<SkinnedMeshRenderer>();
		model.AddComponent<FullBodyGlower>();
		Make("Shadow", pivot, Vector3.zero).AddComponent<MeshRenderer>();
		GameObject center = Make("CenterMarker", enemy, new Vector3(0, height / 2, 0));
		center.AddComponent<CenterMarker>();
		GameObject hitEffects = Make("HitEffects", enemy, new Vector3(0, height / 2, 0));
		hitEffects.layer = IgnoreRaycast;
		Box(hitEffects, Vector3.zero, new Vector3(1, height, 1), true);
		EnemyHitEffects effects = hitEffects.AddComponent<EnemyHitEffects>();
		effects._hitByBlockEffect = Effect("Hit by block");
		effects._hitByProjectileEffect = Effect("Hit by projectile");
		if (!flies)
		{
			GameObject trigger = Make("PeonTrigger", enemy, new Vector3(0, height / 2, 0));
			trigger.layer = ProbeOnlyLayer;
			Box(trigger, Vector3.zero, new Vector3(1, height, 1), true);
			trigger.AddComponent<PeonTrigger>();
			GameObject floorSensor = Make("FloorSensor", enemy, Vector3.zero);
			floorSensor.layer = IgnoreRaycast;
			Box(floorSensor, Vector3.zero, new Vector3(0.8f, 0.3f, 0.8f), true);
			floorSensor.AddComponent<FloorSensor>();
			GameObject wallSensor = Make("WallSensor", enemy, new Vector3(0, height / 2, 0));
			wallSensor.layer = IgnoreRaycast;
			Box(wallSensor, Vector3.zero, new Vector3(1.4f, 0.8f, 1), true);
			wallSensor.AddComponent<WallSensor>();
		}

		T script = enemy.AddComponent<T>();
		script._model = model;
		script._center = center;
		script._spawnObjects = new GameObject[] { _blockPrefab, _generatorPrefab, _turretPrefab };
		script._percentageChances = new int[] { 70, 15, 15 };
		script._deathParticleEffect = Effect(name + " death");
		enemy.AddComponent<Hookshotable>();
		if (!flies)
			enemy.AddComponent<PeonMover>();
		enemy.AddComponent<EnemyHitPoints>()._startinghealth = health;
		enemy.AddComponent<RegisterWithAIDirector>();
		return script;
	}

	// A peon walks toward the farther peon target, climbs its fellows and attacks what is in its
	// way.
	// A peon; in debug mode it shows its health over its head.
	static GameObject PeonPrefab(string name, bool debug)
	{
		Peon peon = EnemyPrefab<Peon>(name, 1.5f, 40, false);
		PeonAttack(peon);
		peon.DEBUG = debug;
		Make("Health", peon.gameObject, new Vector3(0, 2, 0)).AddComponent<TextMesh>();
		peon.gameObject.AddComponent<DisplayHealth>();
		return peon.gameObject;
	}

	static void Swing(GameObject moving, Animation animation, Vector3 to, float duration, params string[] clips)
	{
		ClipCurve curve = moving.AddComponent<ClipCurve>();
		curve._animation = animation;
		curve._to = to;
		curve._duration = duration;
		curve._clips = clips;
	}

	// The peon's club: raised high over its head, its hit clips swing it down in front of the peon.
	// A hit deals damage to what the club meets 0.3 to 0.5 s into the swing: it meets a player
	// and then a block's height in that time.
	static void PeonAttack(Peon peon)
	{
		GameObject attack = Make("AttackTrigger", peon._model.transform.parent.gameObject, new Vector3(0, 5, 0.5f));
		attack.layer = IgnoreRaycast;
		Box(attack, Vector3.zero, Vector3.one, true);
		Swing(attack, peon._model.GetComponent<Animation>(), new Vector3(0, 0.75f, 1.2f), 0.55f, "hit", "crouch_hit");
		attack.AddComponent<EnemyAttackTriggerVolume>();
		peon._myTrigger = peon.GetComponentInChildren<PeonTrigger>();
		peon.gameObject.AddComponent<PeonAnimationManager>();
	}

	static GameObject ExplodingPeonPrefab()
	{
		ExplodingPeon peon = EnemyPrefab<ExplodingPeon>("Exploding peon", 1.5f, 30, false);
		PeonAttack(peon);
		peon._explosionEffect = Effect("Peon explosion");
		peon._explosionMinRadius = 1.5f;
		peon._explosionMaxRadius = 3;
		return peon.gameObject;
	}

	// An enemy's cannon: not the players', so it fires only the way it faces.
	static Turret EnemyTurret(GameObject enemy, Vector3 position)
	{
		GameObject cannon = Make("Turret", enemy, position);
		Make("Shot Spawner", cannon, new Vector3(0, 0.8f, 0));
		cannon.AddComponent<AudioSource>();
		Turret turret = cannon.AddComponent<Turret>();
		turret._turretFireEffect = Effect("Enemy turret fire");
		turret._shotType = _enemyShellPrefab;
		turret._cooldownTime = 2;
		return turret;
	}

	static GameObject CannonEnemyPrefab()
	{
		CannonEnemy cannon = EnemyPrefab<CannonEnemy>("Cannon enemy", 2, 80, false);
		cannon._turret = EnemyTurret(cannon.gameObject, new Vector3(0, 2.2f, 0));
		cannon._speed = 3;
		cannon.DEBUG = false;
		cannon.gameObject.AddComponent<CannonEnemyAnimationManager>()._animation = cannon._model.GetComponent<Animation>();
		return cannon.gameObject;
	}

	static GameObject TurretPeonPrefab()
	{
		TurretPeon peon = EnemyPrefab<TurretPeon>("Turret peon", 1.5f, 60, false);
		EnemyTurret(peon.gameObject, new Vector3(-1.6f, 1.2f, 0));
		peon._animation = peon._model.GetComponent<Animation>();
		peon._model.AddComponent<TurretPeonAnimations>();
		peon.GetComponent<PeonMover>()._shouldUpdate = true;
		return peon.gameObject;
	}

	// A gyrocopter flies in its lane with a sensor ahead and one beside it, and drops bombs.
	static GameObject GyrocopterPrefab()
	{
		Gyrocopter gyro = EnemyPrefab<Gyrocopter>("Gyrocopter", 1, 40, true);
		gyro._model.AddComponent<GyrocopterAnimations>();
		GameObject ahead = Make("Forward sensor", gyro.gameObject, new Vector3(1.5f, 0.5f, 0));
		ahead.layer = IgnoreRaycast;
		Box(ahead, Vector3.zero, new Vector3(1, 1, 1), true);
		gyro._forwardTrigger = ahead.AddComponent<GyrocopterSensor>();
		GameObject beside = Make("Z sensor", gyro.gameObject, new Vector3(0, 0.5f, 2));
		beside.layer = IgnoreRaycast;
		Box(beside, Vector3.zero, new Vector3(1.5f, 1, 1), true);
		gyro._zTrigger = beside.AddComponent<GyrocopterSensor>();
		GameObject bomb = Prefab("Gyrocopter bomb");
		Box(bomb, Vector3.zero, new Vector3(0.4f, 0.4f, 0.4f), true);
		Projectile projectile = bomb.AddComponent<Projectile>();
		projectile._gravity = 9.81f;
		gyro._shotType = bomb;
		gyro._speed = 3;
		return gyro.gameObject;
	}

	static void MakeEnemyPrefabs()
	{
		_enemyShellPrefab = Prefab("Enemy cannon ball");
		Box(_enemyShellPrefab, Vector3.zero, new Vector3(0.4f, 0.4f, 0.4f), true);
		CannonBall shell = _enemyShellPrefab.AddComponent<CannonBall>();
		shell._damage = 10;
		shell._speed = 1;
		_peonPrefab = PeonPrefab("Peon", false);
		_explodingPeonPrefab = ExplodingPeonPrefab();
		_cannonEnemyPrefab = CannonEnemyPrefab();
		_turretPeonPrefab = TurretPeonPrefab();
		_gyrocopterPrefab = GyrocopterPrefab();
	}
}

/// <summary>
/// What a clip's curves do to one transform, played as Unity plays them, before LateUpdate: while
/// one of the clips plays, the transform moves from where it rests to _to over the clip's first
/// _duration seconds.
/// </summary>
public class ClipCurve : MonoBehaviour
{
	public Animation _animation;
	public string[] _clips;
	public Vector3 _to;
	public float _duration;
	Vector3 _rest;

	void Awake()
	{
		_rest = transform.localPosition;
	}

	void Update()
	{
		foreach (string clip in _clips)
			if (_animation.IsPlaying(clip))
			{
				AnimationState state = _animation[clip];
				transform.localPosition = _rest + (_to - _rest) * Mathf.Min(state.normalizedTime * state.length / _duration, 1);
				return;
			}
		transform.localPosition = _rest;
	}
}
