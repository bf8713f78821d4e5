// Replacement of the anti-cheat plug-in's obscured types (CodeStage.AntiCheat.ObscuredTypes):
// each holds its plain value and converts to and from the plain type; nothing is disguised.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public struct ObscuredInt : IEquatable<ObscuredInt>, IFormattable
	{
		private int value;

		public ObscuredInt(int value) { this.value = value; }

		public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
		public static implicit operator int(ObscuredInt o) { return o.value; }
		public static ObscuredInt operator ++(ObscuredInt o) { return o.value + 1; }
		public static ObscuredInt operator --(ObscuredInt o) { return o.value - 1; }

		/// <summary>The real plug-in changes the key that disguises the value; here there is none.</summary>
		public void RandomizeCryptoKey() { }

		public bool Equals(ObscuredInt other) { return value == other.value; }
		public override bool Equals(object obj) { return obj is ObscuredInt o && Equals(o); }
		public override int GetHashCode() { return value.GetHashCode(); }
		public override string ToString() { return value.ToString(); }
		public string ToString(string format) { return value.ToString(format); }
		public string ToString(string format, IFormatProvider provider) { return value.ToString(format, provider); }
	}

	[Serializable]
	public struct ObscuredUInt : IEquatable<ObscuredUInt>
	{
		private uint value;

		public ObscuredUInt(uint value) { this.value = value; }

		public static implicit operator ObscuredUInt(uint value) { return new ObscuredUInt(value); }
		public static implicit operator uint(ObscuredUInt o) { return o.value; }
		public static explicit operator ObscuredUInt(int value) { return new ObscuredUInt(unchecked((uint)value)); }
		public static ObscuredUInt operator ++(ObscuredUInt o) { return o.value + 1; }
		public static ObscuredUInt operator --(ObscuredUInt o) { return o.value - 1; }

		public bool Equals(ObscuredUInt other) { return value == other.value; }
		public override bool Equals(object obj) { return obj is ObscuredUInt o && Equals(o); }
		public override int GetHashCode() { return value.GetHashCode(); }
		public override string ToString() { return value.ToString(); }
	}

	[Serializable]
	public struct ObscuredFloat : IEquatable<ObscuredFloat>, IFormattable
	{
		private float value;

		public ObscuredFloat(float value) { this.value = value; }

		public static implicit operator ObscuredFloat(float value) { return new ObscuredFloat(value); }
		public static implicit operator float(ObscuredFloat o) { return o.value; }
		public static ObscuredFloat operator ++(ObscuredFloat o) { return o.value + 1; }
		public static ObscuredFloat operator --(ObscuredFloat o) { return o.value - 1; }

		public bool Equals(ObscuredFloat other) { return value.Equals(other.value); }
		public override bool Equals(object obj) { return obj is ObscuredFloat o && Equals(o); }
		public override int GetHashCode() { return value.GetHashCode(); }
		public override string ToString() { return value.ToString(); }
		public string ToString(string format) { return value.ToString(format); }
		public string ToString(string format, IFormatProvider provider) { return value.ToString(format, provider); }
	}

	[Serializable]
	public struct ObscuredDouble : IEquatable<ObscuredDouble>, IFormattable
	{
		private double value;

		public ObscuredDouble(double value) { this.value = value; }

		public static implicit operator ObscuredDouble(double value) { return new ObscuredDouble(value); }
		public static implicit operator double(ObscuredDouble o) { return o.value; }

		public bool Equals(ObscuredDouble other) { return value.Equals(other.value); }
		public override bool Equals(object obj) { return obj is ObscuredDouble o && Equals(o); }
		public override int GetHashCode() { return value.GetHashCode(); }
		public override string ToString() { return value.ToString(); }
		public string ToString(string format) { return value.ToString(format); }
		public string ToString(string format, IFormatProvider provider) { return value.ToString(format, provider); }
	}

	[Serializable]
	public struct ObscuredBool : IEquatable<ObscuredBool>
	{
		private bool value;

		public ObscuredBool(bool value) { this.value = value; }

		public static implicit operator ObscuredBool(bool value) { return new ObscuredBool(value); }
		public static implicit operator bool(ObscuredBool o) { return o.value; }

		public bool Equals(ObscuredBool other) { return value == other.value; }
		public override bool Equals(object obj) { return obj is ObscuredBool o && Equals(o); }
		public override int GetHashCode() { return value.GetHashCode(); }
		public override string ToString() { return value.ToString(); }
	}

	/// <summary>A string; like the plain string it may be null, and null converts to null.</summary>
	[Serializable]
	public sealed class ObscuredString : IEquatable<ObscuredString>
	{
		private readonly string value;

		public ObscuredString(string value) { this.value = value; }

		public static implicit operator ObscuredString(string value) { return value == null ? null : new ObscuredString(value); }
		public static implicit operator string(ObscuredString o) { return o?.value; }

		public int Length { get { return value.Length; } }

		public static bool operator ==(ObscuredString a, ObscuredString b) { return (string)a == (string)b; }
		public static bool operator !=(ObscuredString a, ObscuredString b) { return !(a == b); }

		public bool Equals(ObscuredString other) { return other is not null && value == other.value; }
		public override bool Equals(object obj) { return obj is ObscuredString o ? Equals(o) : obj is string s && value == s; }
		public override int GetHashCode() { return value.GetHashCode(); }
		public override string ToString() { return value; }
	}
}
