/*
 * When enabled, waits 0.65 seconds, then brightens every object tagged GalaxyMapObject by adding
 * 30% of the galaxy map background colour, and slides an assigned decorative object in from the
 * side opposite DirectionX. The two coroutines animate this component's own transform, and the
 * spawn particle appears only after the entry animation ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EffectsContainer : MonoBehaviour //Spawns decorative object and applies some particle-spawning magic
{
    [Header("References")]
    [SerializeField]
    private ParticleSystem spawnParticle;
    [SerializeField]
    private ParticleSystem fadeParticles;
    [SerializeField]
    private GameObject decorativeObject;
    [HideInInspector]
    public float DirectionX;
    const short ANIMATION_SPEED = 400;

    private void OnEnable()
    {
        // The method is called by its name, so renaming SetDecorativeObject stops the effect
        // without a compile error.
        Invoke("SetDecorativeObject", 0.65f);
    }

    void SetDecorativeObject()
    {
        Color mapColor = FindObjectOfType<GalaxyMapBackgroundGenerator>().GetBackgroundColor() * 0.3f;

        if (decorativeObject != null && gameObject.activeSelf)
        {
            StartCoroutine(SpawnDecorativeObject());
        }

        GameObject[] mapObjects = GameObject.FindGameObjectsWithTag("GalaxyMapObject");

        foreach(GameObject mapObject in mapObjects)
        {
            // The tint is added rather than set, so each re-enable brightens these objects
            // further; .material gives each renderer its own material copy.
            mapObject.GetComponent<MeshRenderer>().material.SetColor("_Color", mapObject.GetComponent<MeshRenderer>().material.GetColor("_Color")+mapColor );
        }
    }

    public IEnumerator SpawnDecorativeObject()
    {
        byte nrOfAnimationSteps = 30;
        Vector3 startPosition = (DirectionX > 0) ? new Vector3(-100, 20, 150) : new Vector3(100, 20, 150);
        Vector3 targePosition = decorativeObject.transform.position;
        this.transform.localPosition = startPosition;
        decorativeObject.SetActive(true);

        for (byte i = 0; i < nrOfAnimationSteps; ++i)
        {
            if (this)
            {
                this.transform.localScale = Vector3.Lerp(new Vector3(2.5f, 0.5f,1), new Vector3(1, 1, 1), (float)i / nrOfAnimationSteps);
                // The 1.5 factor makes t reach 1 at step 20 of 30; Lerp clamps, so the last ten
                // steps hold at the target.
                this.transform.position = Vector3.Lerp(startPosition, targePosition, i*1.5f / nrOfAnimationSteps);
            }
            yield return new WaitForSecondsRealtime(0.005f);
        }

        this.spawnParticle.gameObject.SetActive(true);
    }

    public IEnumerator RemoveDecorativeObject(float directionX)
    {
        byte nrOfAnimationSteps = 40;
        for (byte i = 0; i < nrOfAnimationSteps; ++i)
        {
            if (this)
            {
                this.transform.localScale = Vector3.Lerp(decorativeObject.transform.localScale, new Vector3(2.5f, 0.5f, 1), (float)i / nrOfAnimationSteps);
                // Distance uses scaled deltaTime while the waits are realtime: at deltaTime 0.02
                // and directionX 1, each step moves 8 units.
                this.transform.Translate(Vector3.right * directionX * (ANIMATION_SPEED * Time.deltaTime));
            }
            yield return new WaitForSecondsRealtime(0.01f);
        }
    }
}
