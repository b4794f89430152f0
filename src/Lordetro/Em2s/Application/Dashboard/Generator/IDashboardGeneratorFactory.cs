/*
 * Returns a dashboard generator suited to a given generation command.
 */
using Lordetro.Em2s.Application.Web.API.Dashboard;

namespace Lordetro.Em2s.Application.Dashboard.Generator;

internal interface IDashboardGeneratorFactory
{
    IDashboardGenerator Create(GenerateDashboardCommand command);
}
