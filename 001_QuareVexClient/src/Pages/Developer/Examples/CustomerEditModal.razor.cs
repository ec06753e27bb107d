/*
 * Drives a modal form for adding or editing a customer. A caller invokes AddEditAsync, which
 * clears earlier errors, loads the model (blank when no id is given or the lookup returns null)
 * and shows the modal. A valid submit either adds or updates, depending on whether the model has
 * an Id. On success the modal is hidden; otherwise server validation errors are collected.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using QuareVex.Client.Helpers;
using QuareVex.Client.Layouts;
using QuareVex.Client.Services.Api.Examples;
using QuareVex.Shared.Models.Examples;
using Havit.Blazor.Components.Web.Bootstrap;

namespace QuareVex.Client.Pages.Developer.Examples;

[Authorize]
[Layout(typeof(MainLayout))]
public partial class CustomerEditModal 
{
    [Inject] private StateContainer StateContainer { get; set; }
    [Inject] private IAuthorizationService AuthService { get; set; }
    [Inject] private EX_CustomerService CustomerService { get; set; }

    [Parameter] public EventCallback ModalClosed { get; set; }

    private bool _saving;
    private EX_CustomerEditModel CustomerEditModel { get; set; } = new EX_CustomerEditModel();
    private List<string> _additionalErrors = new List<string>();
    private HxModal _addEditCustomerModal;
    private string Title => IsNew ? "Add Customer" : "Edit Customer";
    /// <summary>
    /// A null model or a null Id both count as new, so an id that finds no customer falls back to
    /// the add path.
    /// </summary>
    private bool IsNew => CustomerEditModel?.Id == null;
        
    protected async Task LoadDataAsync(string customerId = null)
    {
        CustomerEditModel = customerId != null 
            ? await CustomerService.GetByIdAsync(customerId) ?? new EX_CustomerEditModel()
            : new EX_CustomerEditModel();
        StateHasChanged();
    }

    private async Task OnValidSubmit(EditContext editContext)
    {
        _saving = true;
        var response = IsNew 
            ? await CustomerService.AddAsync(CustomerEditModel) 
            : await CustomerService.UpdateAsync(CustomerEditModel);

        // On failure, the list returned by the helper replaces the previous additional errors.
        if (response.HttpResponseMessage.IsSuccessStatusCode) await _addEditCustomerModal.HideAsync();
        else { _additionalErrors = ApiResponseHelper.ProcessServerValidation(editContext, response); }

        _saving = false;
    }

    public async Task AddEditAsync(string customerId = null)
    {
        // Returns without loading anything if the modal reference is not yet captured, as happens
        // before the first render.
        if(_addEditCustomerModal is null) return;
        _additionalErrors.Clear();
        await LoadDataAsync(customerId);
        await _addEditCustomerModal.ShowAsync();
    }
}
