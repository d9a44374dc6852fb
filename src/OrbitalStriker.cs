/*
 * A pooled area strike. After reset() it spends startCooldown seconds growing its damage circle
 * from zero to explosionRadius. It then runs a cycle every interval seconds: it homes toward the
 * closest priority-adjusted target, charges in place for the final strikeDelay seconds while a
 * pooled effect and the strike ring shrink, and then damages objects of the chosen health types
 * inside the radius. Update drives all of this from Time.time, measured against _start and
 * _lastStrike. The object deactivates itself once the strike count reaches getNumberOfStrikes().
 * Because _start is set only in reset(), reset() has to run before each activation.
 */
using System.Collections.Generic;
using UnityEngine;

public class OrbitalStriker : MonoBehaviour, IResetable
{
    public int  count;
    public float explosionDmg;
    public float explosionRadius;
    [Range(1, 10)]
    public float interval;
    [Tooltip("How long the strike is preparing (visual displayed, can't move)"), Range(1, 10)]
    public float strikeDelay;
    public float startCooldown;
    public float movementSpeed;
    public PoolIds explosionEffect;
    public LineRenderer dmgAreaLine;
    public LineRenderer strikeLine;

    public HealthType targetType;
    public HealthType[] damagesTypes;

    public Skill damageIncreaseSkill;
    public Skill strikesIncreaseSkill;

    private int _strikeCount;
    private float _start;
    private float _lastStrike;
    private bool _hasStarted;
    private bool _isEffectSpawned;

	private float _damageLiveEventModifier=1f;

    private GameObject
        _target;
    private Vector3 pos;
    private GameObject explosion;

    private bool isPoolCreated;
    private VFX_laserBeamSize vfx_laserBeamSize;
    void Start()
    {
        // Both rings get 37 positions, to go with the circles of 36 segments drawn from
        // getCirclePoints below.
        strikeLine.numPositions = 37;
        dmgAreaLine.numPositions = 37;


        // The pool for the explosion effect is filled once per component, sized to the spec's
        // initialPoolSize before its elements are added.
        if (!isPoolCreated)
        {
            var poolSpecs = ListConfig<PoolSpecs, PoolIds>.getSpecs(explosionEffect);

            poolSpecs.poolSize = poolSpecs.initialPoolSize;

            ListConfig<PoolSpecs, PoolIds>.AddNewElementsToPool(poolSpecs);
            isPoolCreated = true;
        }

		// The live-event bonus is read once here and multiplies every hit this striker deals.
		_damageLiveEventModifier = LiveEventsController.getLiveEventSkillDamageBonus(SkillIds.PLAYER_SKILL_AIR_STRIKE);

    }

    private void OnEnable()
    {
        if (dmgAreaLine)
        {
            dmgAreaLine.enabled = true;

            dmgAreaLine.numPositions = 37;
            // The area ring is shrunk to a 0.01 radius so a reused object starts small and is then
            // grown by Update.
            dmgAreaLine.SetPositions(Utils.getCirclePoints(Vector3.zero, 0.01f, 36));
        }

        if (strikeLine)
        {
            strikeLine.enabled = true;
        }
    }

    private void OnDisable()
    {
        if (dmgAreaLine)
        {
            dmgAreaLine.enabled = false;
        }

        if (strikeLine)
        {
            strikeLine.enabled = false;
        }
    }

    void Update()
    {
        if (_target == null)
        {
            // Whenever the target is cleared, after a strike or when it goes inactive, the nearest
            // target of targetType is looked up again.
            _target = LevelInfo.Instance.findClosestPriorityAdjusted(transform.position,targetType);
        }

        if (!_hasStarted)
        {
            //Increase radius 
            dmgAreaLine.SetPositions(Utils.getCirclePoints(Vector3.zero, (Time.time - _start) / startCooldown * explosionRadius, 36));
            // With startCooldown 2 and explosionRadius 4, the ring radius is 2 one second after
            // _start. Past 2 seconds it snaps to the full 4, and the first interval starts timing
            // from now.
            if (Time.time - _start > startCooldown)
            {
                _hasStarted = true;
                dmgAreaLine.SetPositions(Utils.getCirclePoints(Vector3.zero, explosionRadius, 36));
                _lastStrike = Time.time;
            }
        }
        if (_hasStarted)
        {
            // This is the charging window, the last strikeDelay seconds of each interval. With
            // interval 5 and strikeDelay 2, it begins 3 seconds after the last strike, and the
            // striker does not move during it because movement sits in the else branch.
            if (Time.time - _lastStrike > interval - strikeDelay && isPoolCreated)
            {
                // The effect is taken from the pool only once until reset(); later cycles reuse
                // it, and it keeps moving with the striker.
                if (!_isEffectSpawned)
                {
                    pos = transform.position;
                    explosion = ListConfig<PoolSpecs, PoolIds>.getFromPool(explosionEffect);
                    explosion.transform.position = pos;
                    vfx_laserBeamSize = explosion.GetComponent<VFX_laserBeamSize>();

                    _isEffectSpawned = true;
                }

                if(vfx_laserBeamSize != null)
                {
                    // The effect radius falls as the strike nears. With interval 5, strikeDelay 2
                    // and 3.5 s elapsed, it is 1.5/2 × radius × 0.25.
                    vfx_laserBeamSize.setRadiusOfEffect((interval- (Time.time - _lastStrike)) / strikeDelay * explosionRadius*0.25f, interval - strikeDelay);
                }

                // The ring goes from the full radius at the start of charging (2/2 = 1) down to
                // zero at the moment of the strike.
                strikeLine.SetPositions(Utils.getCirclePoints(Vector3.zero, (interval - (Time.time - _lastStrike)) / strikeDelay * explosionRadius, 36));
                strikeLine.enabled = true;
            }
            else if (_target != null)
            {
                Vector3 delta = (_target.transform.position - transform.position).normalized * movementSpeed * Time.deltaTime;

                // The striker steps by movementSpeed × deltaTime only while the target is farther
                // away than one step. Otherwise it snaps onto the target so it does not overshoot,
                // and the effect is moved by the same offset to stay aligned.
                if ((transform.position - _target.transform.position).sqrMagnitude > delta.sqrMagnitude)
                {
                    transform.position = transform.position + delta;
                    if (explosion)
                    {
                        explosion.transform.position = explosion.transform.position + delta;
                    }
                }
                else
                {
                    if (explosion)
                    {
                        explosion.transform.position = explosion.transform.position + (_target.transform.position - transform.position);
                    }
                    transform.position = _target.transform.position;
                }
                // A target that has gone inactive is dropped so that a new one is found on the
                // next frame.
                if(!_target.activeSelf)
                {
                    _target = null;
                }
            }
            // The strike is centred on the effect's position, not on the striker.
            if (Time.time - _lastStrike > interval)
            {
                _strikeCount += 1;
                _lastStrike = Time.time;
                pos = explosion.transform.position;
                List<ObjectInfo> objectsInArea = LevelInfo.Instance.getObjectsInArea(pos,explosionRadius);

                for (int i = 0; i < objectsInArea.Count; i++)
                {
                    if (objectsInArea[i].healthHandler)
                    {
                        // Only objects with a health handler whose type is listed in damagesTypes
                        // are hit. Each is pushed away from the centre with a force of 2000 along
                        // the normalised direction.
                        if (Utils.isInArray(objectsInArea[i].healthHandler.type, damagesTypes))
                        {
                            Vector3 direction = (objectsInArea[i].obj.transform.position - pos).normalized;
                            objectsInArea[i].healthHandler.getHit(direction * 2000, getExplosionDamage() * _damageLiveEventModifier, DamageType.TYPE_CRITICAL, null, true);
                        }
                    }
                }
                // The target is cleared so that the next cycle homes toward whatever is closest at
                // that point.
                _target = null;
                strikeLine.enabled = false;
            }
        }
        else
        {
            strikeLine.enabled = false;
        }

        // This check runs every frame, so the object deactivates on the frame its last strike
        // lands.
        if (_strikeCount >= getNumberOfStrikes())
        {
            gameObject.SetActive(false);
        }
    }

    public void reset()
    {
        _isEffectSpawned = false;
        _lastStrike = 0;
        _start = Time.time;
        _strikeCount = 0;
        _target = null;
        _hasStarted = false;
    }

    /// <summary>
    /// When a damage skill is assigned, the damage comes from GameData for that skill's
    /// DamageIncreaseUpgrade value and explosionDmg is ignored. The strike count below works the
    /// same way, rounded to the nearest int.
    /// </summary>
    public float getExplosionDamage()
    {
        if (damageIncreaseSkill)
        {
            return GameData.Instance.getSkillValue(damageIncreaseSkill.Id, 0, GameData.Instance.getSkills().DamageIncreaseUpgrade);
        }
        return explosionDmg;
    }

    public int getNumberOfStrikes()
    {
        if (strikesIncreaseSkill)
        {
            return Mathf.RoundToInt(GameData.Instance.getSkillValue(strikesIncreaseSkill.Id, 0, GameData.Instance.getSkills().StrikesIncreaseUpgrade));
        }
        return count;
    }
}
