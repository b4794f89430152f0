/*
 * Implements IAnalyticViewService as a thin layer over IAnalyticViewRepository. Each method checks
 * its argument, then returns the repository task directly without awaiting it. Because the methods
 * are not async, any exception from a check is raised at the call itself, not stored in the
 * returned task.
 */
using FendaVia.Em2s;

namespace Lordetro.Em2s.Application.Web.API.Workspace
{
    public class AnalyticViewService : IAnalyticViewService
    {
        /// <summary>
        /// The repository is set once in the constructor; being internal, it is also visible
        /// elsewhere in the assembly.
        /// </summary>
        internal readonly IAnalyticViewRepository Repository;

        public AnalyticViewService(IAnalyticViewRepository repository)
        {
            repository.IsNotNull();
            this.Repository = repository;
        }

        public Task<bool> DeleteAsync(Guid analyticViewId)
        {
            // The id is checked with IsValidId before the repository is called.
            analyticViewId.IsValidId();

            return this.Repository.DeleteAsync(analyticViewId);
        }

        public Task<AnalyticView> GetAsync(Guid analyticViewId)
        {
            analyticViewId.IsValidId();

            return this.Repository.GetAsync(analyticViewId);
        }

        /// <summary>
        /// The query object is forwarded unchanged, so the repository decides how its fields
        /// filter.
        /// </summary>
        public Task<IReadOnlyList<AnalyticView>> GetAsync(AnalyticViewQuery query)
        {
            query.IsNotNull();

            return this.Repository.GetAsync(query);
        }

        public Task<AnalyticView> SaveAsync(AnalyticView analyticView)
        {
            analyticView.IsNotNull();

            return this.Repository.SaveAsync(analyticView);
        }
    }
}
