/*
 * Saves and loads the static SaveData with binary serialization and runs scene changes behind a
 * screen fade. Save calls PreSaveUpdate and then writes the data to a file. Load starts a
 * coroutine that fades out, reads the file into data, loads SaveData.level, waits a frame, then
 * calls PostLoadUpdate and fades in. Each transition sets isLoading and moves GameManager through
 * its loading, play-in and game states, and a custom binder resolves the stored type names against
 * the running assembly.
 */
using System.Collections;
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using System.Reflection;

using UnityEngine;

public class SaveLoadManager : MonoBehaviour
{
    /// <summary>
    /// Because the field is static, every instance shares it; a successful LoadSaveDataOnly
    /// replaces it with the object read from the file.
    /// </summary>
    public static SaveData data = new SaveData();
    public static bool isLoading = false;

    /// <summary>
    /// Default slot used by the parameterless Save and Load overloads.
    /// </summary>
    private string currentFilePath = "slot0.sav";

    // Use this for initialization
    void Start ()
    {
    }

    // Update is called once per frame
    void Update ()
    {
    }

    public static SaveLoadManager Get()
    {
        GameObject managerObj = GameObject.FindGameObjectWithTag("SaveLoadManager");

        if (managerObj == null)
        {
            managerObj = (GameObject) Instantiate(
                Resources.Load("Prefabs/Utils/Managers/saveLoadManager"));
        }

        return managerObj.GetComponent<SaveLoadManager>();
    }

    public void Save()
    {
        Debug.Log("Default save");
        Save(currentFilePath);
    }

    public void Save(string filePath)
    {
        data.PreSaveUpdate();

        Debug.Log("Saving to " + filePath);

        // FileMode.Create overwrites any file already at this path.
        Stream stream = File.Open(filePath, FileMode.Create);

        BinaryFormatter bFormatter = new BinaryFormatter();
        bFormatter.Binder = new VersionDeserializationBinder(); 
        bFormatter.Serialize(stream, data);

        stream.Close();
    }

    public void Load()
    {
        Load(currentFilePath);
    }

    public void Load(string filePath)
    {
        StartCoroutine(LoadFade(filePath));
    }

    IEnumerator LoadFade(string filePath)
    {
        isLoading = true;
        GameManager.SetLoadingGameState();

        FadeScreenManager fadeScript = FadeScreenManager.Get();

        fadeScript.FadeOut();

        yield return new WaitForSeconds(fadeScript.fadeLength);

        // When the file is missing or unreadable, the fade is reversed and the game state is
        // restored without any scene change.
        if (!LoadSaveDataOnly(filePath))
        {
            fadeScript.FadeIn();
            isLoading = false;
            GameManager.SetGameGameState();
            yield break;
        }
        GameManager.SetPlayInGameState();
        Application.LoadLevel(SaveData.level);

        // Waiting one frame lets the scene load take effect before PostLoadUpdate runs and the
        // screen fades in.
        yield return null;

        data.PostLoadUpdate();

        fadeScript.FadeIn();

        isLoading = false;
        GameManager.SetGameGameState();
    }

    public void LoadLevel(string level)
    {
        StartCoroutine(LoadLevelFade(level));
    }

    IEnumerator LoadLevelFade(string level)
    {
        isLoading = true;
        GameManager.SetLoadingGameState();

        Debug.Log("Start loadLevelFade " + level);

        FadeScreenManager fadeScript = FadeScreenManager.Get();

        fadeScript.FadeOut();

        yield return new WaitForSeconds(fadeScript.fadeLength);

        GameManager.SetPlayInGameState();

        Debug.Log("Load loadLevelFade " + level);

        Application.LoadLevel(level);

        yield return null;

        Debug.Log("FadeOut loadLevelFade " + level);

        fadeScript.FadeIn();

        isLoading = false;

        // On the title menu the state set before the load is left in place instead of switching to
        // the game state.
        if (Application.loadedLevelName != "titleMenu")
        {
            GameManager.SetGameGameState();
        }
    }

    /// <summary>
    /// Returns true only when the file exists and deserializes as SaveData. Any exception,
    /// including a failed cast, is caught and returns false, and data keeps its previous value.
    /// </summary>
    public bool LoadSaveDataOnly(string filePath)
    {
        if (! File.Exists(filePath))
        {
            return false;
        }

        Stream stream = File.Open(filePath, FileMode.Open);

        if (stream != null)
        {
            try
            {
                BinaryFormatter bFormatter = new BinaryFormatter();
                bFormatter.Binder = new VersionDeserializationBinder(); 
                data = (SaveData) bFormatter.Deserialize(stream);

                stream.Close();

                return true;
            }
            catch (Exception)
            {
                stream.Close();

                return false;
            }
        }

        return false;
    }
}

/// <summary>
/// Resolves each serialized type by name inside the executing assembly, replacing the assembly name
/// stored in the file; when either name is null or empty it returns null.
/// </summary>
public sealed class VersionDeserializationBinder : SerializationBinder
{

    public override Type BindToType(string assemblyName, string typeName)
    {
        if (!string.IsNullOrEmpty(assemblyName) && !string.IsNullOrEmpty(typeName))
        {
            assemblyName = Assembly.GetExecutingAssembly().FullName;

            // The following line of code returns the type.
            return Type.GetType(String.Format("{0}, {1}", typeName, assemblyName));
        }

        return null;
    }
}
