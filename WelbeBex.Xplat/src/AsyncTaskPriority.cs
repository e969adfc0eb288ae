/*
 * Priority levels for asynchronous tasks, stored as short values.
 */
namespace WelbeBex.Xplat
{
	public enum AsyncTaskPriority : short
	{
		High = 4,
		Default = 2,
		Low = 1,
		Background = 0,
	}
}
