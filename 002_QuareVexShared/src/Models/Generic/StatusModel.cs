namespace QuareVex.Shared.Models.Generic;

/// <summary>
/// Health check result; AllSucceeded needs both the site and the database to be up.
/// </summary>
public class StatusModel
{
    /// <summary>
    /// Defaults to false, so the database counts as down until a check sets it.
    /// </summary>
    public bool Database { get; set; }
    public bool Site { get; set; } = true; // if they can communicate with us then it must be somewhat up and running.
    public string Version { get; set; } = "";

    public bool AllSucceeded => Site && Database;

    public bool AnyFailed => !AllSucceeded;
}
