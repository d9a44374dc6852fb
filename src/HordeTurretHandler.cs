/*
 * Turns a turret into a repairable objective. When its health runs out, onDeath disables its
 * shooting and AI, hides its health bar, and shows a progress bar, an objective circle and a text
 * prompt. While destroyed, each frame checks whether the circle is activated, and if so fills the
 * progress bar. When the bar is full, health is restored to maximum and the turret comes back
 * online.
 */
using UnityEngine;
using UnityEngine.UI;

public class HordeTurretHandler : MonoBehaviour
{
    public GameObject		        destroyedParticlesParent;
    public GameObject		        progressBase;
    public Image			        progressFill;
    /// <summary>
    /// Seconds of activated circle time needed to go from empty to full. The default of 10 adds
    /// deltaTime/10 per frame.
    /// </summary>
    public float		        	timeToHeal = 10f;
    private HealthHandler	        _healthHandler;
    /// <summary>
    /// The original health bar is kept so it can be given back to HealthHandler after repair, since
    /// it is set to null while destroyed.
    /// </summary>
    private Image			        _turretHealthbar;
    private ObjectiveCircle	        _objectiveCircle;
    private ParticleSystem[]		particles;
    private bool			        _destroyed;

    [Header("Names")]
    public string	DisplayText;
    public string	ProgressText;
	private IngameTextHandler textHandler;

    // Use this for initialization
    void Start ()
	{
		_healthHandler = GetComponent<HealthHandler>();

		_turretHealthbar = _healthHandler.healthbar;
		_objectiveCircle = GetComponentInChildren<ObjectiveCircle>();

		SetActiveProgressBar(false);
		SetCircleActive(false);
		textHandler = GetComponent<IngameTextHandler>();
		textHandler.textBase.gameObject.SetActive(false);
        
        _healthHandler.addOnDeathCallback(onDeath);
        particles = destroyedParticlesParent.GetComponentsInChildren<ParticleSystem>();
        _destroyed = false;
    }

	void SetCircleActive(bool activateCircle)
	{
		_objectiveCircle.gameObject.SetActive(activateCircle);
    }

    // Update is called once per frame
    void Update ()
	{
	    if (_destroyed)
	        checkState();
	}

	void checkState()
	{
		if (_objectiveCircle.isActivated())
		{
			// The prompt switches between the in-progress text and the default text, depending on
			// whether the circle is currently activated.
			textHandler.showText(Localizer.text(ProgressText), 0);
			healTurret(Time.deltaTime / timeToHeal);
		}
		else
			textHandler.showText(Localizer.text(DisplayText), 0);
	}

    void healTurret(float healAmount)
    {
        // The progress bar is the repair state: it starts at 0 from onDeath and is checked against
        // 1.
        if (progressFill.fillAmount < 1)
            progressFill.fillAmount += Time.deltaTime / timeToHeal;
        else
        {
            // Re-enabling turret
            _healthHandler.setHealth(_healthHandler.getMaxHealth());
            _healthHandler.healthbar = _turretHealthbar;
            setDestroyState(false);
            // Shrink(0) collapses the circle, compared with Shrink(4) when it was opened in
            // onDeath.
            _objectiveCircle.Shrink(0);
			SetActiveProgressBar(false);
			textHandler.textBase.gameObject.SetActive(false);
			_turretHealthbar.transform.parent.gameObject.SetActive(true);
		}
    }

    void SetParticlesActive(bool isActive)
    {
        foreach (ParticleSystem particle in particles)
        {
            // Each system is played every time, and only its emission is toggled. Turning emission
            // off lets existing particles finish rather than vanish.
            particle.Play();
            var particleEmission = particle.emission;
            particleEmission.enabled = isActive;
        }
    }

    void setDestroyState(bool destroyed)
    {
        SetParticlesActive(destroyed);
        // Shooting and AI are switched together with the destroyed flag, so a destroyed turret
        // neither aims nor fires.
        GetComponent<TurretShootingHandler>().enabled = !destroyed;
        GetComponent<TurretAI>().enabled = !destroyed;
        _healthHandler.healthbar = destroyed ? null : _turretHealthbar;
        _healthHandler.addOnDeathCallback(onDeath);
        _destroyed = destroyed;
    }

    void onDeath()
    {
        setDestroyState(true);
		// The fill is reset so every repair starts from empty.
		progressFill.fillAmount = 0;

		_turretHealthbar.transform.parent.gameObject.SetActive(false);
		SetActiveProgressBar(true);
		_objectiveCircle.SetEnableCircle(true);
        _objectiveCircle.Shrink(4);
        SetCircleActive(true);
        textHandler.textBase.gameObject.SetActive(true);

    }

    void SetActiveProgressBar(bool isActive)
    {
        progressBase.SetActive(isActive);
    }
}
