/*
 * Builds the app's root component tree. Authentication state cascades to everything below it. The
 * Router matches the current address against this assembly's routable components and renders a
 * match through AuthorizeRouteView inside MainLayout. If a matched route fails authorization,
 * RedirectToLogin renders instead. An address with no match shows an alert paragraph in the same
 * layout. The MatomoProvider and the toast host come after the router but still inside the
 * cascading state, so they render alongside whatever route is shown.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;

namespace Cytavan.Client;

public class Main : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // The numbers passed to each builder call are fixed sequence positions the renderer uses
        // to diff one render against the next, so each must stay unique and constant.
        __builder.OpenComponent<CascadingAuthenticationState>(0);
        __builder.AddAttribute(1, "ChildContent", (RenderFragment)((__builder2) =>
        {
            __builder2.OpenComponent<Router>(2);
            // Only this assembly is scanned for routable pages.
            __builder2.AddComponentParameter(3, "AppAssembly", typeof(Main).Assembly);
            __builder2.AddAttribute(4, "Found", (RenderFragment<RouteData>)((routeData) => (__builder3) =>
            {
                __builder3.OpenComponent<AuthorizeRouteView>(5);
                __builder3.AddComponentParameter(6, "RouteData", routeData);
                __builder3.AddComponentParameter(7, "DefaultLayout", typeof(Shared.MainLayout));
                __builder3.AddAttribute(8, "NotAuthorized", (RenderFragment<AuthenticationState>)((context) => (__builder4) =>
                {
                    __builder4.OpenComponent<Shared.RedirectToLogin>(9);
                    __builder4.CloseComponent();
                }));
                __builder3.CloseComponent();
            }));
            __builder2.AddAttribute(10, "NotFound", (RenderFragment)((__builder3) =>
            {
                __builder3.OpenComponent<LayoutView>(11);
                __builder3.AddComponentParameter(12, "Layout", typeof(Shared.MainLayout));
                __builder3.AddAttribute(13, "ChildContent", (RenderFragment)((__builder4) =>
                {
                    __builder4.AddMarkupContent(14, "<p role=\"alert\">Sorry, there\'s nothing at this address.</p>");
                }));
                __builder3.CloseComponent();
            }));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(15, "\r\n\r\n    ");
            __builder2.OpenComponent<Cytavan.Client.Data.Matomo.MatomoProvider>(16);
            __builder2.AddComponentParameter(17, "ApiUrl", "https://matomo.example/");
            // Both site ids come from GlobalConfigs rather than being written here.
            __builder2.AddComponentParameter(18, "SiteId", global::Cytavan.Client.Data.GlobalConfigs.MatomoSiteId);
            __builder2.AddComponentParameter(19, "SecondarySiteId", global::Cytavan.Client.Data.GlobalConfigs.MatomoHardwareSiteId);
            __builder2.CloseComponent();
            // The toasts that components raise through IToastService show here, on every route.
            __builder2.OpenComponent<Blazored.Toast.BlazoredToasts>(20);
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
    }
}
