/*
 * Zoomable object placed in a galaxy hierarchy by its parent and its sector, system and planet
 * indices.
 */
using UnityEngine;

public interface IGalaxyObject : IZoomable
{
	IGalaxyObject ParentGalaxyObject { get; }
	int SectorIndex { get; }
	int SystemIndex { get; }
	int PlanetIndex { get; }
	int AbsoluteSystemIndex { get; }
}
