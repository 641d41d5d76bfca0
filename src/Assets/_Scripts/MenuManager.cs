/*
 * Runs the title and pause menus as a state machine drawn with immediate-mode GUI. state picks the
 * screen, and entryPoint remembers where Back returns to from Options and Load. Drawing happens
 * only while GameManager reports the Menu game state; the Run methods set that state and QuitMenu
 * leaves it. Save slots are listed by loading each slot file into SaveData in turn and copying the
 * fields shown. The live game is saved to a backup file beforehand and restored afterwards.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuManager : MonoBehaviour {
	/// <summary>
	/// Label data for one save slot; the constructor's values mark an empty slot.
	/// </summary>
	private class SaveDisplayData {
		public bool empty;
		public string name;
		public float playedTime;
		public string place;
		public Vector3 position;

		public SaveDisplayData()
		{
			this.empty = true;
			this.name = "-";
			this.playedTime = 0;
			this.place = "-";
			this.position = Vector3.zero;
		}

		public override string ToString() {
			return this.name + "\n" + this.playedTime + "\n" + this.position;
		}
	}

	private float w;
	private float h;

	/// <summary>
	/// Screen that Back returns to. It starts as the state set before Awake, and the Load and
	/// Options buttons overwrite it.
	/// </summary>
	private MenuState entryPoint;

	public enum MenuState {Disable, Main, InGame, Options, Load, Save}
	public MenuState state;

	Localization localization;

	public Texture2D splash;
	public Texture2D black;
	public GUISkin skin;

	/// <summary>
	/// With these values, slot files are named slot0.sav through slot4.sav.
	/// </summary>
	int nbSlots = 5;
	List<SaveDisplayData> saves = new List<SaveDisplayData>();
	string saveExtension = ".sav";

	public static MenuManager Get() {
		GameObject manager = GameObject.FindGameObjectWithTag("MenuManager");
		if(manager == null) {
			manager = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Utils/Managers/menuManager"));
		}
		return manager.GetComponent<MenuManager>();
	}

	public MenuState GetState() {
		return this.state;
	}
	

	/// <summary>
	/// An empty slot shows the localized emptySlot line; otherwise the place key is localized and
	/// followed by the formatted played time.
	/// </summary>
	string GetSaveName(SaveDisplayData d) {
		if(d.empty) {
			return this.localization.GetLine("emptySlot");
		} else {
			return this.localization.GetLine(d.place) + " " + Utils.FormatSeconds(d.playedTime);
		}
	}

	/// <summary>
	/// Must run right after a slot is loaded, since it copies the global SaveData fields rather
	/// than reading the file.
	/// </summary>
	SaveDisplayData GetSaveDisplayData() {
		SaveDisplayData d = new SaveDisplayData();
		d.empty = false;
		d.name = "Rock";
		d.playedTime = SaveData.playedTime;
		d.place = SaveData.level;
		d.position = SaveData.playerPosition;
		return d;
	}

	// saveExtension = ".sav"
	void ReadSaves() {
		this.saves.Clear();

		Debug.Log("Read saves start");

		SaveLoadManager slm = SaveLoadManager.Get();

		// Probing the slots overwrites SaveData, so the live game is written to backup.sav first
		// and read back at the end. The list always ends with nbSlots entries in slot order, which
		// OnGUI indexes by slot number.
		slm.Save("backup" + this.saveExtension);

		for(int i = 0; i < this.nbSlots; i++)
		{
			if(slm.LoadSaveDataOnly("slot" + i + this.saveExtension)) 
			{
				Debug.Log("slot" + i + " true");
				this.saves.Add(this.GetSaveDisplayData());
			}
			else 
			{
				Debug.Log("slot" + i + " false");
				this.saves.Add(new SaveDisplayData());
			}
		}

		slm.LoadSaveDataOnly("backup" + this.saveExtension);

		Debug.Log("Read saves end");
	}

	// Use this for initialization
	void Awake () {
		// The state set before Awake decides whether the game opens in a menu; any value but
		// Disable switches GameManager to its menu state.
		this.entryPoint = this.state;
		this.localization = MasterManager.Get().globalLocalization;
	
		if(this.entryPoint != MenuState.Disable) {
			GameManager.SetMenuGameState();
		}
	}

	// Update is called once per frame
	void Update () {
		// While the main menu is shown, the camera is pinned to a fixed pose every frame.
		if(Camera.main && state == MenuManager.MenuState.Main) {
			Camera.main.transform.position = new Vector3(14.6f, 29.6f, -13.8f);
			Camera.main.transform.rotation = Quaternion.identity;
		}
	}

	public void RunMainMenu() 
	{
		this.state = MenuState.Main;
		GameManager.SetMenuGameState();
	}

	public void RunInGameMenu() 
	{
		this.state = MenuState.InGame;
		GameManager.SetMenuGameState();
	}

	public void RunSaveMenu()
	{
		this.state = MenuState.Save;
		// Slots are read before the Save screen's first draw, which indexes saves by slot.
		this.ReadSaves();
		GameManager.SetMenuGameState();
	}

	public void QuitMenu() {
		Debug.Log("Quit Menu");
		GameManager.SetGameGameState();
		state = MenuState.Disable;
	}

	bool Button(float x, float y, float w_, float h_, string label) {
		return GUI.Button(new Rect(x*this.w, y*this.w, w_*this.w, h_*this.w), label);
	}

	void OnGUI() {
		if(GameManager.GetGameState() != GameManager.GameState.Menu) {
			return;
		}

		this.w = Screen.width;
		this.h = Screen.height;

		GUI.skin = skin;
		// Lower depth draws on top, so the menu covers the HUD, which draws at depth 10.
		GUI.depth = 7;


		float s = Screen.height/1280f;
		this.skin.button.fontSize = (int)(32*s);
		this.skin.toggle.fontSize = (int)(32*s);
		this.skin.label.fontSize = (int)(32*s);

		if(this.black) {
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), this.black);
		}

		this.skin.label.fontSize = (int)(120*s);
		this.skin.label.alignment = TextAnchor.UpperCenter;
		Utils.OutlinedLabel(new Rect(0, 0.15f*h, this.w, this.h/3), "World of Thieves");
		this.skin.label.alignment = TextAnchor.UpperLeft;
		this.skin.label.fontSize = (int)(32*s);

		// If localization is still missing, only the backdrop and title are drawn, and the lookup
		// is retried on the next pass.
		if (this.localization == null) {
			this.localization = MasterManager.Get().globalLocalization;
		}

		if (this.localization == null) {
			return;
		}

		// Button width, height and row step as screen fractions: at 1920x1080, buttons are 576x54
		// px and rows start at y=540, 615.6 and 691.2.
		float bw = 0.3f;
		float bh = 0.05f;
		float th = 0.07f;
		
		if(this.state == MenuState.Main) {
			if (GUI.Button(new Rect((0.5f-bw/2)*this.w, 0.5f*this.h, bw*this.w, bh*this.h), this.localization.GetLine("play"))) {
				// Leaves the menu before clearing SaveData and loading fightDemo, so the level
				// starts from a fresh save in the game state.
				this.QuitMenu();
				SaveData.Clear();
				SaveLoadManager.Get().LoadLevel("fightDemo");
			}
			
			if (GUI.Button(new Rect((0.5f-bw/2)*this.w, (0.5f+th)*this.h, bw*this.w, bh*this.h), this.localization.GetLine("load"))) {
				ReadSaves();
				this.state = MenuState.Load;
				this.entryPoint = MenuState.Main;
			}
			
			if (GUI.Button(new Rect((0.5f-bw/2)*this.w, (0.5f+th*2)*this.h, bw*this.w, bh*this.h), this.localization.GetLine("options"))) {
				this.state = MenuState.Options;
				this.entryPoint = MenuState.Main;
			}
			
			if (GUI.Button(new Rect((0.5f-bw/2)*this.w, (0.5f+th*3)*this.h, bw*this.w, bh*this.h), this.localization.GetLine("quit"))) {
				Application.Quit();
			}
		} else if (this.state == MenuState.InGame) {
			if (GUI.Button(new Rect((0.5f-bw/2)*this.w, 0.5f*this.h, bw*this.w, bh*this.h), this.localization.GetLine("backToGame"))) {
				this.QuitMenu();
			}
			if (GUI.Button(new Rect((0.5f-bw/2)*this.w, (0.5f+th)*this.h, bw*this.w, bh*this.h), this.localization.GetLine("load"))) {
				ReadSaves();
				this.state = MenuState.Load;
				this.entryPoint = MenuState.InGame;
			}
			
			if (GUI.Button(new Rect((0.5f-bw/2)*this.w, (0.5f+th*2)*this.h, bw*this.w, bh*this.h), this.localization.GetLine("options"))) {
				this.state = MenuState.Options;
				this.entryPoint = MenuState.InGame;
			}
			
			if (GUI.Button(new Rect((0.5f-bw/2)*this.w, (0.5f+th*3)*this.h, bw*this.w, bh*this.h), this.localization.GetLine("quit"))) {
				Application.Quit();
			}
		} else if (this.state == MenuState.Options) {
			// Each toggle is drawn checked when its language is the stored one, and GUI.Toggle
			// returns the new checked value. The selected language is therefore written and saved
			// again on every pass, and clicking the other one switches the stored value.
			if (GUI.Toggle(new Rect((0.5f-bw/2)*this.w, 0.5f*this.h, bw*this.w, bh*this.h), PlayerPrefs.GetInt("Language")==0, this.localization.GetLine("french"))) {
				PlayerPrefs.SetInt("Language", 0);
				PlayerPrefs.Save();
			}
			if (GUI.Toggle(new Rect((0.5f-bw/2)*this.w, (0.5f+th)*this.h, bw*this.w, bh*this.h), PlayerPrefs.GetInt("Language")==1, this.localization.GetLine("english"))) {
				PlayerPrefs.SetInt("Language", 1);
				PlayerPrefs.Save();
			}
			if (GUI.Button(new Rect((0.5f-bw/2)*this.w, (0.5f+th*2)*this.h, bw*this.w, bh*this.h), this.localization.GetLine("back"))) {
				this.state = this.entryPoint;
			}
		} else if (state == MenuState.Load) {
			for(int i = 0; i < nbSlots; i++) {
				if(GUI.Button(new Rect((0.5f-bw/2)*this.w, (0.5f+th*i)*this.h, bw*this.w, bh*this.h), GetSaveName(this.saves[i]))) {
					// Clicks on empty slots do nothing.
					if(!this.saves[i].empty) {
						Debug.Log("Load " + i);
						this.QuitMenu();

						SaveLoadManager slm = SaveLoadManager.Get();

						slm.Load("slot" + i + this.saveExtension);
					}
				}
			}
			// Back sits one row below the last slot, leaving a blank row between them.
			if (GUI.Button(new Rect((0.5f-bw/2)*this.w, (0.5f+th*(this.nbSlots+1))*this.h, bw*this.w, bh*this.h), this.localization.GetLine("back"))) {
				this.state = this.entryPoint;
			}
		} else if (state == MenuState.Save) {
			for(int i = 0; i < nbSlots; i++) {
				if(GUI.Button(new Rect((0.5f-bw/2)*this.w, (0.5f+th*i)*this.h, bw*this.w, bh*this.h), GetSaveName(this.saves[i]))) {
					Debug.Log("Save " + i);

					SaveLoadManager slm = SaveLoadManager.Get();
					slm.Save("slot" + i + this.saveExtension);

					// Rereads the slots so the button labels show the new save.
					this.ReadSaves();

				}
			}
			// Back from the Save screen returns to the game, not to entryPoint.
			if (GUI.Button(new Rect((0.5f-bw/2)*this.w, (0.5f+th*(this.nbSlots+1))*this.h, bw*this.w, bh*this.h), this.localization.GetLine("back"))) {
				this.QuitMenu();
			}
		}
	}
}
