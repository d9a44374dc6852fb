/*
 * Tracks how much of a level's explorable grid the player has walked near and reports it as
 * progress toward a required share. Start copies the generator's explorable map into an integer
 * grid where -1 marks cells that don't count, 0 unexplored cells and 1 explored cells. Each frame
 * Update turns the player's world position into a grid cell and passes it to areaExplored. That
 * method marks the surrounding cells and recomputes the stored ratio, which getProgress and
 * isFinished then compare against areaRequirement.
 */
using System;
using UnityEngine;

public class ObjectiveExploreArea : MonoBehaviour
{
    /// <summary>
    /// Share of explorable cells, from 0 to 1, that must be explored before isFinished returns
    /// true.
    /// </summary>
    [Range(0f, 1f)]
    public float areaRequirement;

    public bool drawDebug;

    private GameObject _player;
    /// <summary>
    /// Explorable flags from the level generator, indexed [x, z] in map pieces.
    /// </summary>
    private bool[,] _area;
    /// <summary>
    /// Per-cell state: -1 not explorable, 0 not yet explored, 1 explored. It has the same size as
    /// _area.
    /// </summary>
    private int[,] _exploredArea;

    /// <summary>
    /// World-space size of one grid cell, used to map positions to indices and indices back to
    /// positions.
    /// </summary>
    private int _pieceSize;
    /// <summary>
    /// Fraction of explorable cells explored so far, from 0 to 1. It is only recomputed when a cell
    /// changes.
    /// </summary>
    private float _progress;

    private void Start()
    {
        // Requires an object named "LevelController" carrying a LevelGenerator to exist when Start
        // runs.
        LevelGenerator generator = GameObject.Find("LevelController").GetComponent<LevelGenerator>();
        _area = generator.getExplorableMap();
        _exploredArea = new int[_area.GetLength(0), _area.GetLength(1)];

        int sure = 0;
        int unsure = 0;
        for (int i = 0; i < _area.GetLength(0); i++)
        {
            for (int j = 0; j < _area.GetLength(1); j++)
            {
                if (_area[i, j])
                {
                    _exploredArea[i, j] = 0;
                    sure++;
                }
                else
                {
                    _exploredArea[i, j] = -1;
                    unsure++;
                }
            }
        }

        _pieceSize = generator.getMapPieceSize();
    }

    private void Update()
    {
        // The player is searched by tag until found, so nothing is tracked on the frame the lookup
        // succeeds.
        if (_player == null)
        {
            _player = GameObject.FindWithTag("Player");
        }
        else
        {
            // World x and z become cell indices by dividing by the piece size and truncating. With
            // a piece size of 10, position 25.7 gives cell 2.
            int x = (int)(_player.transform.position.x / _pieceSize);
            int y = (int)(_player.transform.position.z / _pieceSize);
            areaExplored(x, y);
        }

        if (drawDebug)
        {
            // Draws a short vertical marker per cell, each lasting 0.25 s. Explored cells also
            // pass the >= 0 test, so they get both a cyan and a green line.
            for (int i = 0; i < _exploredArea.GetLength(0); i++)
            {
                for (int j = 0; j < _exploredArea.GetLength(1); j++)
                {
                    // points to explore
                    if (_exploredArea[i, j] >= 0)
                    {
                        Debug.DrawLine(new Vector3(i * _pieceSize, 1, j * _pieceSize), new Vector3(i * _pieceSize, 3, j * _pieceSize), Color.cyan, .25f);
                    }

                    // explored points
                    if (_exploredArea[i, j] == 1)
                    {
                        Debug.DrawLine(new Vector3(i * _pieceSize, 1, j * _pieceSize), new Vector3(i * _pieceSize, 3, j * _pieceSize), Color.green, .25f);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Marks the 3x3 block of cells centred on (x, y) as explored. Indices outside the grid are
    /// skipped, and cells at -1 are left alone.
    /// </summary>
    private void areaExplored(int x, int y)
    {
        bool changed = false;
        for (int i = x-1; i <= x+1; i++)
        {
            for (int j = y-1; j <= y+1; j++)
            {
                if (i < 0 || j < 0 || i >= _exploredArea.GetLength(0) || j >= _exploredArea.GetLength(1))
                {
                    continue;
                }

                if (_exploredArea[i, j] == 0)
                {
                    _exploredArea[i, j] = 1;
                    changed = true;
                }
            }
        }

        // The full recount runs only when at least one cell flipped from 0 to 1, which keeps
        // standing still cheap.
        if (changed)
        {
            int explorable = 0;
            int discovered = 0;

            for (int i = 0; i < _exploredArea.GetLength(0); i++)
            {
                for (int j = 0; j < _exploredArea.GetLength(1); j++)
                {
                    if (_exploredArea[i, j] >= 0)
                        explorable++;

                    if (_exploredArea[i, j] == 1)
                        discovered++;
                }
            }

            // For example, 30 explored cells out of 120 explorable gives a progress of 0.25.
            _progress = discovered / (float)explorable;
        }
    }

    /// <summary>
    /// Forces progress to 1, which meets any requirement in the 0–1 range. A later newly explored
    /// cell replaces it with the measured ratio.
    /// </summary>
    public void complete()
    {
        _progress = 1;
    }

    public GameObject getGameObject()
    {
        return gameObject;
    }

    /// <summary>
    /// Progress relative to the requirement. With 0.25 explored and a requirement of 0.5, this
    /// returns 0.5.
    /// </summary>
    public float getProgress()
    {
        return _progress / areaRequirement;
    }

    public bool isFailed()
    {
        return false;
    }

    public bool isFinished()
    {
        // This is an inclusive comparison, so exploring exactly the required share finishes the
        // objective.
        return _progress >= areaRequirement;
    }

    public bool shouldTarget()
    {
        return false;
    }

    public void adjustDifficulty(int level)
    {
        
    }
}
