/*
 * Draws the objective arrow through the base ObjectiveArrow behaviour, or, when standard mode is
 * off, as a flat arrow turned toward the active objective that lifts and bobs as it nears.
 */
using UnityEngine;
using UnityEngine.UI;

public class BaseBuildingObjectiveArrow : ObjectiveArrow
{
    private bool IsStandardMode;
    public bool StandardArrowByDefault = true;
    private void Start() {
        IsStandardMode = StandardArrowByDefault;
    }

    protected override void LateUpdate() {
        if (IsStandardMode) {
            base.LateUpdate();
        }
        else if (_activeObjectiveTransform) {
            Vector3 direction = ((_activeObjectiveTransform.position - transform.position));
            direction = new Vector3(direction.x, 0, direction.z);
            float yPos = 0.5f;

            float distance = direction.magnitude;

            if (distance > 0) {
                transform.rotation = Quaternion.LookRotation(direction);
                transform.rotation = Quaternion.Euler(90f, objectiveArrow.transform.eulerAngles.y, 0.0f);
                if (distance < 12)
                {
                    // The lift follows a sine over the last 12 units: at distance 8 the angle is
                    // pi/2, giving 0.5 + 1.25 = 1.75; at 4 it falls back to 0, and below 4 it dips
                    // under the base height.
                    yPos += Mathf.Sin((12.0f - distance) * Mathf.PI / 8.0f) * 1.25f;
                    if (_indicatorTime == 0) {
                        _indicatorTime = Time.time;
                    }
                }
                else
                {
                    _indicatorTime = 0;
                }
                // The bob repeats every two seconds and restarts from zero when the objective
                // first comes within 12 units.
                float val = Mathf.Sin((Time.time - _indicatorTime) * Mathf.PI);
                _addPosY = val * 0.33f;
                yPos += _addPosY;
                objectiveArrow.anchoredPosition3D = new Vector3(0, yPos, 0);
            }
        }
    }

    public void SetIsStandardMode(bool NewIsStandardMode) {
        IsStandardMode = NewIsStandardMode;
    }
}
