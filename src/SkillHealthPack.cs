/*
 * Heals the owner gradually by a share of max health over a set time, both read from the
 * HealthPack skill and its upgrades. activate parents the object above the owner's HealthHandler,
 * computes amount and duration, and restarts the particle effect. Update then applies the healing
 * each frame as negative TYPE_HEAL damage.
 */
using UnityEngine;

public class SkillHealthPack : Activatable {
    public float baseHealthIncreasePercentage;
    private HealthHandler _healthHandler;

    public float baseHealingTime;
    private float _actualHealAmount;
    private float _actualHealingTime;
    private float _startHealingTime;
    private float _howMuchAlreadyHealed = 0f;

    private GameObject _robotFriend;

    /// <summary>
    /// The skill value is a percentage, so a value of 25 gives 0.25.
    /// </summary>
    public float getHealthIncreasePercentage() {
        var id = GameData.Instance.getSkills().HealthPack.Id;
        return GameData.Instance.getSkillValue(id, 0, GameData.Instance.getSkills().HealIncreaseUpgrade) / 100f;
    }

    public float getActualHealingTime() {

        var id = GameData.Instance.getSkills().HealthPack.Id;
        return GameData.Instance.getSkillValue(id, 0, GameData.Instance.getSkills().FasterHealingUpgrade);
    }

    public override Vector3[] getSpawnPosition() {
        return new Vector3[] {
            Vector3.zero
        };
    }

    public override void activate(float end) {
        if (_owner == null) {
            _owner = LevelController.Instance.player;
        }
        _healthHandler = _owner.GetComponent<HealthHandler>();
        transform.SetParent(_healthHandler.gameObject.transform);
        transform.localPosition = Vector3.zero + new Vector3(0, 1.25f, 0);
        // E.g. max health 200 at 0.25 gives 50 points to heal.
        _actualHealAmount = _healthHandler.getMaxHealth() * getHealthIncreasePercentage();
        _actualHealingTime = getActualHealingTime();
        // The lifetime passed to the base runs one second past the healing time.
        end = Time.time + _actualHealingTime + 1f;

        base.activate(end);

        if (_effect) {
            var ps = _effect.GetComponent<ParticleSystem>();
            var main = ps.main;
            // Unity only accepts a new main.duration while the system is stopped, hence stop, set,
            // play.
            ps.Stop();
            main.duration = _actualHealingTime;
            ps.Play();
        }

        _howMuchAlreadyHealed = 0;
        this._startHealingTime = Time.time;
    }

    protected override void Update() {
        base.Update();
        // Inside the healing time it heals at amount/time per second. E.g. 50 over 5 s is 10 per
        // second, about 0.17 per frame at 60 fps.
        if (_actualHealingTime > (Time.time - _startHealingTime)) {
            var currentAmountToHeal = (_actualHealAmount / _actualHealingTime) * Time.deltaTime;
            _howMuchAlreadyHealed += currentAmountToHeal;
            _healthHandler.getHit(Vector3.zero, -currentAmountToHeal, DamageType.TYPE_HEAL);
        }
        else {
            // Once time is up, any remainder left by frame steps is applied in one hit and
            // recorded, so later frames add nothing.
            if (_actualHealAmount - _howMuchAlreadyHealed > 0)
            {
                _healthHandler.getHit(Vector3.zero, -(_actualHealAmount - _howMuchAlreadyHealed), DamageType.TYPE_HEAL);
                _howMuchAlreadyHealed = _actualHealAmount;
            }
        }
    }

    public override void deactivate() {
        gameObject.SetActive(false);
    }
}
