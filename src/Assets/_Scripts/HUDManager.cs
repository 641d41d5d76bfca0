/*
 * Draws the in-game heads-up display on each GUI pass. A top-left panel shows the avatar and life
 * and climb-force bars, read from the tagged player's MainCharacterControl. A top-right panel
 * shows the current action or primary item and the secondary item, and bottom-left panels show
 * money and played time from SaveData. Most positions and sizes are fractions of screen width, so
 * the layout keeps its proportions at any resolution. While GameManager's in-game state is Menu, a
 * radial picker is drawn over the screen; its buttons replace the secondary item and resume play.
 */
using UnityEngine;

public class HUDManager : MonoBehaviour {
	public GUISkin skin;

	/// <summary>
	/// Set only when the tagged player carries a MainCharacterControl; OnGUI reads life and climb
	/// force from it.
	/// </summary>
	private MainCharacterControl playerScript;

	public Texture2D lifeTex;
	public Texture2D forceTex;
	public Texture2D backgroundTex;
	public Texture2D barBackgroundTex;
	public Texture2D avatarCircle;
	public Texture2D moneyCircle;
	public Texture2D primaryCircle;
	public Texture2D secondaryCircle;

	public Texture2D avatarIcon;
	public Texture2D moneyIcon;

	public Texture2D swordIcon;
	public Texture2D stoneIcon;
	public Texture2D arrowIcon;
	public Texture2D boIcon;

	public Texture2D actionIcon;

	public Texture2D grapleIcon;

	GameObject player;

	/// <summary>
	/// Screen size, refreshed at the start of each OnGUI pass; the Draw helpers multiply by w for
	/// both axes.
	/// </summary>
	float w;
	float h;

	/// <summary>
	/// Looks up the object tagged Player. OnGUI calls this again on every pass until one exists, so
	/// the HUD appears even if the player shows up later.
	/// </summary>
	void Start() {
		this.playerScript = null;
		this.player = GameObject.FindGameObjectWithTag("Player");
		if(this.player) {
			this.playerScript = player.GetComponent<MainCharacterControl>();
		}
	}
    
	/// <summary>
	/// Returns the HUDManager on the object tagged HUDManager, instantiating the hudManager prefab
	/// from Resources when no such object exists.
	/// </summary>
	public static HUDManager Get() {
		GameObject manager = GameObject.FindGameObjectWithTag("HUDManager");
		if(manager == null) {
			manager = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Utils/Managers/hudManager"));
		}
		return manager.GetComponent<HUDManager>();
	}
	
	// Update is called once per frame
	void Update () {

	}

	void DrawTexture(float x, float y, float w_, float h_, Texture2D tex) {
		// Both axes scale by width: on a 1920x1080 screen, x=0.01 and y=0.01 land at (19.2, 19.2)
		// px.
		GUI.DrawTexture(new Rect(x*this.w, y*this.w, w_*this.w, h_*this.w), tex);
	}

	/// <summary>
	/// (x, y) is the centre and r the half-size, all as width fractions: r=0.025 on a 1920-wide
	/// screen gives a 96 px square.
	/// </summary>
	void DrawTextureCenter(float x, float y, float r, Texture2D tex) {
		GUI.DrawTexture(new Rect((x-r)*this.w, (y-r)*this.w, r*2*this.w, r*2*this.w), tex);
	}

	/// <summary>
	/// Same as DrawTextureCenter but in pixels, used for the money panel anchored to the screen
	/// bottom.
	/// </summary>
	void DrawTextureCenterAbsolute(float x, float y, float r, Texture2D tex) {
		GUI.DrawTexture(new Rect(x-r, y-r, r*2, r*2), tex);
	}

	/// <summary>
	/// icon holds centre x, centre y and half-size in z. Only the Arrow case writes a label,
	/// putting its ammo count from SaveData into text; items without a case draw nothing.
	/// </summary>
	void DrawItem(ItemName item, Vector3 icon, Rect text) {
		if(item == ItemName.Bo) {
			DrawTextureCenter(icon.x, icon.y, icon.z, this.boIcon);
		}
		if(item == ItemName.Arrow) {
			DrawTextureCenter(icon.x, icon.y, icon.z, this.arrowIcon);
			GUI.Label(text, ""+SaveData.hero.items[(int)ItemName.Arrow].ammo);
		}
		if(item == ItemName.Stones) {
			DrawTextureCenter(icon.x, icon.y, icon.z, this.stoneIcon);
		}
		if(item == ItemName.Graple) {
			DrawTextureCenter(icon.x, icon.y, icon.z, this.grapleIcon);
		}
	}

	void OnGUI() {
		if(!this.player) {
			this.Start();
		}

		if(!this.player) {
			return;
		}

		this.w = Screen.width;
		this.h = Screen.height;

		GUI.skin = skin;
		
		GUI.depth = 10;
		
		// Font sizes are tuned for a 1280-pixel-high screen: at 720 px, s is 0.5625 and a size of
		// 32 becomes 18.
		float s = Screen.height/1280f;
		this.skin.label.fontSize = (int)(32*s);
		
		float lifeCurrent = this.playerScript.GetLife();
		float lifeMax = this.playerScript.GetLifeMax();
		
		float forceCurrent = this.playerScript.GetClimbForce();
		float forceMax = this.playerScript.GetClimbForceMax();
		
		DrawTexture(0.01f, 0.01f, 0.20f, 0.06f, backgroundTex);
		DrawTextureCenter(0.04f, 0.04f, 0.025f, this.avatarCircle);
		DrawTextureCenter(0.04f, 0.04f, 0.025f, avatarIcon);
		DrawTexture(0.07f, 0.025f, 0.13f, 0.01f, barBackgroundTex);
		// Fill width follows the ratio: 50 of 100 life gives 0.065 of screen width over the
		// 0.13-wide background.
		DrawTexture(0.07f, 0.025f, 0.13f*lifeCurrent/lifeMax, 0.01f, lifeTex);
		DrawTexture(0.07f, 0.045f, 0.08f, 0.01f, barBackgroundTex);
		DrawTexture(0.07f, 0.045f, 0.08f*forceCurrent/forceMax, 0.01f, forceTex);

		DrawTexture(0.85f, 0.01f, 0.14f, 0.06f, backgroundTex);

		DrawTextureCenter(0.9f, 0.039f, 0.025f, primaryCircle);

		// Alignment and size are set on the shared skin before each label and reset afterwards,
		// because later labels in this pass read the same skin.
		this.skin.label.alignment = TextAnchor.MiddleRight;
		this.skin.label.fontSize = (int)(28*s);
		// An active action replaces the primary item's icon.
		if(SaveData.inventory.action != Action.None) {
			DrawTextureCenter(0.9f, 0.039f, 0.025f, actionIcon);
		} else {
			DrawItem(SaveData.inventory.primary, new Vector3(0.9f, 0.039f, 0.025f), new Rect(0.85f*w, 0.015f*w, 0.037f*w, 0.030f*w));
		}
		DrawTextureCenter(0.937f, 0.046f, 0.025f, secondaryCircle);
		this.skin.label.alignment = TextAnchor.UpperLeft;
		this.skin.label.fontSize = (int)(24*s);
		DrawItem(SaveData.inventory.secondary, new Vector3(0.937f, 0.046f, 0.021877501f), new Rect(0.953f*w, 0.046f*w, 0.100f*w, 0.030f*w));



		// Bottom panels take y from the screen height minus a width fraction, keeping them
		// anchored to the bottom edge.
		GUI.DrawTexture(new Rect(0.01f*w, this.h-0.07f*w, 0.12f*w, 0.06f*w), backgroundTex);
		DrawTextureCenterAbsolute(0.04f*w, this.h-0.04f*w, 0.025f*w, moneyCircle);
		DrawTextureCenterAbsolute(0.04f*w, this.h-0.04f*w, 0.025f*w, moneyIcon);
		this.skin.label.alignment = TextAnchor.MiddleLeft;
		this.skin.label.fontSize = (int)(32*s);
		GUI.Label(new Rect(0.06f*w, this.h-0.05f*w, 0.10f*w, 0.02f*w), SaveData.hero.money.ToString());
		this.skin.label.alignment = TextAnchor.UpperLeft;

		GUI.DrawTexture(new Rect(0.01f*w, this.h-0.14f*w, 0.12f*w, 0.06f*w), backgroundTex);
		this.skin.label.fontSize = (int)(32*s);
		GUI.Label(new Rect(0.02f*w, this.h-0.12f*w, 0.10f*w, 0.02f*w), Utils.FormatSeconds(SaveData.playedTime));

		

		if(GameManager.GetInGameState() == GameManager.InGameState.Menu) {
			// The eight slots pair icons and items by index; the last four are empty.
			Texture2D[] icons = {this.boIcon, this.stoneIcon, this.arrowIcon, this.grapleIcon, null, null, null, null};
			ItemName[] items = {ItemName.Bo, ItemName.Stones, ItemName.Arrow, ItemName.Graple, ItemName.None, ItemName.None, ItemName.None, ItemName.None};
			float[] offsetX = new float[8];
			float[] offsetY = new float[8];

			float min = this.w*0.075f;
			float min2 = this.w*0.125f;
			float m = this.w*0.05f;
			float sx = (this.w)/2;
			float sy = (this.h)/2;

			Texture2D nop = null;

			GUI.DrawTexture(new Rect(0, 0, this.w, this.h), this.backgroundTex);

			// Slot i sits i×45° clockwise from the top: i=0 gives offset (0, -1), straight up
			// because GUI y grows downward, and i=2 gives (1, 0).
			for(int i = 0; i < 8; i++) {
				offsetX[i] = Mathf.Sin(2*Mathf.PI*i/8);
				offsetY[i] = -Mathf.Cos(2*Mathf.PI*i/8);

				if(icons[i] != null && SaveData.hero.items[(int)items[i]].enabled) {
					// Buttons ring the screen centre at 0.075 of width; ammo counts sit further
					// out at 0.125.
					if (GUI.Button(new Rect(sx-m/2+offsetX[i]*min, sy-m/2+offsetY[i]*min, m, m), icons[i])) {
						if(player.GetComponent<MainCharacterControl>()) {
							// The outgoing secondary item is passed to ActionNo before it is
							// replaced, and then play resumes.
							player.GetComponent<MainCharacterControl>().ActionNo(SaveData.inventory.secondary);
						}
						SaveData.inventory.secondary = items[i];
						GameManager.SetPlayInGameState();
					}

					if(SaveData.hero.items[(int)items[i]].ammo > 0) {
						Utils.OutlinedLabel(new Rect(sx-m/2+offsetX[i]*min2, sy-m/2+offsetY[i]*min2, m, m), ""+SaveData.hero.items[(int)items[i]].ammo);
					}
				} else {
					// Empty or disabled slots still draw a blank button so the ring stays whole;
					// its result is ignored.
					GUI.Button(new Rect(sx-m/2+offsetX[i]*min, sy-m/2+offsetY[i]*min, m, m), nop);
				}
			}
		}

	}
}
