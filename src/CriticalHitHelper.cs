/**
 * Helper class for calculating chances of critical hit occurrences.
 */
public class CriticalHitHelper
{
    /**
     * Generates a random number from 0 to 99, and if it's 
     * less or equal than the chance of critical hit, a critical hit is calculated over
     * the normal damage, multiplying it by the 'critical hit multiplier'.
     *
     * (https://gamedev.stackexchange.com/a/91535/53301)
     *
     * Note:
     * In the documentation, half of the critical hit chances are spread
     * to both neighbours buckets. Example: 8% chance of critical hit == 4% chance of 75%
     *                                                               + 8% chance of 100% 
     *                                                               + 4% chance of 125%
     * That's not implemented here because it doesn't make much sense, and the implementation
     * of something like that would be very chaotic.
     *
     * https://en.wikipedia.org/wiki/Triangular_distribution
     */
    public static bool tryCriticalHit (int criticalHitProb, float criticalHitMult, ref int damage)
    {
        // Adds 1 to the random value so the comparison is "at most the chance". Assuming the
        // random value is 0..99, this gives 1..100, so a chance of 0 never crits and a chance of
        // 100 always does.
        if ((Utils.genNextDeterministicRandNum(100) + 1) <= criticalHitProb)
        {
            // The damage becomes damage * (1 + mult), and the added part is truncated toward zero.
            // Example: 10 damage with mult 1.5 gives 10 + 15 = 25, and 7 with mult 0.5 gives 7 + 3
            // = 10.
            damage += (int)(damage * criticalHitMult);
            return true;
        }
        return false;
    }
}
