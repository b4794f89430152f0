/*
 * Defines a sealed, serializable exception whose only public constructor takes a caller-supplied
 * message.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace Lordetro.Em2s.Application.Web.API.Map.Widget
{
    [Serializable]
    public sealed class MapWidgetLayerBuilderNotfoundException : Exception  
    {
        public MapWidgetLayerBuilderNotfoundException(string message) : base(message)
        {
        }

        /// <summary>
        /// Runtime serialization calls this constructor to rebuild the exception from stored data;
        /// because the class is sealed, private access is enough.
        /// </summary>
        [ExcludeFromCodeCoverage]
        private MapWidgetLayerBuilderNotfoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
