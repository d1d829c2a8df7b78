// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredFloat: a plain float, nothing encrypted.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public struct ObscuredFloat
	{
		private float value;

		private ObscuredFloat(float value) { this.value = value; }

		public static implicit operator ObscuredFloat(float value) { return new ObscuredFloat(value); }
		/// <summary>
		/// Unlike the toolkit's type, reading never runs cheat detection here.
		/// </summary>
		public static implicit operator float(ObscuredFloat value) { return value.value; }
		public static implicit operator ObscuredFloat(ObscuredInt value) { return new ObscuredFloat(value); }

		public override string ToString() { return value.ToString(); }
	}
}
