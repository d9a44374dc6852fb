/// <summary>
/// Inspector-edited integer range.
/// </summary>
[System.Serializable]
public class IntRange
{
    public int Min;
    public int Max;
}
