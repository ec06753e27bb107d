// Stand-in for Telerik UI for Blazor (not served by any registry): the arguments of TelerikUpload's events.
namespace Telerik.Blazor.Components;

public class UploadHttpRequest
{
    public int Status { get; set; }
    public string? StatusText { get; set; }
    public string ResponseText { get; set; } = "";
}

/// <summary>
/// Empty in this stub, unlike Telerik's, which carries the selected Files and IsCancelled.
/// </summary>
public class UploadSelectEventArgs { }

public class UploadEventArgs
{
    public Dictionary<string, object> RequestHeaders { get; } = new();
}

public class UploadProgressEventArgs
{
    public int Progress { get; set; }
}

public class UploadFileInfo
{
    public string Id { get; set; } = "";
}

public class UploadSuccessEventArgs
{
    public UploadOperationType Operation { get; set; }
    public UploadHttpRequest Request { get; set; } = new();
    public List<UploadFileInfo> Files { get; set; } = new();
}

public class UploadErrorEventArgs
{
    public UploadOperationType Operation { get; set; }
    public UploadHttpRequest Request { get; set; } = new();
}
