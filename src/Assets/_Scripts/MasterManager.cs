/*
 * Creates the game's manager singletons and runs global debug hotkeys, play-time tracking,
 * Escape-menu handling and an on-screen notice. Start calls each manager's Get so that they exist,
 * loads the global localization text, sets the cursor mode and spawns a main camera if there is
 * none. Get finds the tagged object or instantiates the prefab, so the prefab must carry the
 * MasterManager tag or each call adds another copy. OnGUI reads the localization that Start loads.
 */
using UnityEngine;

public class MasterManager : MonoBehaviour {
	public GUISkin skin;
	public Texture2D cursor;
	public Localization globalLocalization;
	public bool createDayManager = true;
	public bool createHUDManager = true;
	public bool createControlManager = true;
	public bool debug = true;
	public bool editorTest = true;
	public bool lockCursor = true;

	// Use this for initialization
	void Start () {
		DayManager.Get();
		WeatherManager.Get();
		HUDManager.Get();
		ControlManager.Get();
		StoryManager.Get();

		this.globalLocalization = new Localization();
		this.globalLocalization.LoadFromString(((TextAsset)Resources.Load("Texts/Localization/globalLocalization")).text);


		if(lockCursor) {
			Screen.lockCursor = true;
		} else {
			Screen.showCursor = false;
		}

		if(!Camera.main) {
			Instantiate(Resources.Load("Prefabs/Utils/mainCamera"));
		}
	}


	public static MasterManager Get() {
		GameObject manager = GameObject.FindGameObjectWithTag("MasterManager");
		if(manager == null) {
			manager = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Utils/Managers/masterManager"));
		}
		return manager.GetComponent<MasterManager>();
	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetKeyDown(KeyCode.F1) && this.debug) {
			System.DateTime now = System.DateTime.Now;
			int y = now.Year;
			int m = now.Month;
			int d = now.Day;
			int h = now.Hour;
			int mn = now.Minute;
			int s = now.Second;
			// Month, day and time fields are zero-padded to two digits so the file names sort in
			// time order.
			string name = y + m.ToString("D2") + d.ToString("D2") + "_" + h.ToString("D2") + mn.ToString("D2") + s.ToString("D2") + ".png";

			Application.CaptureScreenshot("D:\\tmp\\screenshots\\"+name);
		}

		if(Input.GetKeyDown(KeyCode.F2) && this.debug) {
			SaveLoadManager.Get().Save();
		}

		if(Input.GetKeyDown(KeyCode.F3) && this.debug) {
			SaveLoadManager.Get().Load();
		}
		
		if(Input.GetKeyDown(KeyCode.P) && this.debug) {
			Debug.Break();
		}

		if(Input.GetKeyDown(KeyCode.F5) && this.debug) {
			SaveData.hero.lifeMax = 10000;
			SaveData.hero.life = 10000;
			SaveData.hero.climbForceMax = 10000;
			SaveData.hero.climbForce = 10000;
		}
	
		if(GameManager.GetGameState() == GameManager.GameState.Game) {
			// Time only accumulates in the Game state, so time spent in menus is not counted.
			SaveData.playedTime += Time.deltaTime;
		}

		if(Input.GetKeyDown(KeyCode.Escape)) {
			if(GameManager.GetGameState() == GameManager.GameState.Game) {
				MenuManager.Get().RunInGameMenu();
			} else if (GameManager.GetGameState() == GameManager.GameState.Menu && MenuManager.Get().GetState() != MenuManager.MenuState.Main) {
				MenuManager.Get().QuitMenu();
			}
		}
	}

	void OnGUI () {
		GUI.skin = skin;
		GUI.depth = 2;
		GUI.skin.label.alignment = TextAnchor.LowerRight;
		// Font size scales with screen height, 25 at 1280 pixels tall; at 1080 it is 25*1080/1280
		// = 21.09, truncated to 21.
		GUI.skin.label.fontSize = (int)(25f*Screen.height/1280f);
		Utils.OutlinedLabel(new Rect(0, 0, 0.99f*Screen.width, Screen.height - 0.01f*Screen.width), this.globalLocalization.GetLine("gameUnderDev"));
		GUI.skin.label.alignment = TextAnchor.UpperLeft;
	
		if(!Screen.lockCursor) {
			GUI.depth = 6;
			// Mouse y counts from the bottom, so it is flipped for GUI space; this replaces the
			// system cursor that Start hides.
			GUI.DrawTexture(new Rect(Input.mousePosition.x, Screen.height - Input.mousePosition.y, 50, 50), this.cursor);
		}


	
	}
}
