/*
 * Holds just an Id and, unlike the other entities, does not implement IBaseEntity.
 */
namespace QuareVex.Shared.Entities
{
    public class ProjectPostReply
    {
        public string Id { get; set; }
    }
}
