// Stand-in for the Cocos2D action library: instant actions that call back into the game.
using System;

namespace Cocos2D
{
	public class CCCallFunc : CCActionInstant
	{
		private readonly Action func;

		public CCCallFunc(Action func)
		{
			this.func = func;
		}

		protected override void execute()
		{
			if (func != null) func();
		}

		public override CCCallFunc Copy()
		{
			return new CCCallFunc(func);
		}
	}

	// Calls back with the action's target.
	public class CCCallFuncN : CCActionInstant
	{
		private readonly Action<object> func;

		public CCCallFuncN(Action<object> func)
		{
			this.func = func;
		}

		protected override void execute()
		{
			if (func != null) func(target);
		}

		public override CCCallFuncN Copy()
		{
			return new CCCallFuncN(func);
		}
	}
}
