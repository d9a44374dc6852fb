/// <summary>
/// One scheduled attack on the base, kept in the saved BaseBuilderData. Times are system
/// timestamps in seconds; ConfigIndex is the AttackHours entry it was scheduled from.
/// </summary>
[System.Serializable]
public class BaseAttack
{
    public long Start;
    public long End;
    public int ConfigIndex;
    public BaseAttackState State;
}
