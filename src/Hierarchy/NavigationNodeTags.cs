/*
 * String tags used to identify navigation nodes tied to dashboard, analytic view and entity
 * comment rights.
 */
namespace Lordetro.Em2s.Application.Web.API.Hierarchy;

internal static class NavigationNodeTags
{
    /// <summary>
    /// nameof makes these two values equal to their constant names, so renaming the constant
    /// changes the tag value.
    /// </summary>
    public const string DashboardAccess = nameof(DashboardAccess);
    public const string DashboardEdition = nameof(DashboardEdition);
    /// <summary>
    /// The value differs from the constant's name.
    /// </summary>
    public const string ManagePublicAnalyticViews = "ManagePublicViews";
    public const string ViewEntityComment = "em2s.view.entity-comment";
    public const string ManageEntityComment = "em2s.manage.entity-comment";
}
