/// <summary>
/// Item that answers a touch with a bool from touched().
/// </summary>
public interface ITouchableItem
{
    bool touched();
}
