// Stand-in for Vectrosity's Joins: how the segments of a line meet.
namespace Vectrosity
{
	public enum Joins
	{
		Fill,
		Weld,
		None,
	}
}
