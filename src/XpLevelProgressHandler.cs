/*
 * Animates the end-of-session XP reward: a number counting up, a level bar filling, level-up pops
 * and a looping count sound. SetLevelInformationBeforeAddXP supplies the level and leftover XP
 * from before the reward. Every setLevelProgress call adds XP on top of that base, starting with
 * setLevelProgress(0) in OnEnable, so the base has to be set before the object is enabled. After
 * EnabledDelay, increaseVisualXp sets the target and Update eases a counter toward it each frame.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;

public class XpLevelProgressHandler : MonoBehaviour
{
	public Canvas parentCanvas;
	public Image levelFillImage;
	public Image progressIndicator;
	public Text playerXpText;
	public Text currentLevelText;
	public Text nextLevelText;

	[Tooltip("Can Be null")]
	public Text XpTextToUpdate;

	public float ProgressAnimationTime = 1.5f;
	public float EnabledDelay = 1.8f;

	private AudioSource _expLoopSound;

	private int _visualLevel;
	private float _visualXpCounter;
	private float _visualXpTarget;
	private int prevLevel;
	private int prevXpRest;
	private bool Started;

	private Coroutine scaleIn;

	/// <summary>
	/// These default to 1 so GetTotalXp is unscaled when no override applies; Awake replaces them
	/// from the live event or from resource attributes.
	/// </summary>
	private float _xpMultiplierForEnemies = 1.0f;
	private float _xpMultiplierForObjectives = 1.0f;
	
	private void Awake()
	{
		if(GameData.Instance.isLiveEventSession())
		{
			_xpMultiplierForEnemies = GameData.Instance.getSessionLiveEvent().xpMultiplierForEnemies;
		}
		else
		{
			_xpMultiplierForEnemies = SWRVE.GetResourceAttribute("Gameplay", "XpMultiplierForEnemies", 1.0f);
		}
		_xpMultiplierForObjectives = SWRVE.GetResourceAttribute("Gameplay", "XpMultiplierForObjectives", 1.0f);
	}

	public void OnEnable()
	{
		_expLoopSound = ListConfig<SoundSpecs, SoundIds>.getSpecs(SoundIds.SOUND_EXP_LOOP).getSource(ListConfig<SoundSpecs, SoundIds>.getSpecs(SoundIds.SOUND_EXP_LOOP).sounds[0]);
		_expLoopSound.loop = true;

		_visualXpCounter = 0f;
		_visualXpTarget = 0f;
		_visualLevel = GameData.Instance.getPlayerLevel();

		int totalXp = GetTotalXp();
		// iTween calls updateTotalXp by name with each interpolated value from 0 to the total,
		// after the same delay as the bar.
		iTween.ValueTo(gameObject, iTween.Hash(
				"from", 0,
				"to", totalXp,
				"time", ProgressAnimationTime,
				"delay", EnabledDelay,
				"easeType", iTween.EaseType.linear,
				"onupdate", "updateTotalXp"
				));

		StartCoroutine(increaseVisualXp(EnabledDelay, totalXp));
		if (totalXp > 0)
		{
			StartCoroutine(startCountingSound(EnabledDelay));
		}

		setLevelProgress(0);
	}

	private void OnDisable()
	{
		_expLoopSound.Stop();
		_expLoopSound.loop = false;
	}

	private void updateTotalXp(float value)
	{
		if(XpTextToUpdate != null)
		{
			// Positive values get a plus sign and are truncated, so 12.7 shows as +12; zero shows
			// as 0.
			XpTextToUpdate.text = value > 0 ? "+" + (int)value : "" + (int)value;
		}

	}
	public int GetTotalXp()
	{
		float objectivesXpWithMultiplier = (GameData.Instance.getSessionMandatoryObjectivesXp() + GameData.Instance.getSessionOptionalObjectivesXp()) * _xpMultiplierForObjectives;
		float enemyXpWithMultiplier = GameData.Instance.getSessionEnemyXp() * _xpMultiplierForEnemies;
		// Both sources are scaled before the player boost. Example: objectives 100 + 50 at 1.0 and
		// enemies 200 at 1.5 give 450; a boost of 0.2 makes 540, truncated to an int.
		int totalXp = (int)((objectivesXpWithMultiplier + enemyXpWithMultiplier) * (1 + GameData.Instance.playerXPBoost));
		return totalXp;
	}
		
	private void Update()
	{
		if (Started)
		{
			// Lerping with a fixed factor only approaches the target, so the counter snaps once it
			// is within 1 XP and stops. Example: counter 0, target 540 and a 0.02 s frame give a
			// factor of 0.09 and a step to 48.6.
			if (_visualXpTarget - _visualXpCounter < 1)
			{
				_visualXpCounter = _visualXpTarget;
				Started = false;
			}
			else
			{
				_visualXpCounter = Mathf.Lerp(_visualXpCounter, _visualXpTarget, Time.unscaledDeltaTime * 4.5f);
			}

			setLevelProgress(Mathf.FloorToInt(_visualXpCounter));
		}
	}

	private void setLevelProgress(int xp)
	{
		int next = GameData.Instance.getPlayerLevelAfterAdd(xp, prevLevel, prevXpRest);
		// A visual level of zero skips the level-up effects.
		if (_visualLevel != next && _visualLevel != 0)
		{
			_visualLevel = next;
			setToScaleIn(0.0f, currentLevelText.gameObject, Vector3.up * 3);
			setToScaleIn(0.0f, nextLevelText.gameObject, Vector3.up * 3);
			AudioManager.Instance.playSound(SoundIds.SOUND_LEVEL_UP);
		}
		playerXpText.text = GameData.Instance.getPlayerRestXPAfterAdd(xp, prevLevel, prevXpRest) + " / " + GameData.Instance.GetExperienceToLevel(next + 1);
		currentLevelText.text = "" + next;
		nextLevelText.text = "" + (next + 1);
		levelFillImage.fillAmount = GameData.Instance.getPlayerLevelProgressAfterAdd(xp, prevLevel, prevXpRest);

		Rect rect = levelFillImage.GetComponent<RectTransform>().rect;
		// The bar is treated as centred on its transform. x starts at its left edge in screen
		// units and moves right by the fill fraction; y sits above the top edge by three quarters
		// of the indicator's height. Example: width 400, scale 1, fill 0.25 and centre 500 give x
		// = 100 + 500 - 200 = 400.
		progressIndicator.transform.position = new Vector3(rect.width * parentCanvas.scaleFactor * levelFillImage.fillAmount + levelFillImage.transform.position.x - ((rect.width * parentCanvas.scaleFactor / 2.0f)),
			levelFillImage.transform.position.y + (((rect.height / 2.0f) * parentCanvas.scaleFactor) + progressIndicator.GetComponent<RectTransform>().rect.height * 0.75f * parentCanvas.scaleFactor),
			0.0f);
	}
	private void setToScaleIn(float delay, GameObject item, Vector3 movementOffset)
	{
		// No new scale-in starts while scaleIn holds a coroutine.
		if (scaleIn != null) return;

		item.SetActive(false);
		scaleIn = StartCoroutine(scaleInItem(delay, item, movementOffset));
	}

	private IEnumerator scaleInItem(float delay, GameObject item, Vector3 movementOffset)
	{
		yield return new WaitForSecondsRealtime(delay);
		item.SetActive(true);
		Hashtable scaleHash = new Hashtable();
		scaleHash.Add("scale", Vector3.one * 3.0f);
		scaleHash.Add("time", 0.2f);
		scaleHash.Add("ignoretimescale", true);
		scaleHash.Add("easytype", "spring");
		iTween.ScaleFrom(item, scaleHash);
		iTween.FadeFrom(item, 0.0f, 0.2f);

		if (!movementOffset.Equals(Vector3.zero))
		{
			iTween.MoveFrom(item, item.transform.position + movementOffset, 0.2f);
		}
	}

	private IEnumerator increaseVisualXp(float delay, int amount)
	{
		yield return new WaitForSecondsRealtime(delay);
		_visualXpTarget += amount;
		Started = true;

		if (amount > 0)
		{
			StartCoroutine(startCountingSound(0));
			// The loop is stopped and its end sound played 1.5 s after the target is set, whatever
			// ProgressAnimationTime is.
			StartCoroutine(endCountingSound(1.5f, true));
		}
	}

	private IEnumerator startCountingSound(float delay)
	{
		yield return new WaitForSecondsRealtime(delay);
		// Stopping first restarts the loop from the beginning if it is already playing.
		_expLoopSound.Stop();
		AudioManager.Instance.playSound(_expLoopSound);
	}

	private IEnumerator endCountingSound(float delay, bool stopLoopingSound)
	{
		yield return new WaitForSecondsRealtime(delay);
		if (stopLoopingSound)
		{
			_expLoopSound.Stop();
		}
		AudioManager.Instance.playSound(SoundIds.SOUND_EXP_LOOP_END);
	}

	public void SetLevelInformationBeforeAddXP(int level, int xpRest)
	{
		prevLevel = level;
		prevXpRest = xpRest;
	}
}
