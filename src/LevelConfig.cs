/*
 * Per-planet level settings: background color, footstep sound, music, and the name of a
 * LevelAssets resource loaded from Config/Levels/. LoadLevelAssets has to run before any getter,
 * since each one reads levelAssets, which UnloadLevelAssets sets back to null. The piece getters
 * keep the prefabs whose level range covers the requested level and return their component of the
 * requested type; the ambient and fog getters pick a random entry.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using UnityEngine.Audio;

[CreateAssetMenu(fileName = "NewLevelAssets", menuName = "Config/LevelAsset")]
public class LevelAssets : ScriptableObject
{
    public PieceSpecs[] pieces;
    public DecoGroup[] decoGroups;
    public PieceSpecs[] replacements;
    public PieceSpecs[] collectibles;
    public AmbientSpecs[] ambientEffects;
    public FogSpecs[] fog;
}

[Serializable]
public class LevelSpecs : IListItem<PlanetIds> {
	public Color 	backgroundColor;
	public SoundIds footSteps;
	public AudioClip calmMusic;
	public AudioClip combatMusic;
    public string levelAssetsName;

    private LevelAssets levelAssets;
    private static string levelAssetsDirectory = "Config/Levels/";

    public void LoadLevelAssets()
    {
        // The as-cast yields null when the resource is missing or is not a LevelAssets asset.
        levelAssets = ((Resources.Load(levelAssetsDirectory + levelAssetsName)) as LevelAssets);
    }
    
    public void UnloadLevelAssets()
    {
        levelAssets = null;
    }

	public LevelPiece[] getPieces(int level) {
        return getAvailablePieces<LevelPiece>(level, levelAssets.pieces);
    }

	public LevelPiece[] getReplacements(int level) {
		return getAvailablePieces<LevelPiece>(level, levelAssets.replacements);
	}

	public DecoPiece[] getDecos(int level)
    {
        // A new random deco group is chosen on every call, so two calls for the same level can
        // return different decorations.
        PieceSpecs[] decoGroup = levelAssets.decoGroups[UnityEngine.Random.Range(0, levelAssets.decoGroups.Length)].decos;
        DecoPiece[] decos = getAvailablePieces<DecoPiece>(level, decoGroup);
        return decos;
    }

	public CollectibleSpawn[] getCollectibles(int level) {
		return getAvailablePieces<CollectibleSpawn>(level, levelAssets.collectibles);
	}

	private T[] getAvailablePieces<T>(int level, PieceSpecs[] array) {
		List<T> list = new List<T>();

		foreach (PieceSpecs item in array) {
			// A piece with minLevel 2 and maxLevel 5 appears on levels 2 through 5 inclusive; a
			// maxLevel of -1 removes the upper bound, and entries without a prefab are skipped.
			if(item.prefab != null && level >= item.minLevel) {
				if(item.maxLevel == -1 || level <= item.maxLevel) {
					list.Add(item.prefab.GetComponent<T>());
				}
			}
		}

		return list.ToArray();
	}

	public AmbientSpecs getRandomAmbientEffect() {
		// Empty arrays return null instead of being passed to the random picker.
		if(levelAssets.ambientEffects.Length == 0) {
			return null;
		}

		return Utils.randomFromArray<AmbientSpecs>(levelAssets.ambientEffects);
	}

	public FogSpecs getRandomFog() {
		if(levelAssets.fog.Length == 0) {
			return null;
		}

		return Utils.randomFromArray<FogSpecs>(levelAssets.fog);
	}
}

[Serializable]
public class PieceSpecs {
	public GameObject prefab;
    [Tooltip("The first level this piece will be encountered in.")]
    public int minLevel;
    [Tooltip("The last level this piece will be encountered in. -1 to disable this feature.")]
    public int maxLevel;
}

[Serializable]
public class DecoGroup {
    public PieceSpecs[] decos;
}

[Serializable]
public class FogSpecs {
	public Color    fogCenter;
	public Color    fogEdge;
    public Color    ShadowColor;
	public float    fogRadius;
}

[Serializable]
public class AmbientSpecs {
	public GameObject effect;
	public AudioClip audio;
}

public class LevelConfig : ListConfig<LevelSpecs, PlanetIds> {}
