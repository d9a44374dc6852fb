/*
 * Spreads up to three crystal pickups over the level. The root object keeps the first uncollected
 * pickup itself and instantiates linked child copies for the rest, flagged childObjective so their
 * own Start and Update bookkeeping is skipped. Each frame the root checks every linked pickup.
 * When one reaches full progress, the root tweens its crystal amount from that spot under its slot
 * id and plays the pickup sound.
 */
using System.Collections.Generic;

using UnityEngine;

public class ObjectiveCrystals : ObjectivePickUpItem {
    
    public int minCrystalsAmount = 2;
    public int maxCrystalsAmount = 5;
    public GameObject objectiveCrystalsPrefab;

    private int numberOfSpawns = 3;
    private bool childObjective;
    private ObjectivePickUpItem _pickupHandler;
    private List<CrystalsSpawn> _crystals;

    private class CrystalsSpawn {
        public int crystalsId;
        public int crystalsAmount;
        public ObjectivePickUpItem linkedObjective;

        public CrystalsSpawn(int id, int amount, ObjectivePickUpItem objective) {
            crystalsId = id;
            crystalsAmount = amount;
            linkedObjective = objective;
        }
    }

    /// <summary>
    /// childObjective is set right after Instantiate, before the child's Start runs, so children
    /// return here.
    /// </summary>
    protected virtual void Start() {
        if (childObjective) {
            return;
        }

        _pickupHandler = GetComponent<ObjectivePickUpItem>();

        LevelGenerator levelGenerator = LevelController.Instance.gameObject.GetComponent<LevelGenerator>();
        // If too few positions come back, the call is retried with a first argument of 1.
        List<Vector3> spawnPositions = levelGenerator.getSpawns(2 , 5);

        if (spawnPositions.Count < numberOfSpawns) {
            spawnPositions = levelGenerator.getSpawns(1, 5);
        }

        // Positions are sorted farthest from the world origin first, so the second slot takes the
        // farthest point and later slots pick at random.
        spawnPositions.Sort(delegate(Vector3 a, Vector3 b) {
            return b.sqrMagnitude.CompareTo(a.sqrMagnitude);
        });

        _crystals = new List<CrystalsSpawn>();
        int index = 0;

        Vector3 nextPickupPosition = transform.position;
        
        for (int i = 0; i < numberOfSpawns && spawnPositions.Count > 0; i++) {
            int crystalsAmount = Random.Range(minCrystalsAmount, maxCrystalsAmount + 1);

            // Slots already collected in this level are skipped but still use up a position, so
            // each remaining pickup keeps its own slot's place.
            if (!GameData.Instance.isCrystalsCollected(GameData.Instance.getSessionLevel(), i)) {
                ObjectivePickUpItem pickup;
                // The first uncollected slot reuses this object, moved to that slot's position.
                if (_crystals.Count == 0) {
                    pickup = _pickupHandler;
                    transform.position = nextPickupPosition;
                } else {
                    GameObject child = Instantiate(objectiveCrystalsPrefab, transform.parent);
                    LevelController.increaseMeshBounds(child, 1f);
                    child.GetComponent<ObjectiveCrystals>().childObjective = true;
                    child.transform.position = nextPickupPosition;
                    pickup = child.GetComponent<ObjectivePickUpItem>();
                    pickup.SetActive();
                    _pickupHandler.LinkObjective(pickup);
                }

                _crystals.Add(new CrystalsSpawn(i, crystalsAmount, pickup));
            }

            nextPickupPosition = spawnPositions[index];
            spawnPositions.RemoveAt(index);
            index = Random.Range(0, spawnPositions.Count);
        }
    }

    protected override void Update() {
        base.Update();

        if (childObjective) {
            return;
        }

        // Iterates backwards so RemoveAt does not skip the next entry.
        for (int i = _crystals.Count - 1; i >= 0; i--) {
            if (_crystals[i].linkedObjective.GetProgress() >= 1) {
                LevelController.Instance.tweenCrystals(_crystals[i].linkedObjective.transform.position, _crystals[i].crystalsAmount, _crystals[i].crystalsId);
                _crystals.RemoveAt(i);
                AudioManager.Instance.playSound(SoundIds.SOUND_CRYSTALS_PICKUP);
            }
        }
    }

    /// <summary>
    /// The objective can be created while at least one of the three slots for the current level is
    /// uncollected.
    /// </summary>
    public override bool CanBeCreated() {
        int collectedCrystalss = 0;
        for (int i = 0; i < numberOfSpawns; i++) {
            if (GameData.Instance.isCrystalsCollected(GameData.Instance.getSessionLevel(), i)) {
                collectedCrystalss++;
            }
        }

        return collectedCrystalss < numberOfSpawns;
    }
}
