using System;

namespace WhiteLabel.Shared.Types
{
	/// <summary>
	/// Ensures value types are serialized in responses explicitly. (ie: { value: 1001 } instead of 1001)
	/// </summary>
	public class Boxed<T>
	{
		public T Value { get; set; }
	}

	/// <summary>
	/// Holds a start and end without checking their order; Start may exceed End.
	/// </summary>
	public class Range<T>
	{
		public T Start { get; set; }

		public T End { get; set; }

		public Range()
		{
		}

		public Range(T start, T end)
		{
			Start = start;
			End = end;
		}
	}
}
