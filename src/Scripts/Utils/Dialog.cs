/*
 * Parses dialog XML into named sequences of line elements, keeping the names in document order,
 * and steps through one chosen sequence. LoadFromString must run first. SetCurrentKey then selects
 * a sequence and puts the cursor on its first line, the three getters read attributes of the line
 * under the cursor, and Next moves the cursor on. GetAllCharacterKeys lists each distinct
 * character attribute across all sequences.
 */
using System.Collections.Generic;
using System.Xml;

// Named sequences of lines read from XML:
// <dialog><sequence name="Intro"><line character="master" text="intro1" action="Move" /></sequence></dialog>
// A line's text is a key of the dialog's localization; its action is read by DialogPlayer.
public class Dialog
{
    private List<string> keys = new List<string>();
    private Dictionary<string, List<XmlElement>> sequences = new Dictionary<string, List<XmlElement>>();
    private List<XmlElement> current = new List<XmlElement>();
    private int index;

    public void LoadFromString(string text)
    {
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(text);
        keys.Clear();
        sequences.Clear();
        // GetElementsByTagName searches all descendants. A repeated name is listed twice in keys,
        // while the map keeps the later sequence.
        foreach (XmlElement sequence in doc.DocumentElement.GetElementsByTagName("sequence"))
        {
            List<XmlElement> lines = new List<XmlElement>();
            foreach (XmlElement line in sequence.GetElementsByTagName("line"))
            {
                lines.Add(line);
            }
            keys.Add(sequence.GetAttribute("name"));
            sequences[sequence.GetAttribute("name")] = lines;
        }
    }

    public string GetFirstKey()
    {
        return keys[0];
    }

    public void SetCurrentKey(string key)
    {
        // An unknown name throws KeyNotFoundException and leaves the cursor where it was.
        current = sequences[key];
        index = 0;
    }

    public bool Next()
    {
        // With three lines, Next returns true, true, then false. After false, the getters throw
        // because index equals the count.
        index++;
        return index < current.Count;
    }

    public List<string> GetAllCharacterKeys()
    {
        List<string> characters = new List<string>();
        foreach (List<XmlElement> lines in sequences.Values)
        {
            foreach (XmlElement line in lines)
            {
                if (!characters.Contains(line.GetAttribute("character")))
                {
                    characters.Add(line.GetAttribute("character"));
                }
            }
        }
        return characters;
    }

    public string GetCharacter()
    {
        return current[index].GetAttribute("character");
    }

    public string GetLineKey()
    {
        return current[index].GetAttribute("text");
    }

    public string GetAction()
    {
        return current[index].GetAttribute("action");
    }
}
