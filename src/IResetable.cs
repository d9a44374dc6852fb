/// <summary>
/// Object that exposes a single parameterless reset method.
/// </summary>
public interface IResetable
{
	void reset();
}
