/*
 * Wraps an HxSelect over a fixed list of the seven weekdays, with an extra null choice shown as
 * "Any Day". Value, ValueChanged and ValueExpression are passed straight through, so a parent can
 * bind to it as a nullable DayOfWeek field, with validation metadata, in the same way as to the
 * inner select.
 */
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using QuareVex.Shared.Models.Generic;

namespace QuareVex.Client.Components.Generic.Selectors;

[RenderModeInteractiveWebAssembly(Prerender = false)]
public class DayOfWeekSelector : ComponentBase
{
    [Inject] private StateContainer StateContainer { get; set; }

    [Inject] private IAuthorizationService AuthService { get; set; }

    [Parameter] public DayOfWeek? Value { get; set; }
    [Parameter] public EventCallback<DayOfWeek?> ValueChanged { get; set; }

    [Parameter] public System.Linq.Expressions.Expression<Func<DayOfWeek?>> ValueExpression { get; set; }

    /// <summary>
    /// The entries follow DayOfWeek enum order, Sunday to Saturday. The display names are fixed
    /// English strings, not culture-formatted ones.
    /// </summary>
    private IEnumerable<DropdownItem<DayOfWeek>> Data { get; } = new[]
    {
        new DropdownItem<DayOfWeek>() { Value = DayOfWeek.Sunday, Name = "Sunday" },
        new DropdownItem<DayOfWeek>() { Value = DayOfWeek.Monday, Name = "Monday" },
        new DropdownItem<DayOfWeek>() { Value = DayOfWeek.Tuesday, Name = "Tuesday" },
        new DropdownItem<DayOfWeek>() { Value = DayOfWeek.Wednesday, Name = "Wednesday" },
        new DropdownItem<DayOfWeek>() { Value = DayOfWeek.Thursday, Name = "Thursday" },
        new DropdownItem<DayOfWeek>() { Value = DayOfWeek.Friday, Name = "Friday" },
        new DropdownItem<DayOfWeek>() { Value = DayOfWeek.Saturday, Name = "Saturday" },
    };

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<HxSelect<DayOfWeek?, DropdownItem<DayOfWeek>>>(0);
        builder.AddAttribute(1, "Data", Data);
        // With sorting off, the options keep the order of Data instead of being reordered by their
        // text.
        builder.AddAttribute(2, "AutoSort", false);
        builder.AddAttribute(3, "TextSelector", new Func<DropdownItem<DayOfWeek>, string>(item => item.Name));
        // Lifts each non-null DayOfWeek to DayOfWeek? so it matches the select's value type. Only
        // the null option yields null.
        builder.AddAttribute(4, "ValueSelector", new Func<DropdownItem<DayOfWeek>, DayOfWeek?>(item => item.Value));
        // The null option lets the user clear the choice. A null Value selects "Any Day".
        builder.AddAttribute(5, "Nullable", (bool?)true);
        builder.AddAttribute(6, "NullText", "Any Day");
        builder.AddAttribute(7, "Value", Value);
        builder.AddAttribute(8, "ValueChanged", ValueChanged);
        // Passing the parent's expression lets the inner select find the bound field for EditForm
        // validation messages.
        builder.AddAttribute(9, "ValueExpression", ValueExpression);
        builder.CloseComponent();
    }
}
