namespace QuareVex.Shared.Entities
{
    /// <summary>
    /// A note of a project; a note save answers with this record.
    /// </summary>
    public class ProjectNote
    {
        public string Id { get; set; }
    }
}
