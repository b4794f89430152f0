/*
 * Sealed exception carrying only a caller-supplied message, with no extra state beyond the base
 * Exception.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace Lordetro.Em2s.Application.Web.API.Map;

[Serializable]
public sealed class MapContentProviderNotfoundException : Exception
{
    public MapContentProviderNotfoundException(string message)
        : base(message)
    {
    }

    /// <summary>
    /// Private constructor used only by runtime serialization to rebuild the exception from
    /// SerializationInfo.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private MapContentProviderNotfoundException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }
}
