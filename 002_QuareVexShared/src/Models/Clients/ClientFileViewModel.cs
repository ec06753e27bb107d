/*
 * Describes one file attached to a client for display: id, name, nullable size and creation time,
 * uploader id and name, and the owning client id.
 */
using System;

namespace QuareVex.Shared.Models.Clients
{
    /// <summary>
    /// ClientFileViewModel
    /// </summary>
    public class ClientFileViewModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public long? FileSize { get; set; }
        public DateTime? CreatedDate { get; set; }

        public string AddedById { get; set; }
        public string AddedByName { get; set; }

        public string ClientId { get; set; }
    }
}
