/*
 * Configurator feature switches: the configurator and mass edit v2 default on, mass edit v1 and
 * map mode off.
 */
namespace Lordetro.Em2s.Application.Web.API.Configuration
{
    public class ConfiguratorSettings
    {
        public bool Enabled { get; set; } = true;

        public bool MassEditV2Enabled { get; set; } = true;
        
        public bool MassEditV1Enabled { get; set; } = false;
        
        public bool MapModeEnabled { get; set; } = false;
    }
}
