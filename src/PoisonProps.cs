/*
 * Holds a poison effect's damage value and its interval.
 */
using UnityEngine;

public struct PoisonProps
{
    public int dmg;
    public float interval;
    public PoisonProps(int dmg, float interval)
    {
        this.dmg = dmg;
        this.interval = interval;
    }
}
