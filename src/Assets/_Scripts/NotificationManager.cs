/*
 * Shows timed notification text and an optional hint over the game. Notifications go into a list
 * shared by all instances, each stamped with Time.time when it is added. Every GUI pass joins
 * those younger than delay into one bottom-aligned label, so newer lines appear lowest. The hint
 * stays until it is replaced or cleared.
 */
using UnityEngine;
using System.Collections.Generic;

public class NotificationManager : MonoBehaviour {
	class Notif {
		public float time;
		public string notif;

		public Notif(string n, float t){
			this.time = t;
			this.notif = n;
		}
	}

	private static List<Notif> notifications = new List<Notif>();
	public GUISkin skin;
	public Texture2D backgroundTex;

	string hint = string.Empty;
	/// <summary>
	/// Seconds a notification stays visible; older entries remain in the list but are skipped.
	/// </summary>
	float delay = 4f;

	public static NotificationManager Get() {
		GameObject manager = GameObject.FindGameObjectWithTag("NotificationManager");
		if(manager == null) {
			manager = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Utils/Managers/notificationManager"));
		}
		return manager.GetComponent<NotificationManager>();
	}

	public void AddNotif(string notif) {
		notifications.Add(new Notif(notif, Time.time));
	}

	public void SetHint(string h) {
		this.hint = h;
	}

	public void ClearHint() {
		this.hint = string.Empty;
	}

	void OnGUI() {
		int w = Screen.width;
		int h = Screen.height;

		GUI.skin = skin;
		GUI.depth = 10;

		float s = Screen.height/1280f;
		
		this.skin.button.fontSize = (int)(32*s);
		this.skin.toggle.fontSize = (int)(32*s);
		this.skin.label.fontSize = (int)(32*s);

		string notifStr = string.Empty;
		foreach(Notif notif in notifications) {
			if(Time.time < notif.time+delay) {
				notifStr += notif.notif + "\n";
			}
		}

		GUI.skin.label.alignment = TextAnchor.LowerLeft;
		// The label box ends 0.15 of width above the bottom, and lower-left alignment stacks the
		// lines upward from there.
		Utils.OutlinedLabel(new Rect(0.01f*w, 0, 0.25f*w, h-0.15f*w), notifStr);
		GUI.skin.label.alignment = TextAnchor.UpperLeft;


		if(hint != string.Empty)
			Utils.OutlinedLabel(new Rect(0.02f*w, 0.08f*w, 0.2f*w, 0.1f*w), hint);

	}
}
