/// <summary>
/// One rolled bonus of a weapon; targetEffect is "burning", "chilled", "poisoned" or "bleeding".
/// </summary>
[System.Serializable]
public class Affix
{
    public AffixType type;
    public float value;
    public string targetEffect;
}
