/// <summary>
/// Object that is set up through a single parameterless Init call.
/// </summary>
public interface IInitializable
{
	void Init();
}
