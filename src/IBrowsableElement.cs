/// <summary>
/// UI element that can be shown, labelled, toggled browsable and identified by a custom tag.
/// </summary>
public interface IBrowsableElement
{
    void SetActive(bool active);
    void SetBrowsable(bool enabled);
    bool IsBrowsable();
    void SetLabel(string text);

    string CustomTag
    {
        get;
    }

}
