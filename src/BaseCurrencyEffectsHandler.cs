/*
 * Plays particle and sound feedback for currency gains, spends, shortfalls and a special fly-end
 * burst. Each gain turns emission on and restarts a delayed shutdown coroutine, which later plays
 * a looping sound and then stops it.
 */
using UnityEngine;
using System.Collections;

public class BaseCurrencyEffectsHandler : MonoBehaviour {

	public ParticleSystem CurrencyGainedParticles;
	public ParticleSystem CurrencySpentParticles;
	public ParticleSystem NotEnoughCurrencyParticles;
	public ParticleSystem CurrencyFlyEndSpecialParticles;

	/// <summary>
	/// Handle of the pending shutdown, kept so that a new gain can cancel it and restart the
	/// one-second wait.
	/// </summary>
	Coroutine delayedSoundAndParticlesDisable;

	public void CurrencyAmountIncreased() {
		if (CurrencyGainedParticles != null) {
			ParticleSystem.EmissionModule em = CurrencyGainedParticles.emission;
			em.enabled = true;
			if (delayedSoundAndParticlesDisable != null) {
				StopCoroutine(delayedSoundAndParticlesDisable);
			}
			delayedSoundAndParticlesDisable = StartCoroutine (soundAndParticlesDisable ());
		} 
	}

	public void NotEnoughCurrency() {
		if (NotEnoughCurrencyParticles != null) {
			NotEnoughCurrencyParticles.Emit (1);
		}
		AudioManager.Instance.playSound(ListConfig<SoundSpecs, SoundIds>.getSpecs(SoundIds.SOUND_NOT_ENOUGH_CURRENCY), false);
	}

	public void CurrencyAmountDecreased() {
		CurrencySpentParticles.Emit (5);
	}

	/// <summary>
	/// Timeline from the last gain: the loop sound starts at 1s and emission stops at 1.2s.
	/// KillSound runs as its own coroutine and stops the sound at 2.2s, so stopping this coroutine
	/// does not cancel it.
	/// </summary>
	IEnumerator soundAndParticlesDisable() {
		yield return new WaitForSeconds (1f);
		AudioManager.Instance.playSound(ListConfig<SoundSpecs, SoundIds>.getSpecs(SoundIds.SOUND_EXP_LOOP), false);
		StartCoroutine (KillSound ());
		yield return new WaitForSeconds (0.2f);
		ParticleSystem.EmissionModule em = CurrencyGainedParticles.emission;
		em.enabled = false;
	}

	IEnumerator KillSound() {
		yield return new WaitForSeconds (1.2f);
		AudioManager.Instance.stopSound(ListConfig<SoundSpecs, SoundIds>.getSpecs(SoundIds.SOUND_EXP_LOOP), false);
	}

	public void CurrencySpecialParticles() {
		if (CurrencyFlyEndSpecialParticles != null) {
			CurrencyFlyEndSpecialParticles.Play ();
		}
	}
}
