/*
 * Builds ParallelOptions that cap parallel work at the machine's logical processor count;
 * GetDefault returns that setting.
 */
using System.Threading.Tasks;

namespace Lordetro.Em2s.Application.Web.API.Dat
{
    internal static class ParallelismOptions
    {
        public static ParallelOptions GetDefault()
        {
            return GetSameProcessorCount();
        }

        public static ParallelOptions GetSameProcessorCount()
        {
            return new ParallelOptions
            {
                MaxDegreeOfParallelism = System.Environment.ProcessorCount
            };
        }
    }
}
