/*
 * Filter passed to the view repository; GetViews sets only User and HierarchyNodeIds.
 */
namespace Lordetro.Em2s.Application.Web.API.Workspace
{
    public class AnalyticViewQuery
    {
        public Guid? Id { get; set; }
        public string User { get; set; }
        public bool? IsPublic { get; set; }
        public IReadOnlyCollection<Guid> HierarchyNodeIds { get; set; }
    }
}
