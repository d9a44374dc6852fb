/*
 * Pins the camera ten units back looking at the origin, places the boss hologram in front of it,
 * and reports finished once the view leaves system view.
 */
using UnityEngine;

public class SystemViewLogicToken : LogicToken
{
    public override bool IsFinished { get { return GalaxyManager.Instance.GetCurrentViewType() != GalaxyManager.ViewType.SystemView;}}

    public override void Update(GameObject obj)
    {
            obj.transform.position = new Vector3(0, 0, -10);
            obj.transform.LookAt(Vector3.zero);
            obj.GetComponent<Camera>().fieldOfView = 35;

        if(BossHologram.Active != null) {
            GameObject boss = BossHologram.Active.HologramSubObject;

            float distance = 3f;

            // Works out to one unit ahead, 0.39 right and 0.3 down.
            boss.transform.position = obj.transform.position +
                (obj.transform.forward * 10f +
                 obj.transform.right * distance * 1.3f -
                obj.transform.up * distance) * 0.1f;
        }


    }
}
