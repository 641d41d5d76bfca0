using System.Collections.Generic;
using System.Xml;
using UnityEngine;

// Localized lines read from XML:
// <localization languages="fr en"><line key="play" fr="Jouer" en="Play" /></localization>
// A language is an index into the languages: 0 French, 1 English (PlayerPrefs "Language").
public class Localization
{
    private string[] languages = new string[0];
    private Dictionary<string, XmlElement> lines = new Dictionary<string, XmlElement>();

    public void LoadFromString(string text)
    {
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(text);
        languages = doc.DocumentElement.GetAttribute("languages").Split(' ');
        lines.Clear();
        foreach (XmlElement line in doc.DocumentElement.GetElementsByTagName("line"))
        {
            lines[line.GetAttribute("key")] = line;
        }
    }

    public string GetLine(string key)
    {
        return GetLine(key, PlayerPrefs.GetInt("Language"));
    }

    public string GetLine(string key, int language)
    {
        XmlElement line;
        if (key == null || !lines.TryGetValue(key, out line) || language < 0 || language >= languages.Length)
        {
            return key;
        }
        return line.GetAttribute(languages[language]);
    }
}
