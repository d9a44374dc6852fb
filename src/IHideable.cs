/// <summary>
/// Object whose hidden state is set by SetHidden and read back through IsHidden.
/// </summary>
public interface IHideable
{
    void SetHidden(bool hide);
    bool IsHidden {
        get;
    }
}
