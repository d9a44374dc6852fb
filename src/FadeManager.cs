/*
 * Keeps one FadeManager across scene loads: the first instance registers itself and survives, and
 * later copies destroy their own GameObject.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class FadeManager : MonoBehaviour
{
	public GameObject Fade;

	public static FadeManager Instance
	{
		get;
		private set;
	}

	protected virtual void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			Destroy(gameObject);
			return;
		}
	}

	protected virtual void OnDestroy()
	{
		if (Instance == gameObject)
		{
			Instance = null;
		}
	}
}
