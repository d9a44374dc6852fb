/*
 * Contract for a mission objective: its name and localized name, activation and finished state,
 * progress, color, capture range and position, experience reward, enemy targeting, spawn position,
 * arrow display and creatability.
 */
using UnityEngine;
using Rng = System.Random;

public interface IObjectiveHandler
{
    string GetName();
    string GetLocalizedName();
    void SetActive();
    bool IsFinished();
    bool IsActive();
    float GetProgress();
    bool IsTargetedByEnemies();
    bool HasSpawnPosition();
    Color GetColor();
    void SetColor(Color color);
    void DebugFinish();
    bool ShowIndicatorArrow();
	int GetObjectiveExp();
	float GetCaptureRange();
	Vector3 GetCapturePosition();
    bool CanBeCreated();
}
