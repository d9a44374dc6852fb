/*
 * Animates an XP reward as ten sprites flying from a source point to the top bar. AnimateXp first
 * registers the total with the top bar as delayed XP, then splits it among the sprites. Each
 * sprite reports its share through XpReachTarget when its transport completes, and the top bar
 * adds it then.
 */
using UnityEngine;
using System.Collections;

public class XpToTopbarTransportHandler : MonoBehaviour {

	public GameObject FlyingXpsPrefab;
	public Transform XpTransportTargetPosition;
	public Transform XpTransportSourcePosition;
	public Vector3 TransportPositionOffset = Vector3.zero; //Offset XP animation start.
	public float ZElementPositionStep; //Offset Z position for each Xp element.
	public bool AngleSwing = true;

	private TopBarHandler TopBar;
	private int NumberXpOfElements = 10; //amount of sprites

	public void Awake () {
		TopBar = FindObjectOfType<TopBarHandler>().GetComponent<TopBarHandler>();
	}

	private void AnimateXps(int Amount) {
		// Integer division puts the remainder on the last sprite. With 25 XP each sprite carries 2
		// and the last carries 2 + 5 = 7. With 7 XP the first nine carry 0 and the last carries 7.
		int NumberXpPerElement = Amount / NumberXpOfElements;
		for (int i = 0; i < NumberXpOfElements; i++) {
			int ThisElementAmount = NumberXpPerElement;
			Amount -= ThisElementAmount;
			// add leftover to the last element.
			if (i == NumberXpOfElements-1 && Amount > 0) {
				ThisElementAmount += Amount;
			}

			// Sprites launch 0.1 seconds apart, from 0 to 0.9 seconds.
			StartCoroutine(FlyXps(i, i/10.0f, ThisElementAmount));
		}
	}

	IEnumerator FlyXps(int i, float delay, int XpCount) {
		yield return new WaitForSeconds(delay);

		float x = Random.Range(0, 0);
		float y = Random.Range(0, 0);

		// This is the integer overload, so the tilt is a whole number of degrees from -45 to 44.
		float angle = Random.Range(-45, 45);

		if (!AngleSwing) {
			angle = 0;
		}

		Vector3 Position = XpTransportSourcePosition.position + new Vector3(x, y, 0) + TransportPositionOffset;

		if (ZElementPositionStep != 0){
			Position.z += i * ZElementPositionStep;
		}

		GameObject XpObj = Instantiate(FlyingXpsPrefab, Position, Quaternion.Euler(new Vector3(0, 0, angle)));
		XpObj.transform.SetParent(XpTransportTargetPosition);
		ResourceFlyToTargetInMenuHandler FlyHandler = XpObj.GetComponent<ResourceFlyToTargetInMenuHandler>();
		FlyHandler.SetCurrencyFlyTarget(XpTransportTargetPosition.gameObject);
		FlyHandler.SetNumberOfTransportedResource(XpCount);
		FlyHandler.SetTransportPositionOffset(TransportPositionOffset);
		//Connect events for when the final XP sprite reaches its target.
		FlyHandler.OnTrasportCompleteAction += XpReachTarget;
		FlyHandler.Animate();
	}

	public void AnimateXp(int Amount, int PlayerLevel, int PlayerXP) {
		TopBar.AddDelayedXpAmount(Amount, PlayerLevel, PlayerXP);
		AnimateXps(Amount);
	}

	public void XpReachTarget(int XpAmountTransported) {
		TopBar.AddFlyingXp(XpAmountTransported);
	}
}
