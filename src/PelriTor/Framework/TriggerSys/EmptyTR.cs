/*
 * Abstract trigger response whose fire does nothing, for subclasses needing no reaction.
 */
using UnityEngine;
using PelriTor.Framework.TriggerSys;

namespace PelriTor.Framework.TriggerSys
{
    public abstract class EmptyTR : TriggerResponse
    {
        protected EmptyTR() : base()
        {
        }

        public override void fire()
        {
        }
    }
}
