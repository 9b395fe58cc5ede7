/*
 * Blazor breadcrumb component that takes breadcrumb items paired with a flag and rebuilds a
 * private list of just the items on every parameter update.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using System.Collections.Generic;
using System.Linq;

namespace Cytavan.FrontendComponents.Components
{
    public partial class CytavanBreadcrumbs: ComponentBase
    {
        [Parameter]
        public Typo Typo { get; set; } = Typo.body2;

        private List<BreadcrumbItem> _items { get; set; }

        [Parameter]
        public List<(BreadcrumbItem, bool)> Breadcrumbs { get; set; }

        [Parameter]
        public bool IsClient { get; set; }

        protected override void OnParametersSet()
        {
            base.OnParametersSet();

            // Breadcrumbs must be non-null here or Select throws, and the bool half of each pair
            // is dropped.
            _items = Breadcrumbs.Select(x => x.Item1).ToList();
        }
    }
}
