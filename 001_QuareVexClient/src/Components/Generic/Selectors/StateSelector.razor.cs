/*
 * Wraps an HxSelect from Havit's Bootstrap library as a nullable state picker whose options come
 * from a fixed in-code list of two-letter codes. The component keeps no selection of its own:
 * Value, ValueChanged and ValueExpression pass straight through. That lets it work with
 * @bind-Value and form validation, and the shown choice is whatever the parent supplies. The label
 * text is fixed to State, while the empty-option text, label CSS class and validation message mode
 * come from the caller.
 */
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using QuareVex.Shared.Models.Generic;
using System;
using System.Collections.Generic;

namespace QuareVex.Client.Components.Generic.Selectors
{
    [InteractiveWebAssemblyWithoutPrerendering]
    public class StateSelector : ComponentBase
    {
        /// <summary>
        /// Text of the empty option HxSelect adds because Nullable is true; choosing that option
        /// sends null through ValueChanged.
        /// </summary>
        [Parameter] public string NullText { get; set; } = "Any State";
        [Parameter] public string LabelCssClass { get; set; } = "form-label";

        /// <summary>
        /// The selected code, or null when the empty option is chosen. It is passed down on every
        /// render, so the parent's copy decides what is shown.
        /// </summary>
        [Parameter] public string Value { get; set; }

        /// <summary>
        /// Raised with the newly chosen code. The parent must store it into Value, otherwise the
        /// next render passes the old value down again.
        /// </summary>
        [Parameter] public EventCallback<string> ValueChanged { get; set; }

        [Parameter] public System.Linq.Expressions.Expression<Func<string>> ValueExpression { get; set; }

        [Parameter] public ValidationMessageMode ValidationMessageMode { get; set; }

        [Inject] private StateContainer StateContainer { get; set; }
        [Inject] private IAuthorizationService AuthService { get; set; }

        /// <summary>
        /// Fifty-one entries, built once per component instance. Each DropdownItem gets the same
        /// string for Value and Name, so the text the user sees is exactly the code that gets
        /// bound. Adding an option means adding an item here, since this is the only list handed to
        /// the selector.
        /// </summary>
        private IEnumerable<DropdownItem> Data { get; set; } = new DropdownItem[]
        {
            new DropdownItem
            {
                Value = "AL",
                Name = "AL"
            },
            new DropdownItem
            {
                Value = "AK",
                Name = "AK"
            },
            new DropdownItem
            {
                Value = "AZ",
                Name = "AZ"
            },
            new DropdownItem
            {
                Value = "AR",
                Name = "AR"
            },
            new DropdownItem
            {
                Value = "CA",
                Name = "CA"
            },
            new DropdownItem
            {
                Value = "CO",
                Name = "CO"
            },
            new DropdownItem
            {
                Value = "CT",
                Name = "CT"
            },
            new DropdownItem
            {
                Value = "DC",
                Name = "DC"
            },
            new DropdownItem
            {
                Value = "DE",
                Name = "DE"
            },
            new DropdownItem
            {
                Value = "FL",
                Name = "FL"
            },
            new DropdownItem
            {
                Value = "GA",
                Name = "GA"
            },
            new DropdownItem
            {
                Value = "HI",
                Name = "HI"
            },
            new DropdownItem
            {
                Value = "ID",
                Name = "ID"
            },
            new DropdownItem
            {
                Value = "IL",
                Name = "IL"
            },
            new DropdownItem
            {
                Value = "IN",
                Name = "IN"
            },
            new DropdownItem
            {
                Value = "IA",
                Name = "IA"
            },
            new DropdownItem
            {
                Value = "KS",
                Name = "KS"
            },
            new DropdownItem
            {
                Value = "KY",
                Name = "KY"
            },
            new DropdownItem
            {
                Value = "LA",
                Name = "LA"
            },
            new DropdownItem
            {
                Value = "ME",
                Name = "ME"
            },
            new DropdownItem
            {
                Value = "MD",
                Name = "MD"
            },
            new DropdownItem
            {
                Value = "MA",
                Name = "MA"
            },
            new DropdownItem
            {
                Value = "MI",
                Name = "MI"
            },
            new DropdownItem
            {
                Value = "MN",
                Name = "MN"
            },
            new DropdownItem
            {
                Value = "MS",
                Name = "MS"
            },
            new DropdownItem
            {
                Value = "MO",
                Name = "MO"
            },
            new DropdownItem
            {
                Value = "MT",
                Name = "MT"
            },
            new DropdownItem
            {
                Value = "NE",
                Name = "NE"
            },
            new DropdownItem
            {
                Value = "NV",
                Name = "NV"
            },
            new DropdownItem
            {
                Value = "NH",
                Name = "NH"
            },
            new DropdownItem
            {
                Value = "NJ",
                Name = "NJ"
            },
            new DropdownItem
            {
                Value = "NM",
                Name = "NM"
            },
            new DropdownItem
            {
                Value = "NY",
                Name = "NY"
            },
            new DropdownItem
            {
                Value = "NC",
                Name = "NC"
            },
            new DropdownItem
            {
                Value = "ND",
                Name = "ND"
            },
            new DropdownItem
            {
                Value = "OH",
                Name = "OH"
            },
            new DropdownItem
            {
                Value = "OK",
                Name = "OK"
            },
            new DropdownItem
            {
                Value = "OR",
                Name = "OR"
            },
            new DropdownItem
            {
                Value = "PA",
                Name = "PA"
            },
            new DropdownItem
            {
                Value = "RI",
                Name = "RI"
            },
            new DropdownItem
            {
                Value = "SC",
                Name = "SC"
            },
            new DropdownItem
            {
                Value = "SD",
                Name = "SD"
            },
            new DropdownItem
            {
                Value = "TN",
                Name = "TN"
            },
            new DropdownItem
            {
                Value = "TX",
                Name = "TX"
            },
            new DropdownItem
            {
                Value = "UT",
                Name = "UT"
            },
            new DropdownItem
            {
                Value = "VT",
                Name = "VT"
            },
            new DropdownItem
            {
                Value = "VA",
                Name = "VA"
            },
            new DropdownItem
            {
                Value = "WA",
                Name = "WA"
            },
            new DropdownItem
            {
                Value = "WV",
                Name = "WV"
            },
            new DropdownItem
            {
                Value = "WI",
                Name = "WI"
            },
            new DropdownItem
            {
                Value = "WY",
                Name = "WY"
            }
        };

        /// <summary>
        /// Every parameter name below is a string that must match an HxSelect parameter exactly; a
        /// misspelled name fails at runtime when parameters are set, not at compile time. Sequence
        /// numbers are fixed literals so the renderer can diff successive trees.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<HxSelect<string, DropdownItem>>(0);
            builder.AddComponentParameter(1, "Label", "State");
            builder.AddComponentParameter(2, "Data", Data);
            // TextSelector picks the display text and ValueSelector the bound value. With the data
            // above both return the same code, for example AZ for the third entry.
            builder.AddComponentParameter(3, "TextSelector", new Func<DropdownItem, string>(item => item.Name));
            builder.AddComponentParameter(4, "ValueSelector", new Func<DropdownItem, string>(item => item.Value));
            // The cast to bool? matches HxSelect's nullable parameter type. True makes it offer
            // the NullText option and accept a null Value.
            builder.AddComponentParameter(5, "Nullable", (bool?)true);
            builder.AddComponentParameter(6, "NullText", NullText);
            builder.AddComponentParameter(7, "Value", Value);
            // Handed through untouched, so HxSelect invokes the parent's callback directly and
            // this component never sees the change itself.
            builder.AddComponentParameter(8, "ValueChanged", ValueChanged);
            builder.AddComponentParameter(9, "ValueExpression", ValueExpression);
            builder.AddComponentParameter(10, "LabelCssClass", LabelCssClass);
            // HxSelect declares this parameter as nullable. Because the source property is not
            // nullable, a concrete mode always reaches it: the enum's zero value when the caller
            // sets none.
            builder.AddComponentParameter(11, "ValidationMessageMode", (ValidationMessageMode?)ValidationMessageMode);
            builder.CloseComponent();
        }
    }
}
