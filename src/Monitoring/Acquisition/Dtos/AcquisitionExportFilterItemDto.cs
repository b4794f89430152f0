namespace Lordetro.Em2s.Application.Web.API.Monitoring.Acquisition.Dtos
{
    /// <summary>
    /// Base for one export filter value; each subclass, in a file of its own, fixes T.
    /// </summary>
    public abstract record class AcquisitionExportFilterItemDto<T>
    {
        public T FilterValue { get; init; }
    }
}
