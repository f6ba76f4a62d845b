using UnityEngine;

public class SpawnerManager : MonoBehaviour {
	// One enemy's sighting sets it and every enemy attacks.
	public static bool ATTACK;
	// No enemy fires once it is set.
	public static bool GAMEOVER;
	// playerAI.OnDestroy counts each kill.
	public static int ENEMIES_KILLED;
}
