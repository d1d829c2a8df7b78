/*
 * A user-helper state whose init and finish do nothing, leaving only base behaviour.
 */
using UnityEngine;

	public class UHSpellHouseInit : UserHelperState
	{
		#region CONSTRUCTORS
		public UHSpellHouseInit(UserHelperStateMachine stateMachine) : base(stateMachine){}
		#endregion

		public override void init() {}
		public override void finish() {}
	}
