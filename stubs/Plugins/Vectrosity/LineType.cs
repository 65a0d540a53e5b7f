// Stand-in for Vectrosity's LineType: whether the points make one connected line or separate segments.
namespace Vectrosity
{
	public enum LineType
	{
		Continuous,
		Discrete,
	}
}
