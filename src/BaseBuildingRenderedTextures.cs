/*
 * Renders icon textures of base buildings at run time and serves them by building type and level.
 * Start gathers the enabled building types from BaseBuildingConfig. Loading any scene other than
 * Game sets a flag that Update polls. GenerateIcons then places each matching prefab under a
 * camera named BuildingsRenderToTexture, renders it into a new RenderTexture for each of up to two
 * prefab levels, and destroys the copy. Loading the Game scene replaces the list with an empty
 * one, which lets the next other scene load render the icons again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BaseBuildingRenderedTextures : MonoBehaviour
{
    private static BaseBuildingRenderedTextures instance = null;
    /// <summary>
    /// Returns null before Awake stores an instance or after that object is destroyed.
    /// </summary>
    public static BaseBuildingRenderedTextures Instance
    {
        get
        {
            if (instance)
            {
                return instance.GetComponent<BaseBuildingRenderedTextures>();
            }
            else
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Filled by GenerateIcons with one entry per active prefab; GenerateIcons only works while
    /// this list is empty.
    /// </summary>
    public List<BuildingRenderedTexture> BuildingsIconTextures = new List<BuildingRenderedTexture>();
    /// <summary>
    /// Set on each non-Game scene load and cleared only once the render camera has been found, so
    /// generation is retried every frame until then.
    /// </summary>
    private bool GenerateWhenPossible;
    private GameObject RenderCamera;
    public PositionRotationAndScale RenderCameraPosition;
    public PositionRotationAndScale RenderObjectPosition;
    public Material ObjectOverrideMaterial;

    public BuildingPrefab[] ListOfPrefabsToGenerateIconsFrom;
    public List<BaseBuildingType> ActiveBuildingTypes;


    /// <summary>
    /// Unlike BaseBuildingConfig, this object is not marked DontDestroyOnLoad here; a later copy
    /// destroys its own GameObject.
    /// </summary>
    void Awake()
    {
        // Singleton from this point
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            instance = this;
        }
    }

    /// <summary>
    /// Reads BaseBuildingConfig.Instance, so that singleton's Awake must already have run or this
    /// throws. BUILDING_NONE is never rendered, and each type is listed once even if several
    /// configs share it.
    /// </summary>
    void Start()
    {
        ActiveBuildingTypes.Clear();
        foreach (var Building in BaseBuildingConfig.Instance.BuildingsConfiguration)
        {
            if (Building.Enabled && Building.Type != BaseBuildingType.BUILDING_NONE && !ActiveBuildingTypes.Contains(Building.Type))
            {
                ActiveBuildingTypes.Add(Building.Type);
            }
        }
    }

    private void OnEnable()
    {
        // Removed only at application quit, so the handler stays attached while this component is
        // disabled.
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void OnApplicationQuit()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    private void OnSceneLoaded(Scene CurrentScene, LoadSceneMode mode)
    {
        // Compared ignoring case under the current culture, so Game, game or GAME all clear the
        // list instead of setting the flag.
        if (CurrentScene.name.Equals("Game", System.StringComparison.CurrentCultureIgnoreCase))
        {
            BuildingsIconTextures = new List<BuildingRenderedTexture>();
        }
        else
        {
            GenerateWhenPossible = true;
        }
    }

    void Update()
    {
        // Polling lets generation wait until a loaded scene actually contains the render camera.
        if (GenerateWhenPossible)
        {
            GenerateIcons();
        }
    }
    
	void GenerateIcons()
    {
        // Runs only when no icons exist yet, at least one prefab is listed and a scene load has
        // asked for generation.
        if (BuildingsIconTextures.Count == 0 && ListOfPrefabsToGenerateIconsFrom.Length > 0 && GenerateWhenPossible)
        {
            if(RenderCamera == null)
            {
                RenderCamera = GameObject.Find("BuildingsRenderToTexture");
            }

            if (RenderCamera == null)
            {
                // GenerateWhenPossible stays true here, so Update repeats the search next frame,
                // and keeps doing so in a scene without the camera.
                return;
            }

            GenerateWhenPossible = false;
            // The camera is disabled so it does not draw every frame; each icon is produced by the
            // explicit Render call below.
            RenderCamera.GetComponent<Camera>().enabled = false;

            RenderCamera.transform.position = RenderCameraPosition.Position;
            RenderCamera.transform.localEulerAngles = RenderCameraPosition.Rotation;
            RenderCamera.transform.localScale = RenderCameraPosition.Scale;

            foreach (BuildingPrefab building in ListOfPrefabsToGenerateIconsFrom)
            {
                // Prefabs whose type is not enabled in BaseBuildingConfig get no entry, so
                // GetBuildingIconTexture returns null for them.
                if (!ActiveBuildingTypes.Contains(building.BuildingType))
                {
                    continue;
                }
                BuildingRenderedTexture renderedIcon = new BuildingRenderedTexture();
                renderedIcon.BuildingType = building.BuildingType;

                string BuildingPrefabPath = null;
                Vector3 BuildingPrefabPositionOverride = Vector3.zero;
                Vector3 BuildingPrefabRotationOverride = Vector3.zero;
                Vector3 BuildingPrefabScaleOverride = Vector3.zero;

                // Pass 0 uses the level 1 prefab and pass 1 the level 2 prefab; a null path skips
                // its pass and leaves that icon field unset, but the entry is still added.
                for (int i = 0; i < 2; i++)
                {
                    if (i == 0)
                    {
                        BuildingPrefabPath = building.BuildingPrefabLevel1Path;
                        BuildingPrefabPositionOverride = building.BuildingPrefabLevel1PositionOverride;
                        BuildingPrefabRotationOverride = building.BuildingPrefabLevel1RotationOverride;
                        BuildingPrefabScaleOverride = building.BuildingPrefabLevel1ScaleOverride;
                    }

                    if (i == 1)
                    {
                        BuildingPrefabPath = building.BuildingPrefabLevel2Path;
                        BuildingPrefabPositionOverride = building.BuildingPrefabLevel2PositionOverride;
                        BuildingPrefabRotationOverride = building.BuildingPrefabLevel2RotationOverride;
                        BuildingPrefabScaleOverride = building.BuildingPrefabLevel2ScaleOverride;
                    }

                    if (BuildingPrefabPath != null)
                    {
                        // We have a valid prefab
						GameObject buildingGO = (GameObject)GameObject.Instantiate(Resources.Load(BuildingPrefabPath));
                        buildingGO.gameObject.transform.SetParent(RenderCamera.transform);
                        // The shared RenderObjectPosition values apply first and a per-prefab
                        // override replaces them only when non-zero, so Vector3.zero means no
                        // override and an exact zero position, rotation or scale cannot be forced
                        // this way.
                        buildingGO.gameObject.transform.localPosition = RenderObjectPosition.Position;
                        // Apply Override if there is one
                        if (BuildingPrefabPositionOverride != Vector3.zero)
                        {
                            buildingGO.gameObject.transform.localPosition = BuildingPrefabPositionOverride;
                        }
                        buildingGO.gameObject.transform.localEulerAngles = RenderObjectPosition.Rotation;
                        // Apply Override if there is one
                        if (BuildingPrefabRotationOverride != Vector3.zero)
                        {
                            buildingGO.gameObject.transform.localEulerAngles = BuildingPrefabRotationOverride;
                        }
                        buildingGO.gameObject.transform.localScale = RenderObjectPosition.Scale;
                        // Apply Override if there is one
                        if (BuildingPrefabScaleOverride != Vector3.zero)
                        {
                            buildingGO.gameObject.transform.localScale = BuildingPrefabScaleOverride;
                        }

                        // Use the override material for the render
                        MeshRenderer defenceMeshRenderer = null;
                        SkinnedMeshRenderer buildingSkinnedRenderer = null;

                        // Drone prefabs are expected to carry a MeshRenderer on their root and
                        // other buildings a SkinnedMeshRenderer somewhere in their hierarchy; if
                        // the expected renderer is absent, the material assignment throws.
                        if(building.BuildingType != BaseBuildingType.BUILDING_DRONE)
                        {
                            buildingSkinnedRenderer = buildingGO.gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
                            buildingSkinnedRenderer.material = ObjectOverrideMaterial;
                        }
                        else
                        {
                            defenceMeshRenderer = buildingGO.gameObject.GetComponent<MeshRenderer>();
                            defenceMeshRenderer.material = ObjectOverrideMaterial;
                        }

                        // Disable health handling on the rendered copy
                        HealthHandler buildingHealth = buildingGO.gameObject.GetComponentInChildren<HealthHandler>();
                        // Optional: a prefab without a HealthHandler is rendered as is, while one
                        // that has it gets the component disabled so its Unity callbacks stop on
                        // the copy.
                        if(buildingHealth != null)
                        {
                            buildingHealth.enabled = false;
                        }

                        // Only BUILDING_DEFENCE_A has TurretShootingHandler and TurretAI disabled,
                        // and only when both are found.
                        if (building.BuildingType == BaseBuildingType.BUILDING_DEFENCE_A)
                        {
                            TurretShootingHandler TurretShooting = buildingGO.gameObject.GetComponentInChildren<TurretShootingHandler>();
                            TurretAI TurretAIComponent = buildingGO.gameObject.GetComponentInChildren<TurretAI>();
                            if (TurretShooting != null && TurretAIComponent != null)
                            {
                                TurretShooting.enabled = false;
                                TurretAIComponent.enabled = false;
                            }
                        }

                        // Remove the health bar from the rendered copy
                        foreach (Transform child in buildingGO.gameObject.transform)
                        {
                            // Matched by exact name among direct children only; deeper descendants
                            // are not checked.
                            if (child.gameObject.name.Equals("EnemyHealthBarPrefab"))
                            {
                                DestroyImmediate(child.gameObject);
                            }
                        }

                        //We want smaller surface for low quality devices
                        int surface = 512;
                        // For example, Low quality on a device without ARGB1555 support gives a
                        // 256x256 ARGB32 texture with a 16-bit depth buffer and 2x antialiasing.
                        RenderTextureFormat format = RenderTextureFormat.ARGB1555;

                        //Low quality we want smaller surface
                        if (QualityManager.GetSelectedQuality() == Quality.Low)
                        {
                            surface = 256;
                        }

                        // Try ARGB1555, and if not supported, use ARGB32
                        if (!SystemInfo.SupportsRenderTextureFormat(format))
                        {
                            //ARGB32 format as fallback
                            format = RenderTextureFormat.ARGB32;
                        }

                        // We have the Prefab right now, generate the render texture
                        RenderTexture rt = new RenderTexture(surface, surface, 16, format); 
                        rt.antiAliasing = 2;
						rt.Create();

                        // We set references to render texture, render it, and reset render texture
                        RenderCamera.GetComponent<Camera>().targetTexture = rt;
                        // Render draws synchronously into rt even though the camera component is
                        // disabled; targetTexture is left pointing at the last texture once the
                        // loops end.
                        RenderCamera.GetComponent<Camera>().Render();

                        // Store the render texture
                        if (i == 0)
                        {
                            renderedIcon.BuildingIconLevel1 = rt;
                        }
                        if (i == 1)
                        {
                            renderedIcon.BuildingIconLevel2 = rt;
                        }

                        // Removed at once so the copy is gone before the next prefab is placed
                        // under the same camera and rendered.
                        DestroyImmediate(buildingGO.gameObject);
                    }
                }
                // Save the RenderedIcon Object
                BuildingsIconTextures.Add(renderedIcon);
            }
        }
    }

    /// <summary>
    /// Returns the first entry whose type matches: levels 1 to 3 give the level 1 render and 4 to 6
    /// the level 2 render, so Level 5 yields BuildingIconLevel2. Any other level, a level whose
    /// prefab was skipped, an unknown type or an empty list gives null.
    /// </summary>
    public RenderTexture GetBuildingIconTexture(BaseBuildingType BuildingType, int Level)
    {
        if (BuildingsIconTextures.Count == 0)
        {
            return null;
        }

        RenderTexture icon = null;

        foreach (var Building in BuildingsIconTextures)
        {
            if (Building.BuildingType == BuildingType)
            {
                switch (Level)
                {
                    case 1:
                    case 2:
                    case 3:
                        icon = Building.BuildingIconLevel1;
                        break;
                    case 4:
                    case 5:
                    case 6:
                        icon = Building.BuildingIconLevel2;
                        break;
                }
                return icon;
            }
        }

        return icon;
    }
}
