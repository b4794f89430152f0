/*
 * Bundles one query, the data sources it runs against and an application context; only query and
 * dataSources carry DataMember names.
 */
using Lordetro.Em2s.Application.TimeSeries;
using System.Runtime.Serialization;

namespace Lordetro.Em2s.Application.Web.API;

public class DataQuery<TQuery, TSource>
    where TQuery : DataSourceQuery
    where TSource : DataSource
{
    public DataQueryApplicationContext ApplicationContext { get; set; }

    [DataMember(Name = "query")]
    public TQuery Query { get; set; }

    [DataMember(Name = "dataSources")]
    public TSource[] DataSources { get; set; }
}
