/*
 * A count that can be raised by one or by a given amount, and read, or read and zeroed in one
 * call.
 */
namespace BrateRel.Shared.Core.Counting
{
	public interface ICounter
	{
		int Count { get; }
		void Increment();
		void Add(int value);
		int GetCountAndReset();
	}
}
