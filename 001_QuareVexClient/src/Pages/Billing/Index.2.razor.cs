using System;

namespace QuareVex.Client.Pages.Billing;

public partial class Index : IDisposable
{
}
