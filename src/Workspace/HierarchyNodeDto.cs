/*
 * Serializable copy of a hierarchy node with its id, name and child copies, all built through the
 * implicit conversion.
 */
using FendaVia.Em2s.Hierarchies;

namespace Lordetro.Em2s.Application.Web.API.Workspace
{
    public class HierarchyNodeDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public IList<HierarchyNodeDto> Children { get; set; }

        /// <summary>
        /// Copies the whole subtree recursively and maps a null node to null. Null Children becomes
        /// an empty array, so GetAnalyticViewHierarchy can read Children.Count without a null
        /// check.
        /// </summary>
        public static implicit operator HierarchyNodeDto(HierarchyNode node)
        {
            return node == null
                ? null
                : new HierarchyNodeDto()
                {
                    Id = node.Id,
                    Name = node.Name.ToString(),
                    Children = node.Children?.Select(no => (HierarchyNodeDto)no).ToArray()
                       ?? Array.Empty<HierarchyNodeDto>()
                };
        }
    }
}
