/*
 * Rebuilds the galaxy map backdrop whenever the selected sector changes. For each change it plays
 * a one-sided travel effect, cross-fades the nebula texture and tint through that effect's
 * renderer, swaps the decorative asteroid prefab and recreates a tinted glow under the background
 * camera. Start copies the background material and draws the first sector before subscribing to
 * GalaxyManager's sector-change event. OnEnable resubscribes only once Start has run, so the first
 * enable does not add the handler twice. currentDirectionX, set through
 * SetDirectionForTravelEffect, picks the right or left renderer and is handed to the asteroid
 * prefab.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GalaxyMapBackgroundGenerator : MonoBehaviour
{
    /// <summary>
    /// Cached by Instance; the getter searches the scene only while this is null.
    /// </summary>
    private static GalaxyMapBackgroundGenerator instance;

    [SerializeField, Header("References")]
    private MeshRenderer galaxyMapBackgroundRenderer;
    [SerializeField]
    private MeshRenderer galaxyMapSectorTravelRendererRight, galaxyMapSectorTravelRendererLeft;
    [SerializeField]
    private Transform decorativeObjectPositions;
    [SerializeField]
    private Transform cameraGlowObjectPosition;

    /// <summary>
    /// Kept within -1..1; a positive value selects the right travel renderer, while zero or a
    /// negative value selects the left one.
    /// </summary>
    private float currentDirectionX;
    private GameObject decorativeObjectOnBackground;
    private GameObject cameraGlowObject;

    private Color selectedGalaxyBackgroundColor;
    private bool hasStarted;

    public static GalaxyMapBackgroundGenerator Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<GalaxyMapBackgroundGenerator>();
            }
            return instance;
        }
    }

    private void Start()
    {
        // Replaces the renderer's material with its own copy, so the texture and tint changes
        // below affect only this renderer.
        galaxyMapBackgroundRenderer.material = new Material(galaxyMapBackgroundRenderer.material);

        GenerateGalaxyMapBackgroundForNewSector(GalaxyManager.Instance.GetCurrentSectorIndex());
        GalaxyManager.Instance.OnSelectedSectorChanged += GenerateGalaxyMapBackgroundForNewSector;
        hasStarted = true;
    }

    private void OnEnable()
    {
        if (hasStarted)
        {
            GalaxyManager.Instance.OnSelectedSectorChanged += GenerateGalaxyMapBackgroundForNewSector;
        }
    }

    private void OnDisable()
    {
        // Removing a handler that was never added leaves a C# event unchanged.
        GalaxyManager.Instance.OnSelectedSectorChanged -= GenerateGalaxyMapBackgroundForNewSector;
    }

    public void GenerateGalaxyMapBackgroundForNewSector(int currentSectorIndex)
    {
        // Old objects are cleared first because the fields are overwritten with new instances
        // right after.
        RemovesOldObjectsFromGalaxyMap();

        // Both coroutines read currentDirectionX as they start, so they pick the same renderer.
        StartCoroutine(StartTravelEffect());
        StartCoroutine(UpdateGalaxyMapBackgroundColor(currentSectorIndex));
        SetObjectsOnGalaxyMap(currentSectorIndex);
        SetCameraGlowObject(currentSectorIndex);
    }

    public void TurnOffEffectsOnMissionScreen()
    {
        if (decorativeObjectOnBackground != null)
        {
            decorativeObjectOnBackground.SetActive(false);
        }
        if (cameraGlowObject != null)
        {
            cameraGlowObject.SetActive(false);
        }
    }

    public void TurnOnEffectsOnMissionScreen()
    {
        if (decorativeObjectOnBackground != null)
        {
            decorativeObjectOnBackground.transform.position = decorativeObjectPositions.position;
            decorativeObjectOnBackground.SetActive(true);
        }
        if (cameraGlowObject != null)
        {
            cameraGlowObject.SetActive(true);
        }
    }

    public void SetDirectionForTravelEffect(float deltaX)
    {
        currentDirectionX = Mathf.Clamp(deltaX, -1.0f, 1.0f);
    }

    private IEnumerator StartTravelEffect()
    {
        // A direction of 0.4 picks the right renderer; -0.4 or 0 picks the left. It stays visible
        // for 0.75 seconds of unscaled time.
        MeshRenderer currentEffect = currentDirectionX > 0 ? galaxyMapSectorTravelRendererRight : galaxyMapSectorTravelRendererLeft;
        currentEffect.gameObject.SetActive(true);

        yield return new WaitForSecondsRealtime(0.75f);
        currentEffect.gameObject.SetActive(false);
    }

    private IEnumerator UpdateGalaxyMapBackgroundColor(int currentSectorIndex)
    {
        float blend = 0;
        float blendStep = 0.1f;

        MeshRenderer currentEffect = currentDirectionX > 0 ? galaxyMapSectorTravelRendererRight : galaxyMapSectorTravelRendererLeft;
        // The old texture goes into _MainTex before mainTexture is replaced, so the effect
        // material holds both the old and new nebula for _Blend to mix.
        currentEffect.material.SetTexture("_MainTex", galaxyMapBackgroundRenderer.material.mainTexture);

        string nebulaOfCurenSector = GameData.Instance.GalaxyConfigPrefab.GetSectorNebula(currentSectorIndex);
        Texture newNebulaTexture = Resources.Load(nebulaOfCurenSector) as Texture;
        galaxyMapBackgroundRenderer.material.mainTexture = newNebulaTexture;
        currentEffect.material.SetTexture("_SecondTex", newNebulaTexture);

        Color current = new Color();
        Color previous = galaxyMapBackgroundRenderer.material.GetColor("_TintColor");
        float timestamp = Time.time;
        // Loops until the lerp lands exactly on the sector colour; with t set to elapsed seconds ×
        // 2, Lerp clamps t to 1 after 0.5 seconds of Time.time.
        while (current != GameData.Instance.GalaxyConfigPrefab.GetSectorColor(currentSectorIndex))
        {
            current = Color.Lerp(previous, GameData.Instance.GalaxyConfigPrefab.GetSectorColor(currentSectorIndex), (Time.time - timestamp) * 2.0f);
            galaxyMapBackgroundRenderer.material.SetColor("_TintColor", current);

            currentEffect.material.SetColor("_TintColor", current);

            // _Blend climbs by 0.1 per iteration and stops once another step would pass 1.1, so it
            // settles near 1 after about ten iterations.
            if (blend + blendStep < 1.1)
            {
                blend += blendStep;
            }
            currentEffect.material.SetFloat("_Blend", blend);

            // The wait uses unscaled time while the lerp reads scaled Time.time, so the fade
            // advances only while game time runs.
            yield return new WaitForSecondsRealtime(0.025f);
        }
    }

    private void RemovesOldObjectsFromGalaxyMap()
    {
        if (decorativeObjectOnBackground != null)
        {
            // The exit coroutine runs on this component with the current direction, and the object
            // is destroyed 0.2 seconds later.
            StartCoroutine(decorativeObjectOnBackground.GetComponent<EffectsContainer>().RemoveDecorativeObject(currentDirectionX));
            Destroy(decorativeObjectOnBackground, 0.2f);
        }

        if (cameraGlowObject != null)
        {
            Destroy(cameraGlowObject);
        }
    }

    private void SetObjectsOnGalaxyMap(int currentSectorIndex)
    {
        // Defaults to 1 and is replaced by the configured index only when the sector has a galaxy
        // object.
        int asteroidVersion = 1;
        bool isGalaxyObject = GameData.Instance.GalaxyConfigPrefab.GetInfoAboutGalaxyObject(currentSectorIndex);
        if (isGalaxyObject)
        {
            asteroidVersion = GameData.Instance.GalaxyConfigPrefab.GetIndexOfGalaxyObject(currentSectorIndex);
        }
        Vector3 tmpDecortaivePosition = decorativeObjectPositions.position;

        if (isGalaxyObject)
        {
            // For example, index 3 loads "Models/galaxy/Prefabs/Asteroids_Ver_3".
            decorativeObjectOnBackground = Instantiate(Resources.Load("Models/galaxy/Prefabs/Asteroids_Ver_" + asteroidVersion) as GameObject);
            decorativeObjectOnBackground.transform.position = tmpDecortaivePosition;
            decorativeObjectOnBackground.transform.localScale = new Vector3(1, 1, 1);
            decorativeObjectOnBackground.transform.SetParent(transform);
            decorativeObjectOnBackground.GetComponent<EffectsContainer>().DirectionX = currentDirectionX;
        }
    }

    private void SetCameraGlowObject(int currentSectorIndex)
    {
        Vector3 tmpCameraGlowPosition = cameraGlowObjectPosition.position;

        cameraGlowObject = Instantiate(Resources.Load("Models/galaxy/Prefabs/Galaxy_Map_Glow") as GameObject);
        // Uses the sector colour's RGB with alpha fixed at 0.4.
        cameraGlowObject.GetComponent<MeshRenderer>().material.SetColor("_TintColor", new Color(GameData.Instance.GalaxyConfigPrefab.GetSectorColor(currentSectorIndex).r,
            GameData.Instance.GalaxyConfigPrefab.GetSectorColor(currentSectorIndex).g, GameData.Instance.GalaxyConfigPrefab.GetSectorColor(currentSectorIndex).b, 0.4f));
        cameraGlowObject.transform.position = tmpCameraGlowPosition;
        // Parented to the camera object found by name, so the glow follows that camera.
        cameraGlowObject.transform.SetParent(GameObject.Find("Camera_galaxy_bg").transform);
    }

    public IEnumerator MoveObstaclesOnGalaxyMapBackground(float direction)
    {
        // Runs up to 30 steps, 0.01 s of real time apart. Each step moves the object along its
        // local x axis by direction × 6 × frame delta, and the loop stops early once the object is
        // gone.
        for (byte i = 0; i < 30; i++)
        {
            if (decorativeObjectOnBackground == null)
            {
                break;
            }
            decorativeObjectOnBackground.transform.Translate(direction * Vector3.right * (6f * Time.deltaTime));

            yield return new WaitForSecondsRealtime(0.01f);
        }
    }

    public Color GetBackgroundColor()
    {
        // Returns the tint as it is now, which may be partway through a fade.
        return galaxyMapBackgroundRenderer.material.GetColor("_TintColor");
    }
}
