/*
 * This bullet handler carries a ricochet count setting and implements IResetable with a reset that
 * does nothing.
 */
using UnityEngine;

public class PlayerBulletHandler : BulletHandler, IResetable
{
    public int maxRicochetCount;

    public void reset() { }
}
