/*
 * Provides fixed sample data for the charts on the /developer page, which renders inside
 * MainLayout. There are ten category labels and ten rows of three double-valued series, plus a
 * one-element axis crossing value and five category/value pairs for a donut chart. All of these
 * lists are field initialisers, so each component instance builds its own copies, and no method
 * here changes them.
 */
using QuareVex.Client.Layouts;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using QuareVex.Shared.Helpers;
using QuareVex.Shared.Enums;
using QuareVex.Client.Services;
using Microsoft.AspNetCore.Components.Authorization;
using Telerik.Blazor.Components;  // Required namespace.
using Telerik.Blazor;  // Required namespace.

namespace QuareVex.Client.Pages.Developer
{
    [Layout(typeof(MainLayout))]
    [Route("/developer")]
    public partial class Index : ComponentBase
    {
        [Inject]
        private NavigationManager NavigationManager { get; set; }
        [Inject]
        private StateContainer StateContainer { get; set; }
        [Inject]
        private IAuthorizationService? AuthService { get; set; }

        /// <summary>
        /// Ten labels, the same count as the rows in Data, so label i sits beside row i; changing
        /// one list's length without the other leaves labels or points unmatched.
        /// </summary>
        public string[] Categories = new string[]
            { "2002", "2003", "2004", "2005", "2006", "2007", "2008", "2009", "2010", "2011" };

        /// <summary>
        /// One-element object array holding -10; the lowest value in Data is -5.416 (Series3, ninth
        /// row), so a crossing at -10 stays below every plotted value.
        /// </summary>
        public object[] AxisCrossingValue = new object[] { -10 };

        /// <summary>
        /// Each row holds one value per series; Series2 and Series3 both include negatives, for
        /// example -2.245 and -5.416.
        /// </summary>
        public List<ModelData> Data = new List<ModelData>
        {
            new ModelData { Series1 = 3.907, Series2 = 1.988, Series3 = -0.253 },
            new ModelData { Series1 = 7.943, Series2 = 2.733, Series3 = 0.362 },
            new ModelData { Series1 = 7.848, Series2 = 3.994, Series3 = -3.519 },
            new ModelData { Series1 = 9.284, Series2 = 3.464, Series3 = 1.799 },
            new ModelData { Series1 = 9.263, Series2 = 4.001, Series3 = 2.252 },
            new ModelData { Series1 = 9.801, Series2 = 3.939, Series3 = 3.343 },
            new ModelData { Series1 = 3.890, Series2 = 1.333, Series3 = 0.843 },
            new ModelData { Series1 = 8.238, Series2 = -2.245, Series3 = 2.877 },
            new ModelData { Series1 = 9.552, Series2 = 4.339, Series3 = -5.416 },
            new ModelData { Series1 = 6.855, Series2 = 2.727, Series3 = 5.590 },
        };

        /// <summary>
        /// The five Values sum to 100 (35+25+20+10+10), so each one reads directly as its
        /// percentage of the whole.
        /// </summary>
        public List<DonutModelData> DonutData = new List<DonutModelData>
        {
            new DonutModelData { Category = "Football", Value = 35 },
            new DonutModelData { Category = "Basketball", Value = 25 },
            new DonutModelData { Category = "Volleyball", Value = 20 },
            new DonutModelData { Category = "Rugby", Value = 10 },
            new DonutModelData { Category = "Tennis", Value = 10 }
        };

        /// <summary>
        /// Row type for Data with one settable double per series, filled by object initialisers.
        /// </summary>
        public class ModelData
        {
            public double Series1 { get; set; }
            public double Series2 { get; set; }
            public double Series3 { get; set; }
        }

        /// <summary>
        /// Category is a non-nullable string with no default, so an instance created without an
        /// initialiser leaves it null.
        /// </summary>
        public class DonutModelData
        {
            public string Category { get; set; }
            public int Value { get; set; }
        }
    }
}
