namespace Lordetro.Em2s.Application.Web.API.Dat
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    /// Represents an action to run
    /// </summary>
    public class ActionQuery
    {
        /// <summary>
        /// Gets or sets the id of the entity node that issued the request
        /// </summary>
        public Guid RequestEntityNodeId { get; set; }

        /// <summary>
        /// Gets or sets the name of the entity node that issued the request
        /// </summary>
        public string RequestEntityNodeName { get; set; }

        /// <summary>
        /// Gets or sets the id of the entities concerned by this action
        /// </summary>
        public IEnumerable<Guid> Entities { get; set; }

        /// <summary>
        /// Gets or sets the type of the action to run
        /// </summary>
        public string ActionType { get; set; }

        /// <summary>
        /// Gets or sets a boolean indicating if all data samples must be deleted
        /// </summary>
        public bool DeleteAllDataSamples { get; set; }

        /// <summary>
        /// Gets or sets the start time of the related time interval
        /// </summary>
        [Required]
        public DateTime? StartTime { get; set; }

        /// <summary>
        /// Gets or sets the end time of the related time interval
        /// </summary>
        public DateTime? EndTime { get; set; }
    }
}
