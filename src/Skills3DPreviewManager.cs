/*
 * Instantiates the preview prefab under SkillsParent in Awake and stores its Skills3DPreview, so
 * other scripts can reach the preview after this Awake has run.
 */
using UnityEngine;


public class Skills3DPreviewManager : MonoBehaviour
{
	public Transform SkillsParent;
	public GameObject Skills3DPrefab;

	public Skills3DPreview Skills3DPreview;

	public void Awake()
	{
		GameObject skills3DPrefab = (GameObject)Instantiate(Skills3DPrefab, SkillsParent);
		Skills3DPreview = skills3DPrefab.GetComponent<Skills3DPreview>();
	}
}
