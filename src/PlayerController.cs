/*
 * Drives the local player character each frame. Update maps the attack handler's target, range,
 * reload and firing state onto the animator's fire parameters, runs auto-targeting, and on death
 * disables control, switches to ragdoll and schedules the end game. While the player is alive,
 * only the root collider is enabled and the child colliders stay off. setAsRagdoll reverses this,
 * and respawnPlayer restores it. The remaining methods register console commands, expose movement
 * data, and apply the player's name and color. disablePlayer and enablePlayer gate the whole
 * Update through _isDisabled.
 */
using UnityEngine;
using System.Collections;


[RequireComponent(typeof(ShootingHandler))]
[RequireComponent(typeof(HealthHandler))]
public class PlayerController : MonoBehaviour
{
    public GameObject respawnEffect;

    private AttackHandler _attackHandler;
    private MovementHandler _movementHandler;
    private UnityStandardAssets.Characters.ThirdPerson.ThirdPersonCharacter _character;
    private StatusEffectHandler _statusHandler;
    private HealthHandler _healthHandler;
    public LevelController levelController;
    private SoundSpecs _footsteps;
    private Collider _collider;
    private Collider[] _allColliders;
    private bool _isDisabled;
    public GameObject standaloneGun;
    public GameObject heldGun;
    public GameObject joystick;
    public GameObject playerNameBillboarder;
    public UnityEngine.UI.Text playerNameText;
    private bool _autoTargeting;
    private float _lastLookTargetTime;
    /// <summary>
    /// When false, death skips the end-game call; setShowingEndResults changes it.
    /// </summary>
    private bool _showEndResults = true;

    void Start()
    {
        ConsoleCommandManager.RegisterConsoleCommand("debugswitchcontrols", new System.Action(switchControls) , "Switching player's controls");
        ConsoleCommandManager.RegisterConsoleCommand("debugswitchcontrolstotype", new System.Action<string>(switchControlsToType), "Switchting player's controls to given type [1, 2 or 3]");
        ConsoleCommandManager.RegisterConsoleCommand("changecoinsrange", new System.Action<string>(changeCoinsAttractRange), "Changing range between pioneer and coins needed to attract coins");
        ConsoleCommandManager.RegisterConsoleCommand("mobs", new System.Action<string>(spawnEnemies), "Spawning x enemies around you");

        _attackHandler = GetComponent<AttackHandler>();
        _movementHandler = GetComponent<MovementHandler>();
        _character = GetComponent<UnityStandardAssets.Characters.ThirdPerson.ThirdPersonCharacter>();
        _statusHandler = GetComponent<StatusEffectHandler>();
        _healthHandler = GetComponent<HealthHandler>();
        // The footstep sound is looked up through the current planet's level specs, so each planet
        // can have its own steps.
        _footsteps = ListConfig<SoundSpecs, SoundIds>.getSpecs(ListConfig<LevelSpecs, PlanetIds>.getSpecs(GameData.Instance.getSessionPlanet()).footSteps);
        _collider = GetComponent<Collider>();
        _isDisabled = false;
        // GetComponentsInChildren also returns the root's own collider. Turning all of them off
        // and then the root back on leaves only the root collider active, with the child colliders
        // saved for the ragdoll.
        _allColliders = GetComponentsInChildren<Collider>();
        foreach (Collider collider in _allColliders)
        {
            collider.enabled = false;
        }
        _collider.enabled = true;
        _healthHandler.setGodMode(ConsoleManager.Instance.godMode);

        LevelController.Instance.registerPlayer(gameObject);
    }

    void Update()
    {
        // disablePlayer sets this flag on death, so the death handling at the end of Update runs
        // once until enablePlayer clears it.
        if (_isDisabled)
        {
            return;
        }

        if (_statusHandler.isEffectActive(StatusEffectIds.STATUS_STAGGERED))
        {
            _character.Stop();
        }

        if (_attackHandler.getTarget() != null)
        {
            // This timestamp lets the look target persist for 0.2 seconds after the target is
            // lost, which keeps the character from snapping away on brief gaps.
            _lastLookTargetTime = Time.time;
            _character.setLookTarget(_attackHandler.getTarget());
           
            if (!_attackHandler.allowAttack || _attackHandler.isReloading() || !_attackHandler.isInAttackRange())
            {
                // The shotgun has its own animator parameter; every place that sets the fire state
                // picks "Fire" or "Fire_shotgun" by the current weapon.
                if (_attackHandler.weaponId != WeaponIds.WEAPON_PLAYER_SHOTGUN)
                {
                    _character.m_Animator.SetFloat("Fire", 0);
                }
                else {
                    _character.m_Animator.SetFloat("Fire_shotgun", 0);
                }
            }
            else
            {
                if (_attackHandler.weaponId != WeaponIds.WEAPON_PLAYER_SHOTGUN)
                {
                    _character.m_Animator.SetFloat("Fire", 1);
                }
                else {
                    _character.m_Animator.SetFloat("Fire_shotgun", 1);
                }
            }
        }

        // auto targeting only works when we are not firing
        if ((_autoTargeting || GameData.Instance.getControlsType() == ControlsType.CONTROLS_STICK_AUTO_ATTACK) 
            && _attackHandler.isTargetingAllowed() && _attackHandler.getTarget() == null && !_attackHandler.isFiring())
        {
            // Auto-targeting is on when set through setAutoTargeting or when the auto-attack stick
            // controls are chosen. It only picks a new target when none is held.
            _attackHandler.setClosestTarget();
        }
        // Dropping an out-of-range target here means the block below zeroes the fire parameter in
        // the same frame.
        if (_attackHandler.getTarget() != null && !_attackHandler.isInAttackRange())
        {
            _attackHandler.setTarget(null);
        }

        if (!_attackHandler.enabled || _attackHandler.preventAttacks || _attackHandler.getTarget() == null)
        {
            if (Time.time >= _lastLookTargetTime + 0.2f) {
                _character.setLookTarget(null);
            }
            if (_attackHandler.weaponId != WeaponIds.WEAPON_PLAYER_SHOTGUN)
            {
                _character.m_Animator.SetFloat("Fire", 0);
            }
            else
            {
                _character.m_Animator.SetFloat("Fire_shotgun", 0);
            }
        }

        // if we're firing, override any other requests to NOT fire.  A prime example of this is when the player mashes the fire button
        // really fast, if they mash it so fast that we don't get any reset firing requests, we don't want the player to have to
        // mash faster to get the animation to kick in.  Also handles AUTO mode firing
        if (_attackHandler.isFiring() && !_attackHandler.isReloading())
        {
            if (_attackHandler.weaponId != WeaponIds.WEAPON_PLAYER_SHOTGUN)
            {
                _character.m_Animator.SetFloat("Fire", 1);
            }
            else
            {
                _character.m_Animator.SetFloat("Fire_shotgun", 1);
            }
        }

        if (_healthHandler.isDead())
        {
            // Disabling comes first so the flag it sets makes later frames return early, and the
            // end game is not started twice.
            disablePlayer();
            setAsRagdoll();
            if (_showEndResults) {
                StartCoroutine(callEndGame());
            }
            AudioManager.Instance.playSound(SoundIds.SOUND_PLAYER_DEATH);
        }
    }

    /// <summary>
    /// Delayed overload that waits before calling the immediate respawn below.
    /// </summary>
    IEnumerator respawnPlayer(float delay, Vector3 spawnPosition)
    {
        yield return new WaitForSeconds(delay);
        respawnPlayer(spawnPosition);
    }

    /// <summary>
    /// Undoes death: health and attack are reset, the collider setup from Start is restored,
    /// physics and the animator come back, and the held gun replaces the dropped one. With a
    /// respawn effect set, the object is deactivated at once and reactivation is handed to
    /// LevelController.activateObject with 1.
    /// </summary>
    public void respawnPlayer(Vector3 spawnPosition)
    {
        _healthHandler.enabled = true;
        _healthHandler.reset();
        _healthHandler.healthBarRoot.SetActive(true);
        _attackHandler.reset();

        _allColliders = GetComponentsInChildren<Collider>();
        foreach(Collider collider in _allColliders)
        {
            collider.enabled = false;
        }
        _collider.enabled = true;
        GetComponent<Rigidbody>().isKinematic = false;

        GetComponent<Animator>().enabled = true;
        heldGun.SetActive(true);
        standaloneGun.SetActive(false);

        transform.position = spawnPosition;
        enablePlayer();

        if (respawnEffect)
        {
            GameObject respawnEffectGo = Instantiate(respawnEffect);
            respawnEffectGo.transform.position = spawnPosition;

            LevelController.Instance.activateObject(gameObject, 1);
            gameObject.SetActive(false);
        }

    }

    public void setAsRagdoll()
    {
        _allColliders = GetComponentsInChildren<Collider>();
        foreach (Collider collider in _allColliders)
        {
            collider.enabled = true;
            // Each collider must have a Rigidbody, or this line throws. Every part gets 2 units
            // per second upward plus 3 along the fatal damage direction.
            collider.GetComponent<Rigidbody>().velocity = Vector3.up * 2 + GetComponent<PlayerHealthHandler>().fatalDamageDirection.normalized * 3;
        }
        _collider.enabled = false;
        // The root body is made kinematic so it stops moving while the child bodies fall freely.
        GetComponent<Rigidbody>().isKinematic = true;

        GetComponent<Animator>().enabled = false;
        // The standalone gun takes the held gun's pose before the swap, so the weapon appears to
        // drop from the hand.
        standaloneGun.transform.position = heldGun.transform.position;
        standaloneGun.transform.rotation = heldGun.transform.rotation;
        heldGun.SetActive(false);
        standaloneGun.SetActive(true);
    }

    public void playerTookStep(AnimationEvent evt)
    {
        // Animation event from walking clips. Only a clip weighted above 0.5 plays a step, so
        // blended clips do not both play footsteps.
        if (evt.animatorClipInfo.weight > 0.5f)
        {
            AudioManager.Instance.playSound(_footsteps, false);
        }
    }

    public void disablePlayer()
    {
        _isDisabled = true;
        // Each handler is null-checked so this can run even if a component was not found in Start.
        if (_attackHandler)
        {
            _attackHandler.setTarget(null);
            _attackHandler.preventAttacks = true;
        }
        if (_movementHandler)
        {
            _movementHandler.enabled = false;
            _movementHandler.setTarget((GameObject) null);
        }
        if (_statusHandler)
        {
            _statusHandler.enabled = false;
        }
        if (_character)
        {
            _character.Stop();
            _character.m_Animator.SetFloat("Fire", 0);
            _character.m_Animator.SetFloat("Fire_shotgun", 0);
            _character.m_Animator.SetFloat("Forward", 0);
            _character.m_Animator.SetFloat("Turn", 0);
        }
    }

    IEnumerator callEndGame()
    {
        yield return new WaitForSeconds(3.5f);
        levelController.endGame(0);
    }

    /// <summary>
    /// Re-enables the handlers but leaves preventAttacks as disablePlayer set it.
    /// </summary>
    public void enablePlayer()
    {
        _isDisabled = false;
        _attackHandler.enabled = true;
        _movementHandler.enabled = true;
        _statusHandler.enabled = true;

    }

    private GameObject findTarget()
    {
        // Searches hostile targets within the current weapon range, measured from the collider
        // center rather than the transform origin.
        GameObject target = LevelInfo.Instance.findClosestPriorityAdjusted(_collider.bounds.center, true, HealthType.TYPE_HOSTILE, _attackHandler.getRange());

        return target;
    }

    private void switchControls(){
        // Cycles tap, then stick with attack button, then stick with auto attack, and back to tap;
        // any other type is left unchanged.
        switch (GameData.Instance.getControlsType())
        {
            case ControlsType.CONTROLS_TAP:
                GameData.Instance.setControlsType(ControlsType.CONTROLS_STICK_ATTACK_BUTTON);
                break;
            case ControlsType.CONTROLS_STICK_ATTACK_BUTTON:
                GameData.Instance.setControlsType(ControlsType.CONTROLS_STICK_AUTO_ATTACK);
                break;
            case ControlsType.CONTROLS_STICK_AUTO_ATTACK:
                GameData.Instance.setControlsType(ControlsType.CONTROLS_TAP);
                break;
            default:
                break;
        }
    }

    private void switchControlsToType(string type){
        // The argument is a 1-based position in the declared order of ControlsType, so "2" selects
        // the second declared value. Non-numeric or out-of-range input throws.
        GameData.Instance.setControlsType((ControlsType)System.Enum.GetValues(typeof(ControlsType)).GetValue(int.Parse (type)-1));
    }

    private void changeCoinsAttractRange(string range){
        // Sets a static value, so the change affects every collectible; bad input throws a
        // FormatException.
        CollectibleHandler.ATTRACT_DISTANCE = float.Parse(range);
    }

    public void OnDrawGizmosSelected() {
        if (_attackHandler != null)
        {
            // Editor-only range preview; it draws only after Start has cached the attack handler.
            Gizmos.DrawWireSphere(transform.position, _attackHandler.getSpecs().range);
        }
    }

    public void RecordCollectible(GameCurrency currency, int amount, CoinsSources coinSource)
    {
        GameData.Instance.recordCollectible(currency, amount, coinSource);
    }

    public float GetPlayerSpeed()
    {
        return _character.GetSpeed();
    }

    public float GetPlayerForwarAmount()
    {
        // Returns only the sign: 1 for zero or forward movement and -1 for backward movement.
        float playerForwardSpeed = _character.GetForwardAmount() >= 0 ? 1 : -1;
        return playerForwardSpeed;
    }

    public Vector3 GetPlayerMovementVector()
    {
        return _character.getMovementVector();
    }

    private void spawnEnemies(string enemiesNumber) {
        // The count is parsed once in the loop initializer. n enemies are spread evenly on a
        // 4-unit ring centered one unit ahead of the player, so 4 enemies sit 90 degrees apart,
        // and 0 spawns none.
        for (int i = int.Parse(enemiesNumber), j = 0; j < i; j++) {
            Vector3 spawnDirection = Quaternion.AngleAxis(j * (360.0f / i), Vector3.up) * Vector3.forward * 4;
            GameObject enemy = EnemyConfig.getFromPool(EnemyIds.ENEMY_DESERT_INFANTRY);
            // The pool can return nothing, in which case that slot is skipped.
            if (enemy) {
                enemy.transform.position = transform.position + transform.forward + spawnDirection;
            }
        }
    }

    public void setAutoTargeting(bool enabled) {
        _autoTargeting = enabled;
    }

    public void setShowingEndResults(bool enabled) {
        _showEndResults = enabled;
    }

    public void setPlayerName(string name) {
        // An empty name hides the billboard, and the text is still assigned.
        playerNameBillboarder.SetActive(name != string.Empty);
        playerNameText.text = name;
    }

    public void setPlayerColor(int colorIndex) {
        GameObject model = GetComponent<PlayerLevelupHandler>().getPioneerModel();
        if (model) {
            // Only the low four bits are used, giving sixteen offsets in steps of 0.0625. Index 3
            // gives 0.1875, and index 19 wraps to the same value.
            float uvOffset = 0.0625f * (colorIndex & 0x0F);
            model.GetComponentInChildren<SkinnedMeshRenderer>().material.mainTextureOffset = new Vector2(0, uvOffset);
        }
    }
}
