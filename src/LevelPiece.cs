using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Edge connections of a level piece, one per side, named by world axis.
/// </summary>
[System.Serializable]
public class Connections {
    [Tooltip ("Top is positive Z")]
    public PieceConnection top;
    [Tooltip ("Right is positive X")]
    public PieceConnection right;
    [Tooltip ("Left is negative X")]
    public PieceConnection left;
    [Tooltip ("Bottom is negative Z")]
    public PieceConnection bottom;

    public override string ToString () {
        return "Connections:[TOP:" + top + ", RIGHT:" + right + ", LEFT:" + left + ", BOTTOM:" + bottom + "]";
    }



}

/// <summary>
/// Grid tile whose width and height are in grid cells; x and y hold its grid position.
/// </summary>
public class LevelPiece : MonoBehaviour {
    public int width;
    public int height;
    public Connections connections;

    // These guys are internal just for tracking the piece but we need to be able to get
    // at them from the editor so make them public just to show them
    [HideInInspector]
    public int x;
    [HideInInspector]
    public int y;
    /// <summary>
    /// Kept per rotation alongside possibleRotations so placement can match edges without
    /// recomputing them.
    /// </summary>
    [HideInInspector]
    public List<Connections> rotatedConnections = new List<Connections>();
    [HideInInspector]
    public List<int> possibleRotations = new List<int>();
}
