/*
 * Tests the example game's scripts by loading the menu or level scene through Program.Start and
 * feeding it the same commands a user types through Program.Run, then checking objects, stored
 * prefs and printed output. SceneTest resets the static state that survives between tests, gives
 * each test an empty PlayerPrefs file of its own and captures the console so logged lines can be
 * asserted. Route turns a stretch of frames into a short string of waypoints and clips, which the
 * patrol tests compare whole. Tests run one at a time because the engine, clock, game flags and
 * console are all static.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test loads a scene of the example and drives it with the commands a user types.
public abstract class SceneTest {
	/// <summary>
	/// xUnit makes a new instance per test, so each test reads only its own output.
	/// </summary>
	readonly StringWriter output = new StringWriter();

	protected void Start(int scene, string prefs = "") {
		// A fresh file per test keeps stored values from leaking between tests; the prefs text
		// becomes its content, one key=value per line.
		var file = Path.GetTempFileName();
		File.WriteAllText(file, prefs);
		Environment.SetEnvironmentVariable("PLAYERPREFS", file);
		// These statics outlive a scene load, so the previous test could leave them set.
		SpawnerManager.ATTACK = SpawnerManager.GAMEOVER = false;
		AudioListener.pause = Engine.quit = false;
		// AdsManager prints the banner only once per instance, so each test needs a new one.
		AdsManager.Instance = new AdsManager();
		Console.SetOut(output);
		Program.Start(scene);
		// Unloading the last test's scene ran its enemies' OnDestroy, which counts kills.
		SpawnerManager.ENEMIES_KILLED = 0;
	}

	/// <summary>
	/// Every line printed since Start; the text ends in a newline, so the last element is empty.
	/// </summary>
	protected string[] Lines() { return output.ToString().Split(Environment.NewLine); }

	protected static void Run(params string[] commands) {
		foreach (var command in commands) Program.Run(command);
	}

	/// <summary>
	/// Unlike GameObject.Find this also finds inactive objects, which the hidden panels are.
	/// </summary>
	protected static GameObject Find(string name) { return Engine.objects.First(o => o.name == name); }

	/// <summary>
	/// Null when no clip is playing.
	/// </summary>
	protected static string Clip(string name) { return Find(name).GetComponent<Animation>().playing; }

	// Runs the frames of that many seconds and returns the route in whole seconds: the nearest
	// waypoint while the idle clip plays, else the clip playing.
	protected static string Route(string name, string points, float seconds) {
		var runs = new List<(string key, int frames)>();
		// 14 seconds at 0.02 s a frame is 700 frames.
		for (int i = 0; i < seconds / Engine.frameTime; i++) {
			Engine.Frame();
			var key = Clip(name);
			// ToLower lets the dino's IDLE count as idle too; a null clip stays null.
			if (key?.ToLower() == "idle")
				key = Engine.objects.Where(o => o.name.StartsWith(points)).OrderBy(o => Vector3.Distance(o.transform.position, Find(name).transform.position)).First().name;
			// Frames in a row with the same key add up to one run.
			if (runs.Count > 0 && runs[^1].key == key) runs[^1] = (key, runs[^1].frames + 1);
			else runs.Add((key, 1));
		}
		// A null key prints as nothing, so :7 means seven seconds with no clip; 50 frames round to
		// 1 second, and a run under half a second rounds to 0.
		return string.Join(" ", runs.Select(r => r.key + ":" + Math.Round(r.frames * Engine.frameTime)));
	}
}

public class MainMenuTests : SceneTest {
	static readonly string[] Panels = { "mainmenu", "ModePanel", "Loading", "QuitPanel", "LevelPanel1", "LevelPanel2" };

	/// <summary>
	/// Only a panel's own active flag counts, not its parent's.
	/// </summary>
	static string Shown() { return string.Join(" ", Panels.Where(p => Find(p).activeSelf)); }

	static MainMenu Menu() { return Find("Menu").GetComponent<MainMenu>(); }

	static int[] Prefs(params string[] keys) { return keys.Select(PlayerPrefs.GetInt).ToArray(); }

	[Theory]
	[InlineData(0, "mainmenu", 0)]
	[InlineData(1, "LevelPanel1", 0)]
	[InlineData(2, "LevelPanel2", 0)]
	[InlineData(3, "", 3)]
	public void OpenClearsTheSelectionAndShowsThePanelOfTheFinishedLevel(int finished, string panel, int after) {
		// Set to 0 first so the assert shows that opening the menu sets it back to 1.
		Time.timeScale = 0;
		// LevelFinished picks the panel: 0 the main menu, 1 and 2 their level panels, and 3 none,
		// which also leaves the value at 3 while the three selection keys are reset to 0.
		Start(1, "LEVELMode=2\nLevel1=3\nLevel2=4\nLevelFinished=" + finished);
		Assert.Equal(1, Time.timeScale);
		Assert.Equal(new[] { 0, 0, 0 }, Prefs("LEVELMode", "Level1", "Level2"));
		Assert.Contains("Ad: interstitial", Lines());
		Assert.Equal(panel, Shown());
		Assert.Equal(after, PlayerPrefs.GetInt("LevelFinished"));
	}

	[Fact]
	public void UnlockEnablesTheButtonsUpToTheCompletedLevel() {
		// 10 completed unlocks all ten buttons and is stored back as 9; 3 unlocks the first four
		// buttons, indices 0 to 3.
		Start(1, "levels1complete=10\nlevels2complete=3");
		Assert.All(Menu().lockbuttons1, b => Assert.True(b.interactable));
		Assert.Equal(9, PlayerPrefs.GetInt("levels1complete"));
		Assert.Equal(Enumerable.Range(0, 10).Select(i => i < 4), Menu().lockbuttons2.Select(b => b.interactable));
	}

	[Fact]
	public void CanvasButtonsMoveBetweenThePanels() {
		Start(1);
		// Each button leads to the panel paired with it; an unknown name leaves the quit panel
		// showing.
		foreach (var (button, panel) in new[] { ("play", "ModePanel"), ("Mode1", "LevelPanel1"), ("back", "ModePanel"), ("Mode2", "LevelPanel2"), ("back", "ModePanel"),
				("back2main", "mainmenu"), ("quit", "QuitPanel"), ("unknown", "QuitPanel"), ("no", "mainmenu") }) {
			Run("Menu CanvasButtons " + button);
			Assert.Equal(panel, Shown());
		}
		Assert.False(Engine.quit);
		Run("Menu CanvasButtons yes");
		Assert.True(Engine.quit);
	}

	[Fact]
	public void EscapeOpensTheQuitPanel() {
		Start(1);
		Run("key Escape");
		Assert.Equal("QuitPanel", Shown());
		Assert.Contains("Ad: interstitial (showAds2)", Lines());
	}

	[Fact]
	public void SoundChoiceIsStoredAndHoldsAtTheNextStartAndEveryFrame() {
		Start(1);
		// Soundon pauses the listener, stores 1 under sound and swaps the two icons.
		Run("Menu Soundon");
		Assert.True(AudioListener.pause);
		Assert.Equal(1, PlayerPrefs.GetInt("sound"));
		Assert.False(Find("SoundOn").activeSelf);
		Assert.True(Find("SoundOff").activeSelf);
		AudioListener.pause = false;
		// Reloading the scene with the same prefs file shows the stored choice is applied at
		// start; the wait then shows it is applied again on later frames.
		Program.Start(1);
		Assert.True(AudioListener.pause);
		AudioListener.pause = false;
		Run("wait 0.1");
		Assert.True(AudioListener.pause);
		Run("Menu Soundoff");
		Assert.False(AudioListener.pause);
		Assert.Equal(0, PlayerPrefs.GetInt("sound"));
		Assert.True(Find("SoundOn").activeSelf);
	}

	[Fact]
	public void SelectionStoresTheLevelAndLoadsTheLevelSceneAfterASecond() {
		Start(1);
		// Each selection stores its mode and level and clears the other mode's level.
		Run("Menu Selection2 4");
		Assert.Equal(new[] { 2, 0, 4 }, Prefs("LEVELMode", "Level1", "Level2"));
		Run("Menu Selection1 3");
		Assert.Equal(new[] { 1, 3, 0 }, Prefs("LEVELMode", "Level1", "Level2"));
		Assert.True(Find("Loading").activeSelf);
		// One interstitial comes from opening the menu and one from each selection.
		Assert.Equal(3, Lines().Count(l => l == "Ad: interstitial"));
		// The level loads one second after the selection: the menu is still there after 0.9 s and
		// gone after 1.1 s.
		Run("wait 0.9");
		Assert.NotNull(GameObject.Find("Menu"));
		Run("wait 0.2");
		Assert.Contains("loaded", Lines());
		Assert.Null(GameObject.Find("Menu"));
		Assert.NotNull(GameObject.Find("Enemy"));
	}

	[Fact]
	public void RateAndMoreOpenTheStorePages() {
		Start(1);
		Run("Menu rate", "Menu more");
		Assert.Contains("OpenURL https://play.google.com/store/apps/details?id=com.example.jungle.shooter&hl=en", Lines());
		Assert.Contains("OpenURL https://play.google.com/store/apps/developer?id=Example%20Studio&hl=en", Lines());
	}

	[Fact]
	public void BannerIsAskedForOnlyWhileAMenuPanelShows() {
		// With LevelFinished at 3 no panel shows at start, so no banner is asked for.
		Start(1, "LevelFinished=3");
		Run("wait 0.1");
		Assert.DoesNotContain("Ad: banner", Lines());
		// Each command leaves one panel showing; the mode panel alone asks for no banner.
		foreach (var (command, banner) in new[] { ("CanvasButtons back", false), ("CanvasButtons Mode1", true), ("CanvasButtons back", false), ("CanvasButtons Mode2", true),
				("CanvasButtons back", false), ("CanvasButtons back2main", true), ("CanvasButtons quit", true), ("CanvasButtons no", true), ("CanvasButtons play", false), ("Selection1 1", true) }) {
			// A new instance per step, because the banner is logged only the first time per
			// instance.
			AdsManager.Instance = new AdsManager();
			var before = Lines().Length;
			Run("Menu " + command);
			// Skip(before - 1) starts at the old empty last element, where the new output begins:
			// ["a", ""] grown to ["a", "b", ""] skips 1 and keeps b.
			Assert.Equal(banner, Lines().Skip(before - 1).Contains("Ad: banner"));
		}
	}
}

public class MenuPlayerAITests : SceneTest {
	[Theory]
	[InlineData(true, "point1:1 walk:1 point2:1 walk:1 point3:2 walk:1 point2:1 walk:1 point1:2 walk:1 point2:1")]
	[InlineData(false, "point1:1 walk:1 point2:1 walk:1 point3:2 :7")]
	public void WalksTheWaypointsBackAndForthWaitingTwiceAtTheEnds(bool loop, string route) {
		Start(1);
		Find("MenuCharacter").GetComponent<MenuPlayerAI>().loop = loop;
		Assert.Equal(route, Route("MenuCharacter", "point", 14));
		// The character starts at y = 1, and the controller's ground plane brings it down to 0.
		Assert.Equal(0, Find("MenuCharacter").transform.position.y);
	}
}

public class PlayerAITests : SceneTest {
	class Target : MonoBehaviour {
		public float taken;
		/// <summary>
		/// Private, yet still reached, because Engine.Call binds non-public methods.
		/// </summary>
		void SubtractHealth(float damage) { taken += damage; }
	}

	static playerAI Enemy() { return Find("Enemy").GetComponent<playerAI>(); }

	[Theory]
	[InlineData(true, "point1:1 walk:1 point2:1 walk:1 point3:1 walk:1 point4:1 walk:1 point5:2 walk:1 point4:1 walk:1 point3:1")]
	[InlineData(false, "point1:1 walk:1 point2:1 walk:1 point3:1 walk:1 point4:1 walk:1 point5:2 :4")]
	public void PatrolsTheWaypointsBackAndForth(bool loop, string route) {
		Start(2);
		Enemy().loop = loop;
		Assert.Equal(route, Route("Enemy", "point", 15.5f));
	}

	[Fact]
	public void SpottingThePlayerAlertsAndRunsTowardTheWaypointNearestThePlayer() {
		Start(2);
		// At (8, 1, 8) the player is nearest to point3, which lies at x 8.
		Run("move PlayerTarget 8 1 8");
		Assert.True(SpawnerManager.ATTACK);
		Assert.Equal(0, Enemy().pauseDuration);
		Run("wait 0.3");
		Assert.Equal("run", Clip("Enemy"));
		Assert.Equal(Enemy().RunSpeed, Enemy().patrolSpeed);
		Run("wait 1");
		// point3 is nearest; the enemy runs on until it reaches it.
		Assert.Equal(7.5f, Find("Enemy").transform.position.x, 0.1f);
	}

	[Fact]
	public void AnAlarmRaisedElsewhereMakesItAttack() {
		Start(2);
		// Set from outside, as another enemy's sighting would set it; the pause stays 1 here,
		// unlike a sighting of its own, which sets it to 0.
		SpawnerManager.ATTACK = true;
		Run("wait 1.5");
		Assert.Equal("run", Clip("Enemy"));
		Assert.Equal(1, Enemy().pauseDuration);
	}

	[Fact]
	public void ATieBetweenWaypointsKeepsTheLowerOne() {
		Start(2);
		// At x 6 the player is 2 from both point2 at x 4 and point3 at x 8.
		Run("move PlayerTarget 6 1 8", "wait 2");
		Assert.Equal(3.5f, Find("Enemy").transform.position.x, 0.1f);
	}

	[Fact]
	public void FiresAtThePlayerAndReloadsAfterTwentyOneShots() {
		Start(2);
		// Target adds up the damage that reaches the player through SubtractHealth.
		var target = Find("PlayerTarget").AddComponent<Target>();
		Run("move PlayerTarget 8 1 8", "wait 2");
		Assert.Equal("attack", Clip("Enemy"));
		var enemy = Find("Enemy").transform;
		Assert.Equal(Quaternion.LookRotation(Find("PlayerTarget").transform.position - enemy.position), enemy.rotation);
		Assert.True(enemy.GetComponent<AudioSource>().isPlaying);
		Assert.Contains(Engine.lines, l => l.color.Equals(Color.red) && l.start.Equals(Find("PosGo").transform.position));
		// Runs frames until the reload clip starts, capped at 1000 frames so the loop ends even if
		// it never does.
		for (int i = 0; i < 1000 && Clip("Enemy") != "reload"; i++) Engine.Frame();
		Assert.Equal(21, Engine.objects.Count(o => o.name == "muzleFlash(Clone)"));
		// 21 shots at 5 damage each make 105.
		Assert.Equal(21 * 5, target.taken);
		Assert.Equal(20, Enemy().Bullets);
		// 2.5 s covers the 1.5 s reload clip, after which firing resumes.
		Run("wait 2.5");
		Assert.Equal("attack", Clip("Enemy"));
		Assert.True(target.taken > 21 * 5);
	}

	[Fact]
	public void NoShotOnceTheGameIsOver() {
		Start(2);
		var target = Find("PlayerTarget").AddComponent<Target>();
		SpawnerManager.GAMEOVER = true;
		Run("move PlayerTarget 8 1 8", "wait 2");
		Assert.Equal(0, target.taken);
		Assert.DoesNotContain(Engine.objects, o => o.name == "muzleFlash(Clone)");
	}

	[Fact]
	public void FiveHitsBleedAndTheSixthKillsWhichCountsWhenDestroyed() {
		Start(2);
		// Each shoot sends Hit and ApplyDamage 20 from the player at (8, 1, 40) toward the enemy.
		Run("shoot Enemy", "shoot Enemy", "shoot Enemy", "shoot Enemy", "shoot Enemy");
		Assert.Equal(5, Engine.objects.Count(o => o.name == "blood(Clone)"));
		Run("wait 0.3");
		Assert.DoesNotContain(Engine.objects, o => o.name == "blood(Clone)");
		Assert.True(Find("Enemy").activeSelf);
		Run("shoot Enemy");
		Assert.False(Find("Enemy").activeSelf);
		Assert.Contains(Engine.objects, o => o.name == "ragdoll(Clone)");
		// The kill is counted only when the enemy is destroyed, about four seconds after the sixth
		// hit: not yet at 3.9 s, done by 4.1 s.
		Run("wait 3.9");
		Assert.Equal(0, SpawnerManager.ENEMIES_KILLED);
		Run("wait 0.2");
		Assert.Equal(1, SpawnerManager.ENEMIES_KILLED);
		Assert.DoesNotContain(Engine.objects, o => o.name == "Enemy");
	}
}

public class EnemyAITests : SceneTest {
	/// <summary>
	/// Lines that start at posGo, the last object of the soldier's bone chain.
	/// </summary>
	static (Vector3 start, Vector3 end, Color color)[] Drawn() { return Engine.lines.Where(l => l.start.Equals(Find("posGo").transform.position)).ToArray(); }

	[Fact]
	public void FacesThePlayerAndDrawsALineUnlessSomethingIsBetween() {
		Start(2);
		var soldier = Find("AimingSoldier").transform;
		Assert.Equal(Quaternion.LookRotation(Find("PlayerTarget").transform.position - soldier.position), soldier.rotation);
		var line = Assert.Single(Drawn());
		Assert.Equal(Color.red, line.color);
		// The line ends on the player's collider, 0.5 from its centre.
		Assert.Equal(0.5f, Vector3.Distance(line.end, Find("PlayerTarget").transform.position), 0.01f);
		// Places the Enemy, which has a collider, between the soldier at z 60 and the player at z
		// 40.
		Run("move Enemy 8 0 57");
		Assert.Empty(Drawn());
	}

	[Fact]
	public void DamageLowersItsOwnHealthAndAHitAfterItIsGonePlaysTheDeathClip() {
		Start(2);
		// Five hits of 20 take the health from 100 to 0, as the 80 after one hit below bears out.
		for (int i = 0; i < 5; i++) Run("shoot AimingSoldier");
		Assert.Equal(0, Find("AimingSoldier").GetComponent<EnemyAI>().HEALTH);
		Assert.Null(Clip("AimingSoldier"));
		Run("shoot AimingSoldier");
		Assert.Equal("Fire_squat", Clip("AimingSoldier"));
		// The soldier of a level played again is another enemy, with health of its own.
		Program.Start(2);
		Run("shoot AimingSoldier");
		Assert.Equal(80, Find("AimingSoldier").GetComponent<EnemyAI>().HEALTH);
		Assert.Null(Clip("AimingSoldier"));
	}
}

public class DinoAITests : SceneTest {
	[Fact]
	public void PatrolsItsWaypointsInACycle() {
		Start(2);
		// The dino cycles 1, 2, 3 and back to 1, pausing about a second at each; the last leg is
		// the diagonal of about 14.1 units against 10 for the others, so it walks longer.
		Assert.Equal("dinoPoint1:1 Walking:5 dinoPoint2:1 Walking:5 dinoPoint3:1 Walking:7 dinoPoint1:1 Walking:2", Route("Dino", "dinoPoint", 23));
	}
}
