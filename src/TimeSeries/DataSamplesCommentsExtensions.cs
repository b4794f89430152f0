/*
 * Turns a comments container into one entry per time, ordered by time, with that time's messages
 * joined by "; " (so "a" and "b" give "a; b"). A null container yields an empty list.
 */
using FendaVia.Em2s.TimeSeries;

namespace Lordetro.Em2s.Application.Web.API.TimeSeries;

public static class DataSamplesCommentsExtensions
{
    public static List<(DateTime Time, string Message)> MergeAndSimplify(this DataSamplesComments comments)
    {
        if (comments is null)
        {
            return [];
        }

        return comments.Times
            .OrderBy(c => c.Time)
            .Select(c => (c.Time, string.Join("; ", c.Comments.Select(t => t.Message))))
            .ToList();
    }
}
