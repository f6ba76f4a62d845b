/*
 * Drives the main menu screens, moving between the main, mode, level, quit and loading panels, and
 * passes the chosen mode and level to scene 2 through PlayerPrefs. Start clears the previous
 * selection, opens the panel that the LevelFinished value asks for, and unlocks level buttons from
 * the saved progress. The sound field mirrors the saved "sound" value, where 1 means audio paused,
 * and Update reapplies it every frame. Selection1 and Selection2 store the choice and then call
 * load by name one second later.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour {
	public static bool condition;

	public GameObject levelsunlock1,levelsunlock2;

	public GameObject ModePanel;
	public GameObject Loading;
	public GameObject mainmenu;
	public GameObject QuitPanel;
	public GameObject LevelPanel1;
	public GameObject LevelPanel2;
	
	public GameObject SoundOn;
	public GameObject SoundOff;
	
	public Button[] lockbuttons1;
	public Button[] lockbuttons2;
	
	public int sound;
	
	void Start(){
		 
		Time.timeScale=1.0f;
		
		// Clear the previous mode and level so only a fresh Selection1 or Selection2 call sets
		// them.
		PlayerPrefs.SetInt("LEVELMode", 0);
		PlayerPrefs.SetInt("Level1", 0);
		PlayerPrefs.SetInt("Level2", 0);
		
		AdsManager.Instance.ShowInterstitail();
		
		// LevelFinished 1 or 2 reopens that mode's level panel and is then reset to 0, so the next
		// start shows the main menu. Any other value activates no panel here.
		if (PlayerPrefs.GetInt ("LevelFinished") == 0) {
						mainmenu.SetActive(true);
				} else if (PlayerPrefs.GetInt ("LevelFinished") == 1) {
						LevelPanel1.SetActive(true);
						PlayerPrefs.SetInt ("LevelFinished", 0);
				} else if (PlayerPrefs.GetInt ("LevelFinished") == 2) {
						LevelPanel2.SetActive(true);
						PlayerPrefs.SetInt ("LevelFinished", 0);
				}
		
		// Capping at 9 keeps the loop below from going past index 9.
		if (PlayerPrefs.GetInt ("levels1complete") == 10) {
			PlayerPrefs.SetInt ("levels1complete", 9);
		}
		
		if (PlayerPrefs.GetInt ("levels2complete") == 10) {
			PlayerPrefs.SetInt ("levels2complete", 9);
		}
		
		
		// The bound is inclusive: a saved value of 3 enables buttons 0 through 3, so the array
		// needs at least value plus one elements.
		for (int i = 0; i <= PlayerPrefs.GetInt ("levels1complete"); i++) {
			lockbuttons1[i].interactable=true;
		}
		
		for(int i = 0; i <= PlayerPrefs.GetInt ("levels2complete"); i++) {
			lockbuttons2[i].interactable=true;
		}
		
		sound = PlayerPrefs.GetInt("sound");
		
		if(sound == 1){
			AudioListener.pause = true;
		} else {
			AudioListener.pause = false;
		}
	}
	// Update is called once per frame
	void Update () {
		
		// The banner request repeats every frame while any of these panels is active.
		if (mainmenu.activeSelf || LevelPanel1.activeSelf || LevelPanel2.activeSelf || QuitPanel.activeSelf || Loading.activeSelf ) {
			AdsManager.Instance.showBanner();
		}
		
		if(sound == 1){
			AudioListener.pause = true;
		} else {
			AudioListener.pause = false;
		}
		
		if(Input.GetKeyDown(KeyCode.Escape)){
				
				    mainmenu.SetActive(false);
				    QuitPanel.SetActive(true);
			 
			 AdsManager.Instance.showAds2();
		     }
	}
	
	/// <summary>
	/// Buttons pass a fixed string, and a string that matches no branch does nothing.
	/// </summary>
	public void CanvasButtons(string btn){
		if (btn == "play") {
					mainmenu.SetActive(false);
					ModePanel.SetActive(true);
				} else if (btn == "quit") {
					mainmenu.SetActive(false);
					QuitPanel.SetActive(true);
					
					AdsManager.Instance.showAds2();
				} else if (btn == "yes") {
					Application.Quit ();
				} else if (btn == "Mode1") {
					ModePanel.SetActive(false);
					LevelPanel1.SetActive(true);
				} else if (btn == "Mode2") {
					ModePanel.SetActive(false);
					LevelPanel2.SetActive(true);
				} else if (btn == "back2main") {
					ModePanel.SetActive(false);
					mainmenu.SetActive(true);
				} else if (btn == "back") {
					LevelPanel1.SetActive(false);
					LevelPanel2.SetActive(false);
					ModePanel.SetActive(true);
				} else if (btn == "no") {
					QuitPanel.SetActive(false);
					mainmenu.SetActive(true);
		}
	}
	
	public void Soundon(){
		SoundOn.SetActive(false);
		SoundOff.SetActive(true);
		// Here 1 means muted, matching the check in Start and Update.
		sound = 1;
		PlayerPrefs.SetInt("sound", sound);
		AudioListener.pause = true;
	}
	
	public void Soundoff(){
		SoundOn.SetActive(true);
		SoundOff.SetActive(false);
		sound = 0;		
		PlayerPrefs.SetInt("sound", sound);
		AudioListener.pause = false;
	}
	
	public void Selection1(int n){

			PlayerPrefs.SetInt("LEVELMode", 1);
			PlayerPrefs.SetInt("Level1", n);
			PlayerPrefs.SetInt("Level2", 0);
			Loading.SetActive(true);
			// Invoke finds the method by its name, so renaming load stops the scene from loading.
			Invoke("load",1.0f);
		
		AdsManager.Instance.ShowInterstitail();
	}
	
	public void Selection2(int n){
		PlayerPrefs.SetInt("LEVELMode", 2);
		PlayerPrefs.SetInt("Level1", 0);
		PlayerPrefs.SetInt("Level2", n);
		Loading.SetActive(true);
		Invoke("load",1.0f);
		
		AdsManager.Instance.ShowInterstitail();
	}
	
	public void rate(){
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.jungle.shooter&hl=en");
	}
	
	public void more(){
		Application.OpenURL("https://play.google.com/store/apps/developer?id=Example%20Studio&hl=en");
	}
	
	void load(){
		print("loaded");
		Application.LoadLevel(2);
	}
}
