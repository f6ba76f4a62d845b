// Plays the engine's part for the game scripts: builds the menu (1) and level (2) scenes with
// the values the Inspector would hold, runs the frames and delivers the commands typed on input.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Program {
	public static void Main(string[] args) {
		// The optional first argument picks the scene to open, 1 for the menu and 2 for the level;
		// a value that is not an integer throws before the loop starts.
		Start(args.Length > 0 ? int.Parse(args[0]) : 1);
		string line;
		// Reads commands until input ends or until a script calls Application.Quit, which sets
		// Engine.quit.
		while (!Engine.quit && (line = Console.ReadLine()) != null) {
			try {
				Run(line);
			} catch (Exception e) {
				// Script messages are invoked by reflection, which wraps their exceptions, so the
				// inner message is the one printed; a bad command also lands here and the loop
				// goes on.
				Console.WriteLine((e.InnerException ?? e).Message);
			}
		}
	}

	public static void Start(int scene) {
		Engine.scenes[1] = Menu;
		Engine.scenes[2] = Level;
		Engine.Load(scene);
		// One frame right after loading runs each active script's Awake and Start, so the scene is
		// set up before the first command arrives.
		Engine.Frame();
	}

	// Runs one command, then one frame.
	public static void Run(string line) {
		// Runs of spaces are dropped, so w holds only words; an empty line leaves w empty and
		// throws, which Main reports.
		var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (w[0] == "key") {
			Engine.Press(Enum.Parse<KeyCode>(w[1]));
		} else if (w[0] == "wait") {
			// Run ends with a frame of its own, so this loop runs one fewer: wait 0.1 at 0.02 s a
			// frame rounds to 5 frames, 4 here and 1 below, and wait 0 still runs one.
			for (int i = (int)Math.Round(float.Parse(w[1]) / Engine.frameTime); i > 1; i--) Engine.Frame();
		} else if (w[0] == "move") {
			// Sets the world position of the first active object of that name.
			GameObject.Find(w[1]).transform.position = new Vector3(float.Parse(w[2]), float.Parse(w[3]), float.Parse(w[4]));
		} else if (w[0] == "shoot") {
			var from = GameObject.FindGameObjectWithTag("Player").transform.position;
			// The ray starts at the Player-tagged object and points at the named one, but it
			// reports the nearest collider on that line within 1000 units, which may be another
			// object.
			if (Physics.Raycast(from, GameObject.Find(w[1]).transform.position - from, out var hit, 1000)) {
				Console.WriteLine("hit " + hit.collider.gameObject.name);
				// Neither message requires a receiver, so an object without those methods is hit
				// without any log line.
				hit.collider.gameObject.SendMessage("Hit", hit, SendMessageOptions.DontRequireReceiver);
				hit.collider.gameObject.SendMessage("ApplyDamage", 20f, SendMessageOptions.DontRequireReceiver);
			}
		} else if (w[0] == "show") {
			Show();
		} else {
			// Any other line is object name, message name and at most one argument; the argument
			// stays a string until Engine.Call converts it to the parameter's type, and a missing
			// receiver is logged.
			GameObject.Find(w[0]).SendMessage(w[1], w.Length > 2 ? w[2] : null);
		}
		Engine.Frame();
	}

	/// <summary>
	/// Prints each object's name, active flag, position, playing clip, button state and its
	/// scripts' simple fields, then the lines drawn; Show runs before the command's frame, so these
	/// are the lines of the previous frame.
	/// </summary>
	static void Show() {
		foreach (var o in Engine.objects) {
			var s = o.name + (o.activeSelf ? " active " : " inactive ") + o.transform.position;
			var clip = o.GetComponent<Animation>()?.playing;
			if (clip != null) s += " playing " + clip;
			if (o.GetComponent<Button>() is Button b) s += " interactable " + b.interactable;
			foreach (var m in o.GetComponents<MonoBehaviour>()) {
				// DeclaredOnly leaves out fields inherited from base classes, while static fields
				// are included.
				var fields = m.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly);
				// Only primitive and string fields are printed; arrays and object references are
				// skipped.
				s += " | " + m.GetType().Name + string.Concat(fields.Where(f => f.FieldType.IsPrimitive || f.FieldType == typeof(string)).Select(f => " " + f.Name + "=" + f.GetValue(m)));
			}
			Console.WriteLine(s);
		}
		foreach (var l in Engine.lines) Console.WriteLine("line " + l.start + " to " + l.end + " " + l.color);
	}

	static GameObject Make(string name, Vector3 position = default, GameObject parent = null, bool active = true) {
		var g = new GameObject(name);
		// The parent is set before the position because Transform stores the offset from its
		// parent, so the position passed in is a world position.
		g.transform.parent = parent?.transform;
		g.transform.position = position;
		// An inactive object hides its children too, since Find and the frame loop go by
		// activeInHierarchy.
		g.SetActive(active);
		return g;
	}

	// An Animation holding clips of these names, each a second long but the reload.
	static AnimationClip[] Clips(GameObject g, params string[] names) {
		var animation = g.AddComponent<Animation>();
		var clips = names.Select(n => new AnimationClip { name = n, length = n == "reload" ? 1.5f : 1 }).ToArray();
		foreach (var c in clips) animation.AddClip(c, c.name);
		return clips;
	}

	static Button[] Locked(GameObject panel) {
		// Ten buttons named after the panel, LevelPanel1Level1 to LevelPanel1Level10, all locked;
		// index 0 holds level 1.
		return Enumerable.Range(1, 10).Select(i => {
			var b = Make(panel.name + "Level" + i, parent: panel).AddComponent<Button>();
			b.interactable = false;
			return b;
		}).ToArray();
	}

	static void Menu() {
		var menu = Make("Menu").AddComponent<MainMenu>();
		// All six panels start hidden.
		menu.mainmenu = Make("mainmenu", active: false);
		menu.ModePanel = Make("ModePanel", active: false);
		menu.Loading = Make("Loading", active: false);
		menu.QuitPanel = Make("QuitPanel", active: false);
		menu.LevelPanel1 = Make("LevelPanel1", active: false);
		menu.LevelPanel2 = Make("LevelPanel2", active: false);
		menu.SoundOn = Make("SoundOn", parent: menu.mainmenu);
		menu.SoundOff = Make("SoundOff", parent: menu.mainmenu, active: false);
		menu.levelsunlock1 = Make("levelsunlock1", parent: menu.LevelPanel1);
		menu.levelsunlock2 = Make("levelsunlock2", parent: menu.LevelPanel2);
		menu.lockbuttons1 = Locked(menu.LevelPanel1);
		menu.lockbuttons2 = Locked(menu.LevelPanel2);

		var character = Make("MenuCharacter", new Vector3(0, 1, 0));
		character.tag = "enemyPat1";
		character.AddComponent<CharacterController>();
		var clips = Clips(character, "idle", "walk");
		var ai = character.AddComponent<MenuPlayerAI>();
		// The three slots stay null here; the waypoints exist only as objects point1 to point3 at
		// x 0, 4 and 8.
		ai.waypoint = new Transform[3];
		ai.idleAnim = clips[0];
		ai.walkAnim = clips[1];
		ai.pauseDuration = 1;
		for (int i = 0; i < 3; i++) Make("point" + (i + 1), new Vector3(4 * i, 0, 0));
	}

	static void Level() {
		// PlayerTarget hangs under Soldier under PlayerSoldier, both at the origin, so its world
		// position is (8, 1, 40).
		var target = Make("PlayerTarget", new Vector3(8, 1, 40), Make("Soldier", parent: Make("PlayerSoldier")));
		target.tag = "Player";
		// Layer 8 is the bit that playerLayer sets below.
		target.layer = 8;
		target.AddComponent<Collider>();

		var enemy = Make("Enemy");
		enemy.tag = "enemyPat1";
		enemy.AddComponent<CharacterController>();
		var clips = Clips(enemy, "idle", "walk", "run", "attack", "reload", "hit", "death");
		enemy.AddComponent<AudioSource>();
		var ai = enemy.AddComponent<playerAI>();
		ai.waypoint = new Transform[5];
		ai.idleAnim = clips[0];
		ai.walkAnim = clips[1];
		ai.runAnim = clips[2];
		ai.attackAnim = clips[3];
		ai.reloadAnim = clips[4];
		ai.hitAnim = clips[5];
		ai.deathAnim = clips[6];
		// PosGo sits 1.5 above the enemy and moves with it as its child.
		ai.PosGo = Make("PosGo", new Vector3(0, 1.5f, 0), enemy).transform;
		ai.playerLayer = 1 << 8;
		ai.muzleFlash = Make("muzleFlash", active: false);
		ai.blood = Make("blood", active: false);
		ai.ragdoll = Make("ragdoll", active: false);
		ai.pauseDuration = 1;
		ai.RunSpeed = 6;
		// Five waypoints along x at 0, 4, 8, 12 and 16.
		for (int i = 0; i < 5; i++) Make("point" + (i + 1), new Vector3(4 * i, 0, 0));

		var soldier = Make("AimingSoldier", new Vector3(8, 0, 60));
		soldier.AddComponent<Collider>();
		Clips(soldier, "Fire_squat");
		soldier.AddComponent<EnemyAI>();
		var bone = soldier;
		// Builds a chain of ten nested objects, each 0.15 above its parent, so the last one,
		// posGo, ends at (8, 1.5, 60).
		foreach (var name in "Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/Bip01 R Clavicle/Bip01 R UpperArm/Bip01 R Forearm/Bip01 R Hand/m_16/posGo".Split('/'))
			bone = Make(name, bone.transform.position + new Vector3(0, 0.15f, 0), bone);

		var dino = Make("Dino", new Vector3(-20, 0, -20));
		dino.AddComponent<NavMeshAgent>();
		Clips(dino, "IDLE", "Walking");
		// The dino starts on its first waypoint; the three points lie 10 apart, first along x,
		// then along z.
		dino.AddComponent<DinoAI>().patrolWayPoints = new[] { Make("dinoPoint1", new Vector3(-20, 0, -20)), Make("dinoPoint2", new Vector3(-30, 0, -20)), Make("dinoPoint3", new Vector3(-30, 0, -30)) };

		Make("SpawnerManager").AddComponent<SpawnerManager>();
	}
}
