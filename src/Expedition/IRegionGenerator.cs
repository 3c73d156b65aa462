/*
 * Contract for building a Region asynchronously from an integer seed.
 */
using System.Threading.Tasks;

namespace BeastBreaker.Expedition
{
	public interface IRegionGenerator
	{
		Task<Region> Generate(int seed);
	}
}
