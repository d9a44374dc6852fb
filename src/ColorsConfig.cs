/*
 * Pairs each ColorIds entry with a Color, kept in a ListConfig keyed by those ids.
 */
using UnityEngine;
using System;

[Serializable]
public class ColorSpecs : IListItem<ColorIds> {
	public Color	color;
}

public class ColorConfig : ListConfig<ColorSpecs, ColorIds> {
}
