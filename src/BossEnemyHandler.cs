/*
 * Turns an ordinary enemy into a boss when the component is enabled, and restores it when the boss
 * dies. OnEnable raises max health, swaps the death effect, adds camera shake, scales the body,
 * replaces the material outside ultra-boss missions, attaches an aura and a coin-dropping
 * CollectibleSource, caps speed, blocks shooting, and replaces a derived AI handler with a plain
 * one. On death, the original health, scale, material and death effect are put back and the added
 * components are destroyed. Outside ultra-boss missions, earned stars are paid out as gems. The
 * object is then deactivated and this handler destroys itself.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;

public class BossEnemyHandler : MonoBehaviour
{

    /// <summary>
    /// Health from before boss mode; onDeath restores it.
    /// </summary>
    private float _initialHealth;
    /// <summary>
    /// Base boss health before the difficulty multiplier is applied.
    /// </summary>
    private float _health = 1000;
    private HealthHandler _healthHandler;
    private Material _initialMaterial;
    private CollectibleSource _collectibleSource;
    private GameObject _bossAuraEfect;
    private PoolIds _initialDeathEffect;
    private float _initialDeathEffectScale;
    private ShakeCameraFX _shakeComponent;
    private bool _isUltraBossLevel;
    private AIHandler _aiHandler;

	protected virtual void OnEnable()
	{
        _aiHandler = GetComponent<AIHandler>();
        LevelInfo.Instance.register(this.gameObject);
        _healthHandler = GetComponent<HealthHandler>();
        _isUltraBossLevel = GameData.Instance.GalaxyConfigPrefab.IsMissionWithUltraBoss(GameData.Instance.getSessionLevel() + 1); 
        if (_isUltraBossLevel)
        {
            // This uses maxHealth before setMaxHealth below raises it, so the floor is 5% of the
            // enemy's original maximum; e.g. 200 gives 10.
            _healthHandler.setMinHealth(_healthHandler.maxHealth * 0.05f);
        }
        _initialHealth = _healthHandler.getInitialHealth();
        // Truncated to int; e.g. 1000 with a multiplier of 1.5 gives a max health of 1500.
        _healthHandler.setMaxHealth((int)(_health * GameData.Instance.getHealthDifficultyMultiplier())); 

        // The originals are saved before being changed so onDeath can put them back.
        _initialDeathEffect = _healthHandler.deathEffect;
        _initialDeathEffectScale = _healthHandler.deathEffectScale;
        _healthHandler.deathEffect = PoolIds.POOLED_SCALEABLE_EXPLOSION;
        _shakeComponent = gameObject.AddComponent<ShakeCameraFX>();
        _shakeComponent.shakeOnDisable = true;
        _shakeComponent.shakeAmount = 4f;
        _shakeComponent.shakeTime = 0.67f;
        // Material of the first renderer found; onDeath reassigns it.
        _initialMaterial = this.GetComponentInChildren<Renderer>().material;

        if (_aiHandler)
        {
            // Scaling multiplies, so onDeath divides by the same BossModeScaler to undo it; e.g. a
            // scaler of 2 doubles the size and later halves it.
            transform.localScale *= _aiHandler.BossModeScaler;
            _healthHandler.deathEffectScale *= _aiHandler.BossModeScaler;
        }
        // Ultra-boss missions keep the enemy's own material.
        if (!_isUltraBossLevel)
        {
            this.GetComponentInChildren<Renderer>().material = Resources.Load("Materials/Enemieselite_2") as Material;
        }
            
        _bossAuraEfect = Instantiate(Resources.Load("Effects/Particles/VFX_Boss_MagicAura_A", typeof(GameObject))) as GameObject;
        _bossAuraEfect.transform.parent = transform;
        _bossAuraEfect.transform.localPosition = new Vector3(0f, 0.01f, 0f);

        // On ultra-boss missions the aura object still exists but emits nothing, so
        // setAuraEffectVisiblity still has an object to toggle.
        if (_isUltraBossLevel)
        {
            ParticleSystem.EmissionModule em = _bossAuraEfect.GetComponent<ParticleSystem>().emission;
            em.enabled = false;
        }

        _collectibleSource = gameObject.AddComponent<CollectibleSource>();
        // With min and max equal, each drop is exactly this many coins, and a dropChance of 1
        // makes the drop certain; in a horde session the added source disables itself and
        // registers no death callback.
        int bossCoinsCount = GameData.Instance.getBossCoinsAmountAtCurrentLevel();
        _collectibleSource.minSpawnCount = bossCoinsCount;
        _collectibleSource.maxSpawnCount = bossCoinsCount;
        _collectibleSource.dropChance = 1f;
        _collectibleSource.currencyType = GameCurrency.COINS;

        ShootingHandler shootingHandler = GetComponent<ShootingHandler>();
        if (shootingHandler)
        {
            shootingHandler.preventAttacks = true;
        }

        MovementHandler movementHandler = GetComponent<MovementHandler>();
        if (movementHandler)
        {
            // Caps speed at 4 without raising slower enemies.
            movementHandler.speed = Mathf.Min(4f, movementHandler.speed);
        }

        // Replace a derived AIHandler with a plain AIHandler
        AIHandler aiHandler = GetComponent<AIHandler>();
        // Only public instance fields visible on AIHandler are copied, so private state and fields
        // declared only on the derived type are lost.
        if (_aiHandler && aiHandler.GetType() != typeof(AIHandler))
        {
            AIHandler copy = gameObject.AddComponent<AIHandler>();
            
            // Copy the public AIHandler fields to the plain handler
            List<FieldInfo> fields = typeof(AIHandler).GetFields(BindingFlags.Instance | BindingFlags.Public).ToList();
            for (int i = 0; i < fields.Count; i++)
            {
                fields[i].SetValue(copy, fields[i].GetValue(aiHandler));
            }

            // Destroy takes effect at the end of the frame, so GetComponent may still return the
            // old handler this frame; _aiHandler already points at the copy.
            Destroy(aiHandler);
            _aiHandler = copy;
        }

        // Reports the boss fight, naming the boss by the session level plus one.
        SWRVE.EventBuilder bossFightEvent = new SWRVE.EventBuilder();
        bossFightEvent.AddParam("bossName", "Boss " + (GameData.Instance.getSessionLevel() + 1));
        bossFightEvent.AddParam("missionId", GameData.Instance.getTotalMissionNo());
        SWRVE.SendEvent("mission.bossFight", bossFightEvent);

        SWRVE.SendUserAttributes();

        // Points the health handler at the mission's shared boss health bar; onDeath hides its
        // root.
        _healthHandler.healthbar = MissionController.Instance.BossHealthBar;
        _healthHandler.healthBarRoot = MissionController.Instance.BossHealthUI;
        _healthHandler.addOnDeathCallback(onDeath);
	}

    protected virtual void onDeath()
    {
        HealthHandler playerHealth = LevelController.Instance.player.GetComponent<HealthHandler>();
        playerHealth.setMinHealth(playerHealth.getHealth());

        if (!_isUltraBossLevel)
        {
            spawnGemsForStarsAchieved();
        }
        if (_aiHandler)
        {
            transform.localScale = transform.localScale / _aiHandler.BossModeScaler;
        }
        
        // _initialHealth is a float and is truncated back to int for maxHealth.
        _healthHandler.maxHealth = (int)_initialHealth;
        _healthHandler.setHealth(_initialHealth);
        _healthHandler.healthBarRoot.SetActive(false);
        _healthHandler.deathEffect = _initialDeathEffect;
        _healthHandler.deathEffectScale = _initialDeathEffectScale;
        this.GetComponentInChildren<Renderer>().material = _initialMaterial;

		Destroy(_bossAuraEfect);
		Destroy(_collectibleSource);
		if (_shakeComponent) Destroy(_shakeComponent);
		// The object is deactivated with its original settings restored; only this handler and the
		// components it added are destroyed.
		gameObject.SetActive(false);
		Destroy(this);
    }

    private void spawnGemsForStarsAchieved()
    {
        // Expects a StarConditionsIngameHandler in the scene; each earned star becomes one gem,
        // e.g. 3 stars drop exactly 3 gems just above the boss, parented under the player's
        // parent.
        StarConditionsIngameHandler starHandler = FindObjectOfType<StarConditionsIngameHandler>();
        int starsCount = starHandler.getStarEarnedCount();
        // Adding the source registers its own onDeath with the boss's health handler outside horde
        // sessions; spawnGems removes that registration, so destroying the source right after
        // leaves no drop pending.
        CollectibleSource starCollectibleSource = gameObject.AddComponent<CollectibleSource>();
        starCollectibleSource.minSpawnCount = Mathf.RoundToInt(starsCount);
        starCollectibleSource.maxSpawnCount = Mathf.RoundToInt(starsCount);
        starCollectibleSource.dropChance = 1f;
        starCollectibleSource.coinSource = CoinsSources.SOURCE_MANDATORY_OBJECTIVE;
        starCollectibleSource.currencyType = GameCurrency.GEMS;
        starCollectibleSource.spawnCollectibles(LevelController.Instance.player.transform.parent, gameObject.transform.position + Vector3.up);
        Destroy(starCollectibleSource);
    }

	public void setAuraEffectVisiblity(bool visibility)
	{
		// Does nothing when no aura was created or after onDeath destroyed it.
		if (_bossAuraEfect) {
			_bossAuraEfect.SetActive(visibility);
		}
	}
}
