/*
 * Acts as the horde objective: the controller writes a status text and a progress value into it,
 * and GetLocalizedName and GetProgress return them. Every other objective member returns a fixed
 * value, so the objective never finishes, is always active and red, and has no spawn position,
 * capture range, indicator arrow or experience.
 */
using UnityEngine;

public class HordeModeObjectiveHandler : MonoBehaviour, IObjectiveHandler
{
    private string _statusText;
    private float _progress;

    // Use this for initialization
    void Start()
    {
        // Default text shown until the controller sets the wave text.
        _statusText = "HORDE";
    }

    public void setStatusText(string statusText)
    {
        _statusText = statusText;
    }

    public string GetName()
    {
        return "HORDE";
    }

    public string GetLocalizedName()
    {
        // Returns the current status text, not a translation of the name.
        return _statusText;
    }

    public void SetActive()
    {
    }

    public bool IsFinished()
    {
        return false;
    }

    public bool IsActive()
    {
        return true;
    }

    public void SetProgress(float progress)
    {
        _progress = progress;
    }

    public float GetProgress()
    {
        return _progress;
    }

    public bool IsTargetedByEnemies()
    {
        return false;
    }

    public bool HasSpawnPosition()
    {
        return false;
    }

    public Color GetColor()
    {
        return Color.red;
    }

    public void SetColor(Color color)
    {
    }

    public void DebugFinish()
    {
    }

    public bool ShowIndicatorArrow()
    {
        return false;
    }

    public int GetObjectiveExp()
    {
        return 0;
    }

    public float GetCaptureRange()
    {
        return 0f;
    }

    public Vector3 GetCapturePosition()
    {
        return Vector3.zero;
    }

    public bool CanBeCreated()
    {
        return true;
    }
}
