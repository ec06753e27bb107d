/*
 * Drives a side panel for creating or editing a tenant integration whose settings depend on the
 * integration type. AddEditAsync opens the panel, then LoadDataAsync fetches the record and the
 * list of types. For an existing record, FillTypeData turns its stored JSON into a model class
 * found by name. When the user picks a type, TypeChanged creates an empty model instead. Both
 * store the model under the "TypeModel" key and look up a component type by name. OnValidSubmit
 * reads "TypeModel" back from _dc's parameters, serializes it into TypeData and calls add or
 * update depending on IsNew.
 */
using Havit.Blazor.Components.Web;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;
using QuareVex.Client.Helpers;
using QuareVex.Client.Services.Api;
using QuareVex.Client.Services.Api.Tenants;
using QuareVex.Shared.Entities;
using QuareVex.Shared.Models.TenantIntegrations;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace QuareVex.Client.Pages.Administration.Integrations
{
    public partial class IntegrationEditOffcanvas
    {
        private Havit.Blazor.Components.Web.Bootstrap.HxOffcanvas? _offcanvas;
        private TenantIntegrationEditModel? _integrationModel;
        private TenantIntegrationType? _selectedType;
        private DynamicComponent? _dc;
        /// <summary>
        /// Set in LoadDataAsync when no id is passed; chooses the title, add versus update, and the
        /// success message.
        /// </summary>
        private bool IsNew;
        private bool _saving;
        private Type? _tenantAppComponentType;
        private List<TenantIntegrationType>? _tenantAppTypes;
        private List<string> _additionalErrors = new();
        /// <summary>
        /// Replaced with a new dictionary on every type change or fill, so a model from an earlier
        /// type never carries over.
        /// </summary>
        private Dictionary<string, object> _modelParams = new();

        [Inject]
        private IHxMessengerService MessengerService { get; set; } = default!;
        [Inject]
        private TenantService TenantService { get; set; } = default!;
        [Inject]
        private StateContainer StateContainer { get; set; } = default!;
        [Inject]
        private Microsoft.AspNetCore.Authorization.IAuthorizationService AuthService { get; set; } = default!;
        [Inject]
        public IJSRuntime JS { get; set; }

        private string Title => IsNew ? "New Integration" : "Edit Integration";
        [Parameter]
        public EventCallback IntegrationSaved { get; set; }

        public async Task AddEditAsync(string? appId = null)
        {
            // The panel is shown before loading, and LoadDataAsync ends with StateHasChanged so
            // the fetched data is rendered.
            await _offcanvas!.ShowAsync();
            await LoadDataAsync(appId);
        }

        protected async Task LoadDataAsync(string? appId = null)
        {
            _selectedType = null;
            IsNew = appId == null;
            // If the lookup by id returns null, a new active model is used, but IsNew stays false,
            // so saving calls update.
            _integrationModel = appId != null
                ? await TenantService.GetTenantIntegrationById(appId) ?? new TenantIntegrationEditModel() { IsActive = true }
                : new TenantIntegrationEditModel() { IsActive = true };

            _tenantAppTypes = await TenantService.GetTenantIntegrationTypes();
            if (!IsNew && _tenantAppTypes != null)
            {
                var typeModel = _tenantAppTypes.FirstOrDefault(t => t.Id == _integrationModel.TenantIntegrationTypeId);
                // Type settings load only when the type is in the list and TypeData is not null;
                // otherwise _selectedType stays null.
                if (typeModel != null && _integrationModel.TypeData != null)
                {
                    _selectedType = typeModel;
                    await FillTypeData(typeModel, _integrationModel.TypeData);
                }
            }

            StateHasChanged();
        }

        private async Task OnValidSubmit(EditContext editContext)
        {
            _saving = true;

            // If no "TypeModel" entry exists, the default pair has a null Value, which serializes
            // to the text "null". The value is typed as object, so System.Text.Json writes the
            // properties of its runtime type.
            var tenantAppTypeModel = _dc.Parameters.FirstOrDefault(x => x.Key == "TypeModel");
            _integrationModel.TypeData = System.Text.Json.JsonSerializer.Serialize(tenantAppTypeModel.Value);
            
            ApiResponse<string> response = IsNew
                ? await TenantService.AddTenantIntegration(_integrationModel!)
                : await TenantService.UpdateTenantIntegration(_integrationModel!);

            if (response.HttpResponseMessage.IsSuccessStatusCode)
            {
                await IntegrationSaved.InvokeAsync(null);
                await _offcanvas!.HideAsync();
                MessengerService.AddInformation(IsNew ? "Integration created successfully." : "Integration updated successfully.");
            }
            else
            {
                // Server validation messages are applied to the edit context, and the remaining
                // ones are kept for display.
                _additionalErrors = ApiResponseHelper.ProcessServerValidation(editContext, response);
                MessengerService.AddError("An error has occurred. Please try again.");
            }

            _saving = false;
        }
        private async Task TypeChanged(TenantIntegrationType arg)
        {
            if (arg == null)
                return;

            _integrationModel.TenantIntegrationTypeId = arg.Id; 

            _modelParams = new Dictionary<string, object>();
            // Assembly-qualified so Type.GetType can search QuareVex.Shared. For example,
            // ModelName "X" gives "QuareVex.Shared.Models.TenantIntegrationTypeModels.X,
            // QuareVex.Shared". An unresolved name adds no "TypeModel" entry.
            var dynamicType = Type.GetType("QuareVex.Shared.Models.TenantIntegrationTypeModels." + arg.ModelName + ", QuareVex.Shared");
            if (dynamicType != null)
            {
                var instance = Activator.CreateInstance(dynamicType);
                _modelParams.Add("TypeModel", instance);
            }
            // Without an assembly name, Type.GetType searches only the calling assembly and core
            // library, and returns null if the type isn't found.
            _tenantAppComponentType = Type.GetType("QuareVex.Client.Components.TenantIntegrations." + arg.ComponentName);
            _selectedType = arg;
            StateHasChanged();
        }
        private async Task FillTypeData(TenantIntegrationType arg, string typeData)
        {
            if (arg == null)
                return;

            _integrationModel.TenantIntegrationTypeId = arg.Id;

            _modelParams = new Dictionary<string, object>();
            var dynamicType = Type.GetType("QuareVex.Shared.Models.TenantIntegrationTypeModels." + arg.ModelName+", QuareVex.Shared");
            if (dynamicType != null)
            {
                // Unlike TypeChanged, this sets neither _selectedType nor calls StateHasChanged;
                // LoadDataAsync does both.
                var instance = System.Text.Json.JsonSerializer.Deserialize(typeData, dynamicType);
                _modelParams.Add("TypeModel", instance);
            }
            _tenantAppComponentType = Type.GetType("QuareVex.Client.Components.TenantIntegrations." + arg.ComponentName);
        }
        private async Task CopyToClipboard(string text)
        {
            // Calls the page's JavaScript function "copyText"; the returned value is ignored.
            await JS.InvokeAsync<object>("copyText", text);
        }
    }
}
