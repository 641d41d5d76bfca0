/// <summary>
/// A serializable enum naming either no action or a save.
/// </summary>
[System.Serializable]
public enum Action
{
    None,
    Save
}
