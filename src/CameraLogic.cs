using UnityEngine;

/// <summary>
/// Base class for classes, which determine camera's behaviour in any conditions.
/// </summary>
public class LogicToken
{
	public LogicToken()
	{
	}

	public virtual void Update(GameObject owner)
	{
	}

	public virtual bool IsFinished
	{
		get { return false; }
	}

}


public class CameraLogic : MonoBehaviour
{
	/// <summary>
	/// Null means the camera is not driven and stays where it is.
	/// </summary>
	private LogicToken currentToken = null;

	// Use this for initialization
	void Start () {
	
	}
	
	void LateUpdate()
	{
		// Runs in LateUpdate so the camera moves after objects have finished their Update.
		if (currentToken != null)
			currentToken.Update(this.gameObject);

	}

	public void SetToken(LogicToken token)
	{
		currentToken = token;
	}

	public T GetToken<T>() where T: LogicToken {
		// Returns null if the current token is not a T.
		return currentToken as T;

	}

	
}
