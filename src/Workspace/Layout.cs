/*
 * Defines a three-member enum whose values default to 0, 1 and 2.
 */
namespace Lordetro.Em2s.Application.Web.API.Workspace
{
    public enum Layout
    {
        Chart,
        Table,
        /// <summary>
        /// The combined option is its own member, not a bitwise combination.
        /// </summary>
        ChartAndTable
    }
}
