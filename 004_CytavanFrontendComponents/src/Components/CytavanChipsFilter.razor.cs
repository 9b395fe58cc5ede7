/*
 * Displays a MudChipSet where each item in Values is rendered by the caller's Chip template.
 * Selection travels through the chip set as boxed objects. Changes come back to
 * OnSelectionChanged, are cast to T, stored in Selected and reported through OnSelectedChanged.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Cytavan.FrontendComponents.ComponentsModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Cytavan.FrontendComponents.Components
{
    public class CytavanChipsFilter<T> : ComponentBase
    {
        [Parameter]
        public ICollection<T>? Selected { get; set; }

        [Parameter]
        public EventCallback<IEnumerable<T>> OnSelectedChanged { get; init; }

        [Parameter]
        public IEnumerable<T> Values { get; init; }

        [Parameter]
        public RenderFragment<ChipFilterItem<T>> Chip { get; init; }
        [Parameter]
        public string? Class { get; init; }
        [Parameter]
        public bool MultiSelection { get; init; }


        /// <summary>
        /// Each value is cast back to T, and any element that is not a T throws
        /// InvalidCastException. Selected is replaced by a new list rather than changing the
        /// collection the parent passed in.
        /// </summary>
        public async Task OnSelectionChanged(IEnumerable<object> values)
        {

            var vals = new List<T>();
            vals.AddRange(values.Select(m => (T)m));
            Selected = vals;
            await OnSelectedChanged.InvokeAsync(Selected);
        }


        /// <summary>
        /// Rebuilds the list from values and then changes it by item. For example, values [a, b]
        /// with add true and item c gives [a, b, c], while add false and item a gives [b]. Add does
        /// not check for duplicates, and Remove deletes only the first match.
        /// </summary>
        public async Task OnSelected(IEnumerable<object> values, bool add ,T item)
        {
            var vals = new List<T>();
            vals.AddRange(values.Select(m => (T)m));
            Selected = vals;
            if (add)
            {
                Selected.Add(item);
            }
            else
            {
                Selected.Remove(item);
            }

            await OnSelectedChanged.InvokeAsync(Selected);
        }

        private ChipFilterItem<T> GetItem(T item)
        {
            return new ChipFilterItem<T>(item);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudChipSet<object>>(0);
            // Selected is boxed into an object array for the chip set. A null Selected is passed
            // through as null.
            builder.AddComponentParameter(1, "SelectedValues", (ICollection<object>?)Selected?.Select(m => (object)m!).ToArray());
            builder.AddComponentParameter(2, "SelectedValuesChanged", EventCallback.Factory.Create<IReadOnlyCollection<object>>(this, new Func<IReadOnlyCollection<object>, Task>(OnSelectionChanged)));
            // In ToggleSelection mode, clicking the selected chip again clears it. The
            // single-value callback below turns that null into an empty selection.
            builder.AddComponentParameter(3, "SelectionMode", MultiSelection ? SelectionMode.MultiSelection : SelectionMode.ToggleSelection);
            // MudBlazor 7 reports a single selection through SelectedValueChanged only.
            if (!MultiSelection)
                builder.AddComponentParameter(6, "SelectedValueChanged", EventCallback.Factory.Create<object>(this, value => OnSelectionChanged(value is null ? [] : [value])));
            builder.AddComponentParameter(4, "Class", Class);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(content =>
            {
                // Values is enumerated on every render and must not be null.
                foreach (var value in Values)
                {
                    content.AddContent(0, Chip(GetItem(value)));
                }
            }));
            builder.CloseComponent();
        }
    }
}
