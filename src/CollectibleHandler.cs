/*
 * Makes a spinning pickup that ignores players for its first second. After that, each frame it
 * looks for a player within ATTRACT_DISTANCE on the XZ plane and keeps the first one it finds. It
 * then homes toward that player's collider each frame. Once close enough, it credits the currency
 * to the player's PlayerController, plays an optional sound, shows a pooled floating label and
 * removes itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class CollectibleHandler : MonoBehaviour
{
	// VARIABLES ----------------------------------------------------------------

	public CoinsSources coinSource;
	public SoundIds pickupSoundId = SoundIds.SOUND_NONE;
	public GameCurrency currencyType;
	public int currencyAmount = 1;
	/// <summary>
	/// Static rather than const, so one value is shared by every collectible and can be changed at
	/// runtime.
	/// </summary>
	public static float ATTRACT_DISTANCE = 3.0f;
	private const float MOVE_SPEED = 10.0f;
	
	private float _collectDistance;
	private Collider _attractedPlayerCollider;
	private float _activeAttractTime;
	

	// STANDARD METHODS ---------------------------------------------------------

	private void Start()
	{
		_activeAttractTime = Time.time + 1.0f;
		transform.rotation = Quaternion.Euler(0, Random.Range(0f, 360f), 0);
		// Only the x scale is used. For example, radius 0.5 at scale 2 gives 0.5*2+1 = 2.0, so
		// collection needs a squared distance under 4. A CapsuleCollider must be present.
		_collectDistance = GetComponent<CapsuleCollider>().radius * transform.localScale.x + 1.0f;
	}
	
	private void Update()
	{
		transform.Rotate(0, Time.deltaTime * 180, 0);

		// look for a player to attract to
		if(_attractedPlayerCollider == null && Time.time > _activeAttractTime)
		{
			List<GameObject> players = LevelController.Instance.getPlayers();
			for(int i = 0; i < players.Count; i++)
			{
				Collider collider = players[i].GetComponent<Collider>();
				if(collider != null)
				{
					// use a bounding box to cheap-check for collisions before calculating magnitude
					Vector3 myPosition = transform.position;
					Vector3 targetPosition = collider.transform.position;
					// The square box is 2*ATTRACT_DISTANCE wide and contains the attraction
					// circle. It only rules players out, so the circle test below is still needed.
					bool isCollidingOnXZ = ((targetPosition.x < myPosition.x + ATTRACT_DISTANCE)
					                && (targetPosition.z < myPosition.z + ATTRACT_DISTANCE)
					                && (targetPosition.x > myPosition.x - ATTRACT_DISTANCE)
					                && (targetPosition.z > myPosition.z - ATTRACT_DISTANCE));
					
					if(isCollidingOnXZ)
					{
						// get distance on x & z axes
						myPosition.y = 0;
						targetPosition.y = 0;
						// Squared distances avoid a square root. With 3.0, an offset of (2,2)
						// gives 8 < 9 and attracts, while (2.5,2.5) passes the box but gives 12.5
						// and does not.
						float distance = (myPosition - targetPosition).sqrMagnitude;
						if(distance < ATTRACT_DISTANCE * ATTRACT_DISTANCE)
						{
							_attractedPlayerCollider = collider;
							break;
						}
					}
				}
			}
		}

		// move towards player
		if(_attractedPlayerCollider)
		{
			// Moves MOVE_SPEED units per second toward the collider's bounds center, independent
			// of frame rate.
			transform.position += (_attractedPlayerCollider.bounds.center - transform.position).normalized * Time.deltaTime * MOVE_SPEED;

			// check for player collection
			if((transform.position - _attractedPlayerCollider.transform.position).sqrMagnitude < _collectDistance * _collectDistance)
			{
				_attractedPlayerCollider.gameObject.GetComponent<PlayerController>().RecordCollectible(currencyType, currencyAmount, coinSource);
				if(pickupSoundId != SoundIds.SOUND_NONE)
				{
					AudioManager.Instance.playSound(pickupSoundId);
				}

				string text = "COINS_DROP";
				Color color = new Color(1f, 0.93f, 0f);
				// Gems get a green label and other currencies a yellow one.
				if(currencyType == GameCurrency.GEMS)
				{
					text = "GEMS";
					color = new Color(0.08f, 0.82f, 0.18f);
				}
				GameObject floaterText = ListConfig<PoolSpecs, PoolIds>.getFromPool(PoolIds.POOLED_CANVAS_FLOATER_TEXT);
				floaterText.transform.position = transform.position + Vector3.up;
				TextFloatFade floater = floaterText.GetComponent<TextFloatFade>();
				floater.Animate();
				floater.text.text = Localizer.Instance.getLocalizedText(text) + " +" + currencyAmount;
				floater.text.color = color;
				
				// Deactivating first hides the object right away, because Destroy only takes
				// effect at the end of the frame.
				gameObject.SetActive(false);
				Destroy(gameObject);
			}
		}
	}
}
