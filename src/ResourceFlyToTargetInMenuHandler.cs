/*
 * Plays a three-stage iTween animation that pops a resource icon into view, scatters it, shrinks
 * it, flies it to a target and then reports the transported amount. Callers set the target, amount
 * and callback before calling Animate. Each stage is started from the onComplete callback of the
 * stage before it, so the stages are chained by method name. On arrival the icon plays a coin
 * sound, is parked off-screen and is destroyed two seconds later.
 */
using System.Collections;
using UnityEngine;

public class ResourceFlyToTargetInMenuHandler : MonoBehaviour
{
	/// <summary>
	/// Destination of the final flight; Animate does nothing while it is null.
	/// </summary>
	private GameObject CurrencyFlyTarget;

	/// <summary>
	/// Receives NumberOfTransportedResource when the flight ends; may be left null.
	/// </summary>
	public System.Action<int> OnTrasportCompleteAction;

	public int Id;
	private int NumberOfTransportedResource;
	/// <summary>
	/// Seconds per tween; the scale steps are the uniform sizes reached at the end of stages 1, 2
	/// and 3.
	/// </summary>
	public float AnimationStageTime = 0.5f;
	public float ScaleStep1=3;
	public float ScaleStep2=2;
	public float ScaleStep3=1;
	private Vector3 TransportPositionOffset = Vector3.zero;

	public void SetCurrencyFlyTarget(GameObject Target)
	{
		CurrencyFlyTarget = Target;
	}

	public void SetNumberOfTransportedResource(int NumberToSet)
	{
		NumberOfTransportedResource = NumberToSet;
	}

	public void SetTransportPositionOffset(Vector3 NewTransportPositionOffset)
	{
		TransportPositionOffset = NewTransportPositionOffset;
	}

	public void Animate()
	{
		if(CurrencyFlyTarget != null)
		{
			gameObject.SetActive(true);
			// Starting from zero scale lets the first tween grow the object into view.
			gameObject.transform.localScale = Vector3.zero;
			AnimationStage1();
		}
	}

	void AnimationStage1()
	{
		Hashtable lResizeTo = new Hashtable();
		lResizeTo.Add ("easeType", iTween.EaseType.easeOutSine);
		lResizeTo.Add("scale", Vector3.one * ScaleStep1);
		lResizeTo.Add("time", AnimationStageTime);
		lResizeTo.Add("islocal", false);
		// iTween calls this method by name on this object; only the scale tween carries it, so the
		// scale tween alone advances to stage 2.
		lResizeTo.Add("onComplete", "OnStage1Complete");

		iTween.ScaleTo(gameObject, lResizeTo);

		// Integer overload, so each offset is a whole number from -4 to 3.
		float lPositionOffsetX = Random.Range(-4, 4);
		float lPositionOffsetY = Random.Range(-4, 4);
		// rotation.z is a quaternion component, not an angle: a positive value sends the icon
		// left, otherwise right, while Y keeps its random sign.
		if(gameObject.transform.rotation.z>0)
		{
			lPositionOffsetX = Mathf.Abs(lPositionOffsetX)*-1;
		}
		else
		{
			lPositionOffsetX = Mathf.Abs(lPositionOffsetX);
		}

		Hashtable lMoveTo = new Hashtable();
		lMoveTo.Add ("easeType", iTween.EaseType.easeOutSine);
		lMoveTo.Add("position", gameObject.transform.position + new Vector3(lPositionOffsetX, lPositionOffsetY, 0));
		lMoveTo.Add("time", AnimationStageTime);
		lMoveTo.Add("movetopath", false);
		lMoveTo.Add("isrect", false);
		iTween.MoveTo(gameObject, lMoveTo);
	}

	void OnStage1Complete()
	{
		AnimationStage2();
	}

	void AnimationStage2()
	{
		Hashtable lResizeTo = new Hashtable();
		lResizeTo.Add ("easeType", iTween.EaseType.easeInSine);
		lResizeTo.Add("scale", Vector3.one * ScaleStep2);
		lResizeTo.Add("time", AnimationStageTime);
		lResizeTo.Add("islocal", false);
		lResizeTo.Add("onComplete", "OnStage2Complete");

		iTween.ScaleTo(gameObject, lResizeTo);
	}

	void OnStage2Complete()
	{
		AnimationStage3();
	}

	void AnimationStage3()
	{
		Hashtable lMoveTo = new Hashtable();
		lMoveTo.Add ("easeType", iTween.EaseType.easeInSine);
		// The target position is read when this stage starts, so later moves of the target are not
		// followed.
		lMoveTo.Add("position", CurrencyFlyTarget.transform.position);
		lMoveTo.Add("time", AnimationStageTime);
		lMoveTo.Add("movetopath", false);
		lMoveTo.Add("isrect", false);
		lMoveTo.Add("delay", 0.01f);
		lMoveTo.Add("onComplete", "OnTransportComplete");
		lMoveTo.Add("onUpdate", "OnTransportUpdate");
		iTween.MoveTo(gameObject, lMoveTo);

		Hashtable lResizeTo = new Hashtable();
		lResizeTo.Add ("easeType", iTween.EaseType.linear);
		lResizeTo.Add("scale", Vector3.one * ScaleStep3);
		lResizeTo.Add("time", AnimationStageTime);
		lResizeTo.Add("islocal", false);

		iTween.ScaleTo(gameObject, lResizeTo);
	}

	void OnTransportComplete()
	{
		if(OnTrasportCompleteAction != null)
		{
			OnTrasportCompleteAction(NumberOfTransportedResource);
		}

		// The pitch set below ranges from 1.9 to 2.1.
		SoundSpecs lSoundSpecs = ListConfig<SoundSpecs, SoundIds>.getSpecs(SoundIds.SOUND_COLLECT_COIN);
		//needed to have more changes on similar sounds playing 1 after another
		lSoundSpecs.Pitch = 2+Random.Range(-0.1f, 0.1f);
		AudioManager.Instance.playSound(lSoundSpecs, false);
		// just hide it away til it will be destroyed
		gameObject.transform.position = new Vector3(-1000, -1000, 0);
		// Invoke calls DestroySelf by name after two seconds of scaled game time.
		Invoke("DestroySelf", 2);
	}

	void DestroySelf()
	{
		Destroy(gameObject);
	}
}
