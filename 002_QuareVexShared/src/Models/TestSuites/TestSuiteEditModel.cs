/*
 * Binds the test suite form: Name and ProjectId are required and Description is limited to 1000
 * characters. It also holds dates, visibility, closed state, application environment and watchers.
 */
using System.ComponentModel.DataAnnotations;
using QuareVex.Shared.Entities;

namespace QuareVex.Shared.Models.TestSuites;

public class TestSuiteEditModel
{
    public string Id { get; set; }
    [Required]
    public string Name { get; set; }
    [StringLength(1000)]
    public string Description { get; set; }
    public DateTime? StartDateUtc { get; set; }
    public DateTime? EndDateUtc { get; set; }
    public bool IsVisibleToClient { get; set; }
    public bool IsClosed { get; set; }
    public string ClientId { get; set; }
    [Required]
    public string ProjectId { get; set; }
    public string ApplicationId { get; set; }
    public string ApplicationEnvironmentId { get; set; }
    public List<string> WatcherUserIds { get; set; }
    /// <summary>
    /// Converts each date with ToUniversalTime, which treats a Local or Unspecified value as local
    /// time and leaves a Utc value unchanged. For example, 09:00 local at UTC+2 becomes 07:00 UTC.
    /// ClientId, ApplicationId and WatcherUserIds are not copied.
    /// </summary>
    public TestSuite ToEntity()
    {
        return new TestSuite
        {
            Id = Id,
            Name = Name,
            Description = Description,
            StartDateUtc = StartDateUtc?.ToUniversalTime(),
            EndDateUtc = EndDateUtc?.ToUniversalTime(),
            IsVisibleToClient = IsVisibleToClient,
            IsClosed = IsClosed,
            ProjectId = ProjectId,
            ApplicationEnvironmentId = ApplicationEnvironmentId
        };
    }
}
