// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredDouble: a plain double, nothing encrypted.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public struct ObscuredDouble
	{
		private double value;

		private ObscuredDouble(double value) { this.value = value; }

		public static implicit operator ObscuredDouble(double value) { return new ObscuredDouble(value); }
		public static implicit operator double(ObscuredDouble value) { return value.value; }

		public override string ToString() { return value.ToString(); }
	}
}
