/// <summary>
/// Serializable item names, with Bow equal to Arrow and Sling equal to Stones, plus item stats.
/// </summary>
[System.Serializable]
public enum ItemName
{
    None,
    Bo,
    Arrow,
    Stones,
    Graple,
    Bow = Arrow,
    Sling = Stones
}

[System.Serializable]
public struct Item
{
    public float power;
    public float range;
    public int ammo;
    public bool enabled;
}
