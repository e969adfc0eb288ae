using System;

namespace WelbeBex.Xplat.UI
{
	/// <summary>
	/// The place of a row in a list: its section, and its row within that section.
	/// </summary>
	public struct RowPath : IEquatable<RowPath>
	{
		/// <summary>
		/// No place: before the first section.
		/// </summary>
		public static RowPath Empty => new RowPath(-1, -1);

		public RowPath(int section, int row)
		{
			Section = section;
			Row = row;
		}

		/// <summary>
		/// These are settable, but a RowPath is a struct, so changing a copy leaves the original as
		/// it was.
		/// </summary>
		public int Section { get; set; }
		public int Row { get; set; }

		public bool Equals(RowPath other) => Section == other.Section && Row == other.Row;
		public override bool Equals(object obj) => obj is RowPath other && Equals(other);
		public override int GetHashCode() => HashCode.Combine(Section, Row);
		public static bool operator ==(RowPath left, RowPath right) => left.Equals(right);
		public static bool operator !=(RowPath left, RowPath right) => !left.Equals(right);

		/// <summary>
		/// Section first: the third row of section 1 prints as 1:2.
		/// </summary>
		public override string ToString() => $"{Section}:{Row}";
	}
}
