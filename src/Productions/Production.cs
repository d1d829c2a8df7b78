/*
 * Base for timed productions: subclasses implement update and isCompleted. This class keeps the
 * total and remaining seconds as obscured values, a paused flag with the time it was set, and a
 * produceThisFrame flag that subclasses raise and callers read and clear.
 */
using CodeStage.AntiCheat.ObscuredTypes;

namespace Productions
{
	public abstract class Production
	{
		public const int IN_PROGRESS = 0;
		
		public abstract void update(float dt);
		public abstract bool isCompleted();

		public bool isPaused()
		{
			return paused;
		}

		public bool needToProduce()
		{
			return produceThisFrame;
		}

        public void setNeedToProduce(bool needToProduce)
        {
            produceThisFrame = needToProduce;
        }
		
		public bool isUnitProdution()
		{
			return isUnitProd;
		}
		
		public void setPaused( bool paused )
		{
			// Only pausing stamps pausedSec; unpausing leaves the last stamp in place.
			if ( paused )
			{
				pausedSec = SingletonMono<GlobalTimePlanner>.Instance.nowSec();
			}
			this.paused = paused;
		}

		
		protected void addProductionTime( int time )
		{
			this.addProductionTotalTime( time );
			this.addProductionRemainingTime( time );
		}
		
		/// <summary>
		/// The total is truncated to whole seconds but the remaining time keeps the fraction: 12.7
		/// takes 12 from totalSec and 12.7 from remainingSec.
		/// </summary>
		protected void takeProductionTime( float time )
		{
			this.takeProductionTotalTime( (int) time );
			this.takeProductionRemainingTime( time );
		}

		protected void addProductionTotalTime( int time )
		{
			this.totalSec += time;
		}

		protected void addProductionRemainingTime( float time )
		{
			this.remainingSec += time;
		}
		
		public void takeProductionTotalTime( int time )
		{
			this.totalSec -= time;
		}

		protected void takeProductionRemainingTime( float time )
		{
			this.remainingSec -= time;
		}
		
		public double pausedSec = 0d;
		public int buildingID;
		protected bool paused = false;
		public ObscuredInt totalSec;
		public ObscuredFloat remainingSec;
		protected bool produceThisFrame = false;
		protected bool isUnitProd;
	}
}
