/*
 * Body of SaveViewInfo: the view id plus a new name and description; a null value is copied over
 * the stored one.
 */
namespace Lordetro.Em2s.Application.Web.API.Workspace
{
    public class AnalyticViewDescription
    {
        public Guid Id { get; set; }
        public string? Name { get; set; }
        public string? Description { get; set; }
    }
}
