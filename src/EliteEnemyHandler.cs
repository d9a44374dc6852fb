/*
 * Turns an enemy into an elite while this component is enabled and reverses it when disabled.
 * OnEnable grows the transform by a factor taken from the AIHandler. It multiplies max health by
 * ten and damage by three, shows the health bar, swaps the child renderer's material, and attaches
 * an aura effect, a skull sprite and a coin drop source. OnDisable undoes these with the stored
 * material and the same multipliers, destroys the added objects and then removes this component,
 * so elite status lasts for a single enabled span.
 */
using UnityEngine;

public class EliteEnemyHandler : MonoBehaviour {

    private HealthHandler       _healthHandler = null;
	private AttackHandler        _attackHandler = null;
	/// <summary>
	/// Material of the first child renderer before the elite material replaces it; OnDisable puts
	/// it back.
	/// </summary>
	private Material              _initialMaterial = null;
	private GameObject               _skullSprite = null;
	private CollectibleSource _collectibleSource = null;
	private GameObject            _eliteEfect = null;
    private AIHandler             _aiHandler = null;
    private float         _damageMultiplier = 3.0f;
    private float         _healthMultiplier = 10.0f;

    protected virtual void OnEnable()
    {
        _aiHandler = this.GetComponent<AIHandler>();
        changeScale(_aiHandler.BossModeScaler);

        LevelInfo.Instance.register(this.gameObject);

        _healthHandler = this.GetComponent<HealthHandler>();
        _healthHandler.setMaxHealth((int) ((float) _healthHandler.getInitialHealth() * _healthMultiplier));
        _healthHandler.healthBarRoot.SetActive(true);

        _attackHandler = this.GetComponent<AttackHandler>();
        _attackHandler.dmgModifier *= _damageMultiplier;

        _initialMaterial = this.GetComponentInChildren< Renderer >().material;
        this.GetComponentInChildren<Renderer>().material = Resources.Load("Materials/Enemieselite_1") as Material;
        
        _eliteEfect = Instantiate(Resources.Load("Effects/Particles/VFX_Elite_MagicAura_A",typeof(GameObject))) as GameObject;
        _eliteEfect.transform.position = this.transform.position;
        _eliteEfect.transform.parent = this.transform;

        _skullSprite = Instantiate(Resources.Load("Prefabs/LevelPieces/Objectives/EliteSkullSprite")
					                    , this.transform) as GameObject;

        // Added at runtime with a drop chance of 1 and six to ten coins; OnDisable destroys it
        // with the other elite extras.
        _collectibleSource                 = this.gameObject.AddComponent< CollectibleSource >();
        _collectibleSource.minSpawnCount   = 6;
        _collectibleSource.maxSpawnCount   = 10;
        _collectibleSource.dropChance      = 1.0f;
        _collectibleSource.currencyType    = GameCurrency.COINS;
    }

    protected virtual void OnDisable()
    {
        changeScale(1.0f / _aiHandler.BossModeScaler);

        // Dividing by the same multiplier reverses the tenfold max health, with integer
        // truncation, and current health is refilled to that value.
        _healthHandler.maxHealth = (int) (_healthHandler.maxHealth / _healthMultiplier);
        _healthHandler.setHealth(_healthHandler.maxHealth);
        _healthHandler.healthBarRoot.SetActive(false);

        _attackHandler.dmgModifier /= _damageMultiplier;

        this.GetComponentInChildren< Renderer >().material = _initialMaterial;
        Destroy(_eliteEfect);
        Destroy(_skullSprite);
        Destroy(_collectibleSource);
        Destroy(this);
    }

    private void changeScale(float scale) 
    {
        // The applied factor is halfway between 1 and the requested scale, e.g. a scale of 3 grows
        // the transform by 2.
        float scaler = Mathf.Lerp(1f, scale, 0.5f);
        this.transform.localScale *= scaler;

        BoxCollider boxCollider = this.GetComponent< BoxCollider >();
        if (boxCollider) 
        {	
            // Dividing the local height and center y by the same factor keeps the collider's world
            // height and center height where they were, while its width and depth grow with the
            // transform.
            boxCollider.size = new Vector3(boxCollider.size.x, boxCollider.size.y / scaler, boxCollider.size.z);
            boxCollider.center = new Vector3(boxCollider.center.x, boxCollider.center.y / scaler, boxCollider.center.z);
        }
    }
}
