/*
 * Renders a Telerik map page at /developer/examples/map with breadcrumbs, a heading, and a map
 * that has two layers. The first layer draws OpenStreetMap tiles from UrlTemplate and Subdomains.
 * The second layer places one marker for each MarkerData item, reading each item's position and
 * title through property names given as strings. Hovering a marker shows a tooltip that renders
 * the item's Address. The page renders only in the browser under WebAssembly, with no prerender
 * pass.
 */
#pragma warning disable 1591

namespace QuareVex.Client.Pages.Developer.Examples
{
    using System;
    using System.Collections.Generic;
    using Havit.Blazor.Components.Web.Bootstrap;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Web;
    using QuareVex.Client.Layouts;
    using Telerik.Blazor;
    using Telerik.Blazor.Components;

    [Layout(typeof(MainLayout)), Route("/developer/examples/map"), NoPrerenderRenderMode]
    public class Map : ComponentBase
    {
        [Inject] private StateContainer StateContainer { get; set; }

        [Inject] private IAuthorizationService AuthService { get; set; }

        /// <summary>
        /// Each tile request fills the subdomain placeholder in UrlTemplate with one of these
        /// values, so the map can spread its requests across the a, b and c hosts.
        /// </summary>
        public string[] Subdomains { get; set; } = new[] { "a", "b", "c" };
        /// <summary>
        /// The map fills each "#= name #" placeholder for every tile it loads. For example,
        /// subdomain b, zoom 7, x 30 and y 48 give a path ending in /7/30/48.png on the b host.
        /// </summary>
        public string UrlTemplate { get; set; } = "https://#= subdomain #.tile.openstreetmap.org/#= zoom #/#= x #/#= y #.png";
        /// <summary>
        /// This string holds HTML markup and an entity rather than plain text. The map layer shows
        /// it as the tile layer's attribution.
        /// </summary>
        public string Attribution { get; set; } = "&copy; <a href='https://osm.org/copyright'>OpenStreetMap contributors</a>";
        /// <summary>
        /// The order is latitude first, then longitude, which is the same order used in each
        /// marker's LatLng.
        /// </summary>
        public double[] Center { get; set; } = new[] { 40.8600631, -97.6406203 };

        /// <summary>
        /// This list is bound to the marker layer, which draws one marker per item. Adding an item
        /// here adds a marker on the next render.
        /// </summary>
        public List<MarkerModel> MarkerData { get; set; } = new()
        {
            new()
            {
                // The two elements are latitude and then longitude. The marker layer reads this
                // array through LocationField "LatLng".
                LatLng = new[] { 40.8007095, -96.7732997 },
                Address = "Lincoln, NE"
            },
            new()
            {
                LatLng = new[] { 40.5354555, -96.6067083 },
                Address = "Firth, NE"
            },
            new()
            {
                LatLng = new[] { 40.6030598, -98.4477426 },
                Address = "Hastings, NE"
            }
        };

        /// <summary>
        /// Every Open/Add call carries a literal sequence number that stays fixed for its position.
        /// The renderer matches frames by these numbers when it diffs one render against the next,
        /// so a new call needs its own unused number.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TelerikLayout>(0);
            // TelerikLayout renders this fragment as its child content, and everything else on the
            // page is built inside it.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(layout =>
            {
                layout.OpenElement(2, "div");
                layout.AddAttribute(3, "class", "row");
                layout.OpenElement(4, "div");
                layout.AddAttribute(5, "class", "col-md");
                // The breadcrumb lists three items separated by ">". The last item points to "#"
                // and is marked Active because it stands for the current page.
                layout.OpenComponent<HxBreadcrumb>(6);
                layout.AddComponentParameter(7, "Divider", ">");
                layout.AddAttribute(8, "ChildContent", (RenderFragment)(crumbs =>
                {
                    crumbs.OpenComponent<HxBreadcrumbItem>(9);
                    crumbs.AddComponentParameter(10, "Href", "/developer");
                    crumbs.AddComponentParameter(11, "Text", "Developer");
                    crumbs.CloseComponent();
                    crumbs.AddMarkupContent(12, "\r\n            ");
                    crumbs.OpenComponent<HxBreadcrumbItem>(13);
                    crumbs.AddComponentParameter(14, "Href", "/developer/examples");
                    crumbs.AddComponentParameter(15, "Text", "Examples");
                    crumbs.CloseComponent();
                    crumbs.AddMarkupContent(16, "\r\n            ");
                    crumbs.OpenComponent<HxBreadcrumbItem>(17);
                    crumbs.AddComponentParameter(18, "Href", "#");
                    crumbs.AddComponentParameter(19, "Text", "Map");
                    crumbs.AddComponentParameter(20, "Active", true);
                    crumbs.CloseComponent();
                }));
                layout.CloseComponent();
                layout.CloseElement();
                layout.AddMarkupContent(21, "\"\r\n");
                layout.CloseElement();
                layout.AddMarkupContent(22, "\r\n");
                // This static HTML is added as one raw markup frame and is never diffed piece by
                // piece. Any edit to it must therefore stay well-formed HTML.
                layout.AddMarkupContent(23, "<div class=\"row\"><div class=\"col-md\"><h4>Map</h4>\r\n        <p>Map control using Telerik's Blazor components.</p>\r\n        <a href=\"https://www.telerik.com/blazor-ui/map\" target=\"_blank\">Telerik documentation page for mapping control.</a></div></div>\r\n");
                layout.OpenElement(24, "div");
                layout.AddAttribute(25, "class", "row");
                layout.AddAttribute(26, "style", "margin-top: 20px;");
                layout.OpenElement(27, "div");
                layout.AddAttribute(28, "class", "col-md");
                // MinZoom and Zoom are cast to double? because parameters set this way are
                // assigned by type at runtime. A boxed int such as 3 would not match a double?
                // parameter. With these values the map opens at zoom 7 and cannot be zoomed out
                // past 3.
                layout.OpenComponent<TelerikMap>(29);
                layout.AddComponentParameter(30, "Center", Center);
                layout.AddComponentParameter(31, "MinZoom", (double?)3);
                layout.AddComponentParameter(32, "Zoom", (double?)7);
                // The map's child content declares its layers inside a MapLayers component.
                layout.AddAttribute(33, "ChildContent", (RenderFragment)(map =>
                {
                    map.OpenComponent<MapLayers>(34);
                    map.AddAttribute(35, "ChildContent", (RenderFragment)(layers =>
                    {
                        // The tile layer takes the attribution, subdomains and URL template from
                        // this page's properties.
                        layers.OpenComponent<MapLayer>(36);
                        layers.AddComponentParameter(37, "Type", (MapLayersType?)MapLayersType.Tile);
                        layers.AddComponentParameter(38, "Attribution", Attribution);
                        layers.AddComponentParameter(39, "Subdomains", Subdomains);
                        layers.AddComponentParameter(40, "UrlTemplate", UrlTemplate);
                        layers.CloseComponent();
                        layers.AddMarkupContent(41, "\r\n\r\n                ");
                        // This marker layer is bound to MarkerData.
                        layers.OpenComponent<MapLayer>(42);
                        layers.AddComponentParameter(43, "Type", (MapLayersType?)MapLayersType.Marker);
                        layers.AddComponentParameter(44, "Data", MarkerData);
                        // LocationField and TitleField are looked up by name on each MarkerModel.
                        // If those properties are renamed, these strings must change with them, or
                        // the markers lose their position and title.
                        layers.AddComponentParameter(45, "LocationField", "LatLng");
                        layers.AddComponentParameter(46, "TitleField", "Address");
                        layers.AddAttribute(47, "ChildContent", (RenderFragment)(layer =>
                        {
                            // The marker settings only configure the tooltip template.
                            layer.OpenComponent<MapLayerMarkerSettings>(48);
                            layer.AddAttribute(49, "ChildContent", (RenderFragment)(settings =>
                            {
                                settings.OpenComponent<MapLayerMarkerSettingsTooltip>(50);
                                // The template runs for each tooltip the map shows.
                                // context.DataItem is the MarkerData item behind the hovered
                                // marker, and its Address is rendered in a div.
                                settings.AddAttribute(51, "Template", (RenderFragment<MapMarkerTooltipTemplateContext>)(context => tooltip =>
                                {
                                    var marker = context.DataItem as MarkerModel;
                                    tooltip.OpenElement(52, "div");
                                    tooltip.AddContent(53, marker.Address);
                                    tooltip.CloseElement();
                                }));
                                settings.CloseComponent();
                            }));
                            layer.CloseComponent();
                        }));
                        layers.CloseComponent();
                    }));
                    map.CloseComponent();
                }));
                layout.CloseComponent();
                layout.CloseElement();
                layout.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Plain data for one marker: a two-element latitude/longitude array and the text used for
        /// the marker's title and tooltip.
        /// </summary>
        public class MarkerModel
        {
            public double[] LatLng { get; set; }
            public string Address { get; set; }
        }

        /// <summary>
        /// The page's class attribute uses this nested attribute to pick interactive WebAssembly
        /// rendering with prerender set to false. The component is therefore built and initialized
        /// only once it runs in the browser.
        /// </summary>
        private sealed class NoPrerenderRenderModeAttribute : RenderModeAttribute
        {
            public override IComponentRenderMode Mode => new InteractiveWebAssemblyRenderMode(prerender: false);
        }
    }
}
