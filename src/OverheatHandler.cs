/*
 * This component tracks weapon temperature on a 0 to 100 scale, heats it per shot, cools it over
 * time and drives the cooling and overheat indicators. Initialization must run first, because it
 * loads the timings from WeaponSpecs and finds the gun object. SetNewWeaponTemperature adds heat,
 * and StartWeaponCoolingProcess and StopWeaponCoolingProcess toggle cooling, which Update advances
 * in steps about 0.1 seconds apart. While overheated and not cooling, Update counts overheatPause
 * down once per second and calls weaponOverheated on the frames in between, and that call starts
 * cooling once the pause is below zero. Cooling to zero ends in WeaponReady, which clears the
 * flags, the effect and the fill.
 */
using UnityEngine;
using UnityEngine.UI;

public class OverheatHandler : MonoBehaviour
{
    private float overheatTime = 10;
    /// <summary>
    /// A value of -1 means there was no previous shot, so the next shot adds a small fixed amount
    /// of heat instead of an amount based on the interval between shots.
    /// </summary>
    private float overheatLastBulletTime = -1;
    private float previousCoolingTimeStamp = -1;

    [Header("Overheat settings")]
    [Tooltip("Path to weapon overheat effect")]
    public string OverheatEffectPath;

    [Tooltip("Must be filled image")]
    public Image CoolingIndicator;

    [Tooltip("Image effect for overheat state")]
    public Image OverheatIndicator;
    public GameObject CoolingIndicatorBase;

    public bool IsOverheat
    {
        set
        {
            isOverheat = value;
        }
        get
        {
            return isOverheat;
        }
    }

    public bool SentOverheatMessage
    {
        set
        {
            sentOverheatMessage = value;
        }
        get
        {
            return sentOverheatMessage;
        }
    }

    public bool IsCooling
    {
        get
        {
            return isCooling;
        }
    }

    public float WeaponTemperature
    {
        get
        {
            return weaponTemperature;
        }
    }

    public float OverheatWeaponTemperature
    {
        get
        {
            return overheatWeaponTemperature;
        }
    }

    public float CoolingPause
    {
        get
        {
            return coolingPause;
        }
    }

    private GameObject overheatEffect;

    //Params for overheat algorythm
    private WeaponSpecs weaponSpecs;
    private bool isOverheat;
    private bool sentOverheatMessage;
    private bool _isOverheatEffectSpawned = false;
    private bool isCooling;
    private float weaponTemperature;
    private float overheatWeaponTemperature;
    private float coolingPause;
    private float overheatPause;
    private float overheatTimeStamp;
    private float coolingTimeStamp;
    private float coolingTime;
    private GameObject _playerGun;

    // Update is called once per frame
    void Update()
    {
        // Cooling steps run at most every 0.1 seconds. A coolingTimeStamp of -1, left by a shot or
        // a stop, passes this check at once.
        if (isCooling && Time.time - coolingTimeStamp >= 0.1f)
        {
            WeaponCoolingProcess();
        }

        if (isOverheat)
        {
            // The pause is counted in whole seconds. For example, an overheatPause of 2 needs
            // three decrements (1, 0, -1) before weaponOverheated starts cooling.
            if (Time.time - overheatTimeStamp >= 1 && !isCooling)
            {
                overheatTimeStamp = Time.time;
                overheatPause--;
            }
            else
            {
                weaponOverheated();
            }
        }
    }

    public void Initialization(WeaponSpecs specs)
    {
        //Initialize weapon temperature control variables
        weaponSpecs = specs;


        isOverheat = false;
        _isOverheatEffectSpawned = false;
        sentOverheatMessage = false;
        isCooling = false;

        if (CoolingIndicatorBase)
        {
            CoolingIndicatorBase.SetActive(true);
        }


        weaponTemperature = 0;
        // Temperature is a percentage, and 100 is the level that fills the cooling indicator
        // completely.
        overheatWeaponTemperature = 100;

        overheatTime = weaponSpecs.overheatTime;
        overheatPause = weaponSpecs.overheatPause;
        coolingPause = weaponSpecs.pauseBeforeCooling;
        coolingTime = weaponSpecs.coolingTime;

        _playerGun = Utils.findGameObjectWithTagRecursively(transform, "Weapon");
    }

    public void CoolEntirely()
    {
        weaponTemperature = 0;
        isOverheat = false;
        WeaponReady();
    }

    private void weaponOverheated()
    {
        if (OverheatIndicator)
        {
            OverheatIndicator.gameObject.SetActive(true);

            // The effect is spawned only once per overheat. The flag is cleared again only when
            // cooling reaches zero.
            if (!_isOverheatEffectSpawned && _playerGun != null)
            {

                overheatEffect = Instantiate(Resources.Load(OverheatEffectPath), _playerGun.transform) as GameObject;
                overheatEffect.transform.localPosition = new Vector3(0, 0, 3);
                overheatEffect.transform.localRotation = Quaternion.Euler(new Vector3(90, 0, 0));

                _isOverheatEffectSpawned = true;
            }
        }
            

        isOverheat = true;

        if (!isCooling && overheatPause < 0)
        {
            if (OverheatIndicator)
            {
                OverheatIndicator.gameObject.SetActive(false);
            }
            // The pause is restored so that the next overheat waits the full configured time
            // again.
            overheatPause = weaponSpecs.overheatPause;
            StartWeaponCoolingProcess();
        }
    }

    private void WeaponCoolingProcess()
    {
        float prevStamp = coolingTimeStamp;
        coolingTimeStamp = Time.time;

        float deltaTime = coolingTimeStamp - prevStamp;

        // A stamp of -1 marks the first step after a shot or a stop, so that step counts no
        // elapsed time.
        if (prevStamp == -1)
        {
            deltaTime = 0;
        }

        // Cooling removes 100 points over coolingTime seconds. For example, with coolingTime 5, a
        // 0.1 second step removes 2 points.
        float offset = deltaTime / coolingTime * 100;
        weaponTemperature -= offset;

        if (CoolingIndicator)
        {
            CoolingIndicator.fillAmount = Mathf.Clamp(weaponTemperature / overheatWeaponTemperature, 0, 1);
        }

        if (weaponTemperature <= 0)
        {
            //weapon cooling is ready
            if (isOverheat)
            {
                isOverheat = false;
            }

            if (OverheatIndicator)
            {
                OverheatIndicator.gameObject.SetActive(false);
            }

            _isOverheatEffectSpawned = false;

            weaponTemperature = 0;
            WeaponReady();
        }
    }

    public void StartWeaponCoolingProcess()
    {
        if (CoolingIndicatorBase)
        {
            CoolingIndicatorBase.SetActive(true);
        }

        // Cooling only starts when there is heat to remove. At zero temperature, isCooling stays
        // false.
        if (weaponTemperature > 0)
        {
            isCooling = true;
        }

        // After cooling starts, the next shot is treated as a first shot and adds only the fixed
        // amount of heat.
        overheatLastBulletTime = -1;
    }

    public void StopWeaponCoolingProcess()
    {
        isCooling = false;
        coolingTimeStamp = -1;
    }

    /// <summary>
    /// This is the shared end point of cooling and CoolEntirely. It clears the cooling and message
    /// flags, destroys any overheat effect and empties the indicator fill.
    /// </summary>
    private void WeaponReady()
    {
        isCooling = false;
        sentOverheatMessage = false;

        if (overheatEffect)
        {
            Destroy(overheatEffect);
        }

        if (CoolingIndicator)
        {
            CoolingIndicator.fillAmount = 0;
        }
    }

    //calculating neew weapon temperature value
    public void SetNewWeaponTemperature()
    {
        float prevStamp = overheatLastBulletTime;

        overheatLastBulletTime = Time.time;

        float offset = 0;

        // Heat is 100 points per overheatTime seconds of interval between shots. For example, with
        // overheatTime 10 and shots 0.5 seconds apart, each shot adds 5 points. A first shot adds
        // 0.01.
        if (prevStamp > 0)
        {
            offset = ((overheatLastBulletTime - prevStamp) / overheatTime) * 100;
        }
        else
        {
            offset = 0.01f;
        }

        weaponTemperature += offset;
        // This makes the next cooling step zero-length, so time spent firing is never counted as
        // cooling.
        coolingTimeStamp = -1;
    }
}
