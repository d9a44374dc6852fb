/*
 * Keeps a coin or gem counter in step with GameData, animating changes rather than jumping. isGems
 * picks which amount is read and which pair of GameData events is subscribed in OnEnable and
 * unsubscribed in OnDisable. A gain or loss starts an iTween value tween from the number on screen
 * to the profile amount, and iTween calls updateCurrencyAnimation by name on each step, which
 * keeps currentDisplayedCurrencyAmount as the start of the next tween. A failed purchase plays a
 * punch, a red flash and a sound instead.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

public class CurrencyDisplayHandler : MonoBehaviour
{
    public Text CurrencyText;
    public ParticleSystem CurrencyGainedParticles;
    public ParticleSystem CurrencySpentParticles;
    public ParticleSystem NotEnoughCurrencyParticles;

    public bool isGems;

    /// <summary>
    /// Number currently on screen; it lags the profile amount while a tween runs.
    /// </summary>
    private int currentDisplayedCurrencyAmount;

    /// <summary>
    /// Zero means the rest position has not been captured yet.
    /// </summary>
    private Vector3 startPos = Vector3.zero;

    private Coroutine delayedSoundAndParticlesDisable;

    private int profileCurrencyAmount
    {
        get
        {
            if (isGems)
            {
                return GameData.Instance.getGems();
            }
            else
            {
                return GameData.Instance.getCoins();
            }
        }
    }

    protected virtual void Start()
    {
        currentDisplayedCurrencyAmount = profileCurrencyAmount;
        CurrencyText.text = currentDisplayedCurrencyAmount.ToString();
    }

    protected virtual void OnEnable()
    {
        if (isGems)
        {
            GameData.Instance.GemsAmountChanged += currencyAmountChanged;
            GameData.Instance.NotEnoughGems += notEnoughCurrency;
        }
        else
        {
            GameData.Instance.CoinsAmountChanged += currencyAmountChanged;
            GameData.Instance.NotEnoughCoins += notEnoughCurrency;
        }
    }

    protected virtual void OnDisable()
    {
        // Checked because GameData may already be gone during teardown.
        if (GameData.Instance)
        {
            if (isGems)
            {
                GameData.Instance.GemsAmountChanged -= currencyAmountChanged;
                GameData.Instance.NotEnoughGems -= notEnoughCurrency;
            }
            else
            {
                GameData.Instance.CoinsAmountChanged -= currencyAmountChanged;
                GameData.Instance.NotEnoughCoins -= notEnoughCurrency;
            }
        }
    }

    private void notEnoughCurrency()
    {
        // Rest position is captured on the first failure, so later punches restart from it.
        if (startPos == Vector3.zero)
        {
            startPos = this.transform.position;
        }
        // Named tweens of an earlier failure are stopped so punches don't stack; scale and
        // position snap back over 0.1s before new punches begin 0.1s later.
        if (iTween.tweens.Count > 0)
        {
            iTween.StopByName(gameObject, "PunchScale");
            iTween.StopByName(gameObject, "PunchPos");
            iTween.StopByName(CurrencyText.gameObject, "Color");
        }
        iTween.ScaleTo(gameObject, new Vector2(1, 1), 0.1f);
        iTween.MoveTo(gameObject, startPos, 0.1f);
        iTween.PunchScale(gameObject, iTween.Hash("name", "PunchScale" , "amount", new Vector3(1.5f, 1.5f, 1), "time", 1f, "delay", 0.1f));
        iTween.PunchPosition(gameObject, iTween.Hash("name", "PunchPos", "amount", new Vector3(0, -1, 1), "time", 1f, "delay", 0.1f));

        // The text turns red and tweens back to white after 0.7s, over 0.2s.
        CurrencyText.color = Color.red;
        iTween.ColorTo(CurrencyText.gameObject, iTween.Hash("name", "Color", "color", Color.white, "delay", 0.7f, "time", 0.2f));
        AudioManager.Instance.playSound(ListConfig<SoundSpecs, SoundIds>.getSpecs(SoundIds.SOUND_NOT_ENOUGH_CURRENCY), false);
    }

    private void currencyAmountChanged(int amount)
    {
        // amount is the signed change; zero does nothing.
        if (amount > 0)
        {
            currencyAmountIncreased();
        }
        else if (amount < 0)
        {
            currencyAmountDecreased();
        }
    }

    private void currencyAmountDecreased()
    {
        this.CurrencySpentParticles.Emit(5);

        // Stopping tweens on this object lets the new count start from the number on screen.
        iTween.Stop(gameObject);
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", currentDisplayedCurrencyAmount,
            "to", profileCurrencyAmount,
            "time", 1.0f,
            "delay", 0.0f,
            "easeType", iTween.EaseType.easeOutCubic,
            "onupdate", "updateCurrencyAnimation"
        ));
    }

    private void currencyAmountIncreased()
    {
        ParticleSystem.EmissionModule emissionModule = CurrencyGainedParticles.emission;
        emissionModule.enabled = true;

        var soundAndParticlesDelay = 1.0f;

        // Restarting the coroutine keeps particles emitting until one second after the latest
        // gain.
        if (delayedSoundAndParticlesDisable != null)
        {
            StopCoroutine(delayedSoundAndParticlesDisable);
        }
        delayedSoundAndParticlesDisable = StartCoroutine(soundAndParticlesDisable());

        iTween.Stop(gameObject);
        // The count starts after 1s and lasts 1.7s.
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", currentDisplayedCurrencyAmount,
            "to", profileCurrencyAmount,
            "time", soundAndParticlesDelay + 0.7f,
            "delay", soundAndParticlesDelay,
            "easeType", iTween.EaseType.easeInOutSine,
            "onupdate", "updateCurrencyAnimation"
            ));

        // Shake scale
        iTween.Stop(CurrencyText.gameObject);
        CurrencyText.gameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        iTween.ShakeScale(CurrencyText.gameObject, iTween.Hash("y", 0.5f, "time", soundAndParticlesDelay + 0.2f, "delay", soundAndParticlesDelay));
    }

    /// <summary>
    /// Executed by itween at each update step.
    /// </summary>
    /// <param name="value">new currency value</param>
    protected virtual void updateCurrencyAnimation(float value)
    {
        // The cast truncates, so 99.7 shows as 99.
        currentDisplayedCurrencyAmount = (int)value;
        CurrencyText.text = currentDisplayedCurrencyAmount.ToString();
    }
    
    /// <summary>
    /// Disables sound and particles after some delay.
    /// </summary>
    private IEnumerator soundAndParticlesDisable()
    {
        yield return new WaitForSeconds(1.0f);
        
        SoundSpecs soundSpecs = ListConfig<SoundSpecs, SoundIds>.getSpecs(SoundIds.SOUND_EXP_LOOP);
        AudioSource currencyAddedSound = soundSpecs.getSource(soundSpecs.sounds[0]);
        // Looping is switched off on the source before it plays.
        currencyAddedSound.loop = false;
        AudioManager.Instance.playSound(soundSpecs, false);
        yield return new WaitForSeconds(0.2f);
        ParticleSystem.EmissionModule emissionModule = CurrencyGainedParticles.emission;
        emissionModule.enabled = false;
    }
}
