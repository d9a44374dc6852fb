using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// Area attack indicator attack is shown before the boss uses an area attack on the player.
/// 
/// The indicator is created at the location of the player and after a certain amount of time the projectile will impact the location and deal area of effect damage.
/// 
/// The indicator will disappear.
/// </summary>
public class AreaAttackIndicator:MonoBehaviour {

    public Image TimerImage; //Progress indicator to show how long the player has before the attack lands
    public ParticleSystem CirclesParticleSystem;
    public ParticleSystem SmokeParticleSystem;
    public GameObject Projectile; //Projectile to land on the player indicator position

    public float ExplosionTime = 4;
    public float Damage = 50;

    private float scaledDamage; //Damage appled to player, scaled by the difficulty
    #region Unity functions

    void Start() {
        StartCoroutine(areaAttackCoroutine());
        // Damage is scaled once, when the indicator spawns; a difficulty change during the
        // countdown has no effect on it.
        scaledDamage=Damage*GameData.Instance.getDamageDifficultyMultiplier();
    }

    #endregion

    private IEnumerator<YieldInstruction> areaAttackCoroutine() {
        float appearTime = 0.5f;
        float disappearTime = 0.5f;
        float projectileFlyTime = 0.8f;

        //Appear phase
        transform.localScale=Vector3.zero;
        // The timer is reset and the projectile hidden before the scale-in, so neither is visible
        // while the indicator grows.
        TimerImage.fillAmount=0;
        Projectile.SetActive(false);
        iTween.ScaleTo(gameObject,new Hashtable() {
            {"scale",new Vector3(1,1,1)},
            {"time",appearTime},
            {"islocal",true},
            {"easetype",iTween.EaseType.easeOutBack},
            {"delay",0.02f}
        });
        yield return new WaitForSeconds(appearTime);
        Projectile.SetActive(true);

        //Timer filling phase
        iTween.ValueTo(gameObject,iTween.Hash(
        "from",0f,
        "to",1f,
        "time",ExplosionTime,
        "easeType",iTween.EaseType.linear,
        "onupdate","updateTimer"));
        // Only waits for the timer minus flight time, so the projectile lands just as the timer
        // fills; with the defaults of 4 and 0.8 it launches at 3.2 s. An ExplosionTime shorter
        // than 0.8 would make it launch straight away and land before the timer fills.
        yield return new WaitForSeconds(ExplosionTime-projectileFlyTime);

        //Projectile flyaway phase
        iTween.MoveTo(Projectile,iTween.Hash("position",Vector3.zero,"easetype",iTween.EaseType.linear,"time",projectileFlyTime,"islocal",true));
        yield return new WaitForSeconds(projectileFlyTime);

        //Projectile landing phase
        ParticleSystem.EmissionModule em;
        // Emission is switched off instead of clearing, so particles already spawned fade out
        // naturally.
        em=CirclesParticleSystem.emission;
        em.enabled=false;
        em=SmokeParticleSystem.emission;
        em.enabled=false;

        GameObject Explosion = Instantiate(Resources.Load("Prefabs/Particles/ScaleableExplosion"),LevelController.Instance.transform) as GameObject;
        // The explosion is placed at a fixed height of 0.1, just above the ground, whatever the
        // indicator's own height.
        Explosion.transform.position=new Vector3(transform.position.x,0.1f,transform.position.z);
        ScaleableEffect scaleableEffect=Explosion.GetComponent<ScaleableEffect>();
        if (scaleableEffect) {
            scaleableEffect.setScale(1.25f);
        }
        applyDamage();
        AudioManager.Instance.playSound(SoundIds.SOUND_EXPLOSION);

        //Diappear phase
        iTween.ScaleTo(gameObject,new Hashtable() {
            {"scale",new Vector3(0,0,0)},
            {"time",disappearTime},
            {"islocal",true},
            {"easetype",iTween.EaseType.easeOutBack},
            {"delay",0.02f}
        });
        yield return new WaitForSeconds(disappearTime);

        // The explosion is removed together with the indicator's scale-out; 0.5 s later the
        // indicator itself is destroyed.
        Destroy(Explosion);

        yield return new WaitForSeconds(0.5f);
        Destroy(gameObject);
    }

    /// <summary>
    /// Checks for objects in the area of the attack which can be hit, e.g. player
    /// </summary>
    private void applyDamage() {
        float explosionRadius = 5;
        List<ObjectInfo> objects = LevelInfo.Instance.getObjectsInArea(transform.position,explosionRadius);
        foreach (ObjectInfo objectInfo in objects) {
            // Only friendly health types take damage, so the boss's attack never hits enemies.
            if (objectInfo.healthHandler&&objectInfo.healthHandler.type==HealthType.TYPE_FRIENDLY) {
                Vector3 directionToTarget = (objectInfo.obj.transform.position-transform.position).normalized;
                // The hit force is the unit direction away from the blast centre times 1000.
                objectInfo.healthHandler.getHit(directionToTarget*1000,scaledDamage,DamageType.TYPE_DEFAULT,gameObject,false);
            }
        }
    }

    private void updateTimer(float value) {
        TimerImage.fillAmount=value;
    }
}
