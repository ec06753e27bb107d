/*
 * Tracks resource creation progress; implicit values run NotStarted 0 to NA 4.
 */
namespace QuareVex.Shared.Models.Applications;

public enum AzureDevOpsResourceCreationStatus
{
    NotStarted,
    Started,
    Completed,
    Errored,
    NA
}
