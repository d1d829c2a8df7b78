namespace PelriTor.Framework.TriggerSys
{
    /**
     * This is a abstract class that represent a given response for a trigger
     */
    public abstract class TriggerResponse
    {
        /// <summary>
        /// Called when the owning trigger's conditions are met.
        /// </summary>
        public abstract void fire();
    }
}
