/*
 * Keeps the whole save state in static fields; a SaveData instance only carries them through .NET
 * serialization. Writing calls PreSaveUpdate first to capture the player position and day time.
 * The deserializing constructor overwrites the statics, and PostLoadUpdate must then be called to
 * place the player, reset the camera and restore the day time.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;

[Serializable()]
public class SaveData : ISerializable
{
	public static Vector3 playerPosition = new Vector3();
	public static Vector3 lastCheckZonePosition = new Vector3();
	public static string level;
	public static float playedTime = 0;
	public static float dayTime = 0;

	public static HeroSaveData hero = new HeroSaveData();
	public static InventorySaveData inventory = new InventorySaveData();

	public static Dictionary<string, string> items = new Dictionary<string, string>();
	public static Dictionary<string, string> story = new Dictionary<string, string>();

	public SaveData()
	{
	}

	public void PreSaveUpdate()
	{
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		if (player != null)
			playerPosition = player.transform.position;

		// Day time is kept as DayManager's normalized time, and the same value is written back on
		// load.
		dayTime = DayManager.Get().normalizedTime;
	}

	public void PostLoadUpdate()
	{
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		if (player != null)
		{
			MainCharacterControl pc = player.GetComponent<MainCharacterControl>();
			// The loaded position is applied through the character controller rather than on the
			// transform directly.
			pc.SetPosition(playerPosition);
		}
		GameObject mainCamera = GameObject.FindGameObjectWithTag("MainCamera");
		if (mainCamera != null)
		{
			MouseCameraControl mcc = mainCamera.GetComponent<MouseCameraControl>();
			mcc.InitPosition();
		}

		DayManager.Get().normalizedTime = dayTime;
	}

	/// <summary>
	/// Resets only hero, inventory, items and story; positions, level, played time and day time
	/// keep their current values.
	/// </summary>
	public static void Clear()
	{
		hero = new HeroSaveData();
		inventory = new InventorySaveData();

		items = new Dictionary<string, string>();
		story = new Dictionary<string, string>();
	}

	#region ISerializable Members

	public SaveData(SerializationInfo info, StreamingContext ctxt)
	{
		// Reset the property value using the GetValue method.
		inventory = (InventorySaveData)info.GetValue("inventory", typeof(InventorySaveData));
		// Values are looked up by key, so the read order need not match GetObjectData; positions
		// come back through the Vector3S wrapper's V3.
		playerPosition = ((Vector3S)info.GetValue("playerPosition", typeof(Vector3S))).V3;
		lastCheckZonePosition = ((Vector3S)info.GetValue("lastCheckZonePosition", typeof(Vector3S))).V3;
		playedTime = (float)info.GetValue("playedTime", typeof(float));
		dayTime = (float)info.GetValue("dayTime", typeof(float));
		hero = (HeroSaveData)info.GetValue("hero", typeof(HeroSaveData));
		level = (string)info.GetValue("level", typeof(string));
		items = (Dictionary<string, string>)info.GetValue("items", typeof(Dictionary<string, string>));
		story = (Dictionary<string, string>)info.GetValue("story", typeof(Dictionary<string, string>));
	}

	public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
	{
		PreSaveUpdate();

		info.AddValue("playerPosition", new Vector3S(playerPosition));
		info.AddValue("lastCheckZonePosition", new Vector3S(lastCheckZonePosition));
		info.AddValue("playedTime", playedTime);
		info.AddValue("dayTime", dayTime);
		// The level written is the name of the currently loaded scene, not the static level field.
		info.AddValue("level", Application.loadedLevelName);
		info.AddValue("hero", hero);
		info.AddValue("inventory", inventory);
		info.AddValue("items", items);
		info.AddValue("story", story);
	}

	#endregion
}
