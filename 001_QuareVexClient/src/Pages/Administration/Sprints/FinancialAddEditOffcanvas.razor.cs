namespace QuareVex.Client.Pages.Administration.Sprints;

public partial class FinancialAddEditOffcanvas {
}
