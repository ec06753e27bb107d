// Stand-in for Telerik UI for Blazor (not served by any registry): the editors' bound value, told to the EditForm when it changes.
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;

namespace Telerik.Blazor.Components;

public abstract class TelerikInputBase<TValue> : ComponentBase
{
    [Parameter] public TValue Value { get; set; } = default!;
    [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
    [Parameter] public Expression<Func<TValue>>? ValueExpression { get; set; }
    [Parameter] public bool Enabled { get; set; } = true;
    [Parameter] public string? Class { get; set; }
    [CascadingParameter] private EditContext? EditContext { get; set; }

    protected async Task SetValueAsync(TValue value)
    {
        Value = value;
        await ValueChanged.InvokeAsync(value);
        if (EditContext != null && ValueExpression != null)
        {
            EditContext.NotifyFieldChanged(FieldIdentifier.Create(ValueExpression));
        }
    }
}
