// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredInt: a plain int, nothing encrypted.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public struct ObscuredInt
	{
		private int value;

		private ObscuredInt(int value) { this.value = value; }

		public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
		/// <summary>
		/// Unlike the toolkit's type, reading never runs cheat detection here.
		/// </summary>
		public static implicit operator int(ObscuredInt value) { return value.value; }

		public static ObscuredInt operator ++(ObscuredInt input) { return new ObscuredInt(input.value + 1); }

		public override string ToString() { return value.ToString(); }
	}
}
