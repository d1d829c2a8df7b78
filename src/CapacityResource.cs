/*
 * Keeps an obscured amount against a maximum; take and add clamp the result into 0 to maxCapacity,
 * while setCapacity stores whatever it is given.
 */
using CodeStage.AntiCheat.ObscuredTypes;

[System.Serializable]
public class CapacityResource
{
    private ObscuredInt capacity;
    private ObscuredInt maxCapacity;
    public CapacityResource(int maxCapacity)
    {
        this.maxCapacity = maxCapacity;
    }

    public int getCapacity()
    {
        return capacity;
    }

    public void setCapacity(int cap)
    {
        this.capacity = cap;
    }

    public void clear()
    {
        this.capacity = 0;
    }

    public int getMaxCapacity()
    {
        return maxCapacity;
    }

    public void setMaxCapacity(int newMaxCapacity)
    {
        this.maxCapacity = newMaxCapacity;
    }

    public bool isFull()
    {
        return capacity == maxCapacity;
    }

    public bool canTake(int capTaken)
    {
        // Compares the amount held against the request, not against zero; take still clamps at 0
        // if called without this check.
        return capacity >= capTaken;
    }
    public void take(int capTaken)
    {
        this.capacity -= capTaken;
        if (this.capacity <= 0)
        {
            this.capacity = 0;
        }
    }

    public bool canAdd(int capAdded)
    {
        // A strict check: capacity 8 of 10 rejects adding 5, although add itself would clamp 13
        // down to 10.
        return (capacity + capAdded <= maxCapacity);
    }

    public void add(int capAdded)
    {
        this.capacity += capAdded;
        if ((int)this.capacity >= maxCapacity)
        {
            this.capacity = this.maxCapacity;
        }
    }
}
