/*
 * Drives one in-game skill button: deploying the skill, its cooldown display and how many uses
 * remain. init reads the skill specs. activated checks that the player can deploy, finds a spawn
 * position, records the use and starts handleDropItem. After the activation delay, handleDropItem
 * either drops the item from above or places it directly, then calls onDropComplete to reset and
 * activate it. Update runs every frame to fill the cooldown image, expire uses from _instances and
 * set whether the button can be pressed. _instances stays oldest first because uses are only
 * appended.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class SkillSlot: MonoBehaviour
{
	public int	skillIndex;
	public GameObject	cooldownBase;
	public Image	cooldownImage;
	public Image	iconImage;
	public GameObject instanceCountBase;
	public Image instanceCountFill;
	public Text instanceCountText;
	public Text cooldownText;
	public SkillIds id;
	public HealthHandler	playerHealthHandler;

	private SoundIds			_useSoundId;
	private GameObject			_skillOwner;
	private float				_cooldownTime;
	private float				_skillDuration;
	private float				_skillDelay;
	private int					_maxInstanceCount;
	private float				_timestamp;
	/// <summary>
	/// Only uses of skills with a positive duration are added here; each one leaves after
	/// _cooldownTime.
	/// </summary>
	private List<SkillInstance> _instances;
	private float				_targetFillAmount;

	Button					_button;
	bool					_buttonInteractable;

	int						_currentInstanceCount;
	float					_durationBetweenUsages = 3.0f;
	int						_previousTimeDisplayed = -1;

	void	Start()
	{
		_button = GetComponent<Button>();
		_buttonInteractable = true;
	}

	void	Update()
	{
		// Single-use skills count down from the last activation. With every use taken, the oldest
		// use's cooldown is shown; with some taken, the newest use fills over the fixed
		// three-second gap. Example: cooldown 10 and a use at 100 give, at 104, a time of 0.4 and
		// a label of 6.
		float	time = 1.0f;
		int		display = _previousTimeDisplayed;
		if (_maxInstanceCount == 1)
		{
			time = (Time.time - _timestamp) / _cooldownTime;
			if (time > 1.0f)
				time = 1.0f;
			display = (int)(_cooldownTime - (Time.time - _timestamp));
		}
		else if (_instances.Count == _maxInstanceCount)
		{
			time = (Time.time - _instances[0].timestamp) / _cooldownTime;
			display = (int)(_cooldownTime - (Time.time - _instances[0].timestamp));
		}
		else if (_instances.Count > 0)
		{
			time = (Time.time - _instances[_instances.Count - 1].timestamp) / _durationBetweenUsages;
			display = (int)(_durationBetweenUsages - (Time.time - _instances[_instances.Count - 1].timestamp));
		}

		// only rebuild the text when the displayed value changes,
		// so that no new string is created on the heap every frame
		if(_previousTimeDisplayed != display)
		{
			if (cooldownText)
				cooldownText.text = display.ToString();
			_previousTimeDisplayed = display;
		}

		if (time > 1.0f)
			time = 1.0f;

		if (cooldownImage)
			cooldownImage.fillAmount = time;

		if (cooldownBase)
		{
			if (time >= 1.0f)
			{
				if (cooldownBase.activeSelf)
					cooldownBase.SetActive (false);
			}
			else
			{
				if (!cooldownBase.activeSelf)
					cooldownBase.SetActive (true);
			}
		}

		// Walking backwards keeps RemoveAt from shifting entries not yet checked. The next use
		// then gets its own cooldown measured from now. Example: cooldown 10 with uses at 100 and
		// 104; at 110.1 the first leaves and the second gets 3.9 s, so its fill runs from 0 now to
		// full at 114.
		for (int i = _instances.Count - 1; i >= 0; i--)
		{
			if (Time.time - _instances[i].timestamp > _cooldownTime)
			{
				updateInstanceCount (-1);
				_instances.RemoveAt(i);

				if (_instances.Count > i)
				{
					_instances[i].tempStamp = Time.time;
					_instances[i].ownCooldown = _cooldownTime - (_instances[i].tempStamp - _instances[i].timestamp);
				}
			}
		}
		if (instanceCountFill)
		{
			if (_instances.Count > 0)
			{
				if (_instances[0].tempStamp != -1)
				{
					_targetFillAmount = (Time.time - _instances[0].tempStamp) / _instances[0].ownCooldown;
				}
				else
				{
					_targetFillAmount = (Time.time - _instances[0].timestamp) / _cooldownTime;
				}
				instanceCountFill.fillAmount = _targetFillAmount;
			}
			else
			{
				instanceCountFill.fillAmount = 1;
			}
		}

		if (_button)
		{
			if (_buttonInteractable)
			{
				// The button stays off while every use is taken or while setButtonInteractable has
				// disabled it.
				if (_instances.Count == _maxInstanceCount)
				{
					_button.interactable = false;
				}
				else
				{
					_button.interactable = true;
				}
			}
			else
			{
				_button.interactable = false;
			}
		}
	}

	public	bool	isInCooldown()
	{
		// init sets _timestamp far in the past so a fresh slot is not in cooldown.
		return (Time.time - _timestamp < _cooldownTime);
	}

	public	void	setButtonInteractable (bool interactable)
	{
		_buttonInteractable = interactable;
	}

	public void init(SkillSpecs specs, GameObject skillOwner)
	{
		if (specs != null)
		{
			_skillOwner		= skillOwner;
			_cooldownTime	= specs.getCooldown();
			_skillDuration	= specs.duration;
			float reductionBonusPct = GameData.Instance.getSkillValue(GameData.Instance.getSkills().PassiveDecreaseItemsCooldown.Id, 0, null);
			// Example: a 20% passive reduction gives 0.8, which turns a 5 s activation time into 4
			// s.
			float reductionAmount = 1.0f - reductionBonusPct / 100f;
			_skillDelay = specs.activationTime*reductionAmount;
			_maxInstanceCount = specs.getMaxInstanceCount();
			_instances		= new List<SkillInstance>();
			if (instanceCountBase != null)
			{
				if (_maxInstanceCount == 1)
					instanceCountBase.SetActive(false);
				else
					instanceCountBase.SetActive(true);
			}
			if (iconImage != null)
				iconImage.sprite = specs.icon;

			id				= specs.id;
			_useSoundId	= specs.useSound;
			_timestamp		= -10000;
		}
		// Runs even when specs is null, so the count text is still refreshed.
		updateInstanceCount (0);
	}

	public void setSkillDelay(float delay)
	{
		_skillDelay = delay;
	}

	void	updateInstanceCount(int amount)
	{
		_currentInstanceCount += amount;
		// Clamped at zero. The label shows uses left, so a maximum of 3 with 1 in use shows 2.
		if (_currentInstanceCount < 0)
			_currentInstanceCount = 0;

		if (instanceCountText)
			instanceCountText.text = "" + (_maxInstanceCount - _currentInstanceCount);
	}

	void initializeLiveEventBonuses (GameObject skillObject)
	{
		// The live event damage bonus goes to whichever of the two damage components the skill
		// object has.
		float damageBonus = LiveEventsController.getLiveEventSkillDamageBonus (this.id);

		// initialize damage bonus for self exploder
		SelfExploder selfExploder = skillObject.GetComponent<SelfExploder> ();
		if (selfExploder)
			selfExploder.damageLiveEventModifier = damageBonus;

		// initialize damage bonus for skill attack handler
		AttackHandler skillAttackHandler = skillObject.GetComponent<AttackHandler> ();
		if (skillAttackHandler)
			skillAttackHandler.damageLiveEventModifier = damageBonus;
	}

	public int getInstanceCount()
	{
		return _currentInstanceCount;
	}

	public	void	activated()
	{
		// Deploying needs either no cooldown overlay at all, or the overlay hidden with the player
		// alive and active in the scene.
		if (cooldownBase == null || (!cooldownBase.activeSelf && !playerHealthHandler.isDead() && playerHealthHandler.gameObject.activeInHierarchy))
		{
			GameObject go = ListConfig<SkillSpecs, SkillIds>.getFromPool(id);
			go.SetActive(false);
			Activatable act = go.GetComponent<Activatable>();
			act.setOwner(_skillOwner);

			if (GameData.Instance.isLiveEventSession())
				this.initializeLiveEventBonuses (go);

			Vector3[] positions = act.getSpawnPosition();
			Vector3? position = null;
			if (act.dropFromOrbit)
			{
				// For orbital drops, each candidate is tested with a 0.5-radius sphere cast 5
				// units down from 3 units above it; the first candidate that touches only the
				// terrain plane wins.
				for (int i = 0; position == null && i < positions.Length; ++i)
				{
					RaycastHit[] hits = Physics.SphereCastAll(new Ray(positions[i] + Vector3.up * 3, Vector3.down), 0.5f, 5.0f);

					int terrainPlaneLayer = LayerMask.NameToLayer("TerrainPlane");

					position = positions[i];

					// any hit on something other than the "TerrainPlane" layer blocks this spawn position
					for (int h = 0; h < hits.Length; ++h)
					{
						if (hits[h].collider.gameObject.layer != terrainPlaneLayer)
						{
							position = null;
							break;
						}
					}
				}
			}
			else
			{
				if (positions.Length > 0)
				{
					position = positions[0];
				}
			}

			// Without a clear position nothing is recorded, so cooldown and counts are untouched.
			if (position == null)
				return;

			_timestamp = Time.time;

			updateInstanceCount(1);
			AudioManager.Instance.playSound(_useSoundId);


			if (act.dropFromOrbit)
			{
				GameObject beacon = ListConfig<PoolSpecs, PoolIds>.getFromPool(PoolIds.POOLED_ITEM_BEACON);
				beacon.transform.position = (Vector3)position;
				// The beacon gets the same delay that handleDropItem waits, so it marks the spot
				// until the item arrives.
				beacon.GetComponent<ItemBeacon>().init(_skillDelay);
			}

			SkillInstance instance = new SkillInstance();
			// Every use bumps the count, but only skills with a duration are tracked in _instances
			// for expiry.
			if (_skillDuration > 0)
			{
				instance.isDead = false;
				instance.timestamp = Time.time;
				_instances.Add(instance);
			}
			StartCoroutine(handleDropItem(_skillDelay, act.dropFromOrbit, (Vector3)position, instance));

			GameData.Instance.recordItemUsed(skillIndex);
			AudioManager.Instance.playSound(SoundIds.SOUND_VOICE_DEPLOYING);
		}
	}

	IEnumerator onDropComplete(float delay, Activatable item, Vector3 position, SkillInstance inst)
	{
		// Scaled-time wait, so it pauses while the time scale is zero.
		yield return new WaitForSeconds(delay);

		// A null item means a direct placement, so the object is taken from the pool here and
		// stored on the use.
		if (item == null)
		{
			GameObject go = ListConfig<SkillSpecs, SkillIds>.getFromPool(id);
			item = go.GetComponent<Activatable>();
			inst.skillObject = go;
		}
		IResetable[] resets =  item.GetComponentsInChildren<IResetable>();
		for (int i = 0; i < resets.Length; ++i)
		{
			resets[i].reset();
		}
		item.gameObject.transform.position = position;
		item.gameObject.SetActive(true);
		float endTime = -1f;

		if (_skillDuration > 0)
		{
			// An end time of -1 is passed for skills without a duration.
			endTime = Time.time + _skillDuration;
		}
		item.activate(endTime);

		LineRenderer lr = item.GetComponent<LineRenderer>();
		if (lr && item.dropFromOrbit)
		{
			lr.enabled = false;
			AudioManager.Instance.playSound(SoundIds.SOUND_PIONEER_WARP_PART2);
		}
	}

	IEnumerator handleDropItem(float delay, bool isDropped, Vector3 position, SkillInstance inst)
	{
		yield return new WaitForSeconds(delay);

		if (isDropped)
		{
			GameObject go = ListConfig<SkillSpecs, SkillIds>.getFromPool(id);
			Activatable item = go.GetComponent<Activatable>();
			inst.skillObject = go;
			float dropTime = 0.5f;
			item.gameObject.SetActive(true);
			// The item starts 100 units above the target and is tweened down over 0.5 s;
			// onDropComplete waits the same time before activating it.
			item.gameObject.transform.position = position + Vector3.up * 100f;
			iTween.MoveTo(item.gameObject, position, dropTime);
			StartCoroutine(onDropComplete(dropTime, item, position, inst));
			AudioManager.Instance.playSound(SoundIds.SOUND_PIONEER_WARP_PART1);
		}
		else
		{
			StartCoroutine(onDropComplete(0.0f, null, position, inst));
		}
	}
}
