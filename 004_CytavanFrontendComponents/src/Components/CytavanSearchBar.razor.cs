/*
 * Code-behind for a game search box built on a MudBlazor autocomplete. The parent's Search
 * delegate supplies matching GameTileDto results. A selection or an Enter press is passed on
 * through a callback, and then the autocomplete is cleared. Each handler first moves focus to
 * _focusElement.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.Models.Game;

namespace Cytavan.FrontendComponents.Components
{
    public partial class CytavanSearchBar
    {
        [Parameter]
        public string SearchIcon { get; set; } = @"<path d=""M0 0h24v24H0z"" fill=""none""/><path d=""M15.5 14h-.79l-.28-.27C15.41 12.59 16 11.11 16 9.5 16 5.91 13.09 3 9.5 3S3 5.91 3 9.5 5.91 16 9.5 16c1.61 0 3.09-.59 4.23-1.57l.27.28v.79l5 4.99L20.49 19l-4.99-5zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z""/>";
        [Parameter]
        public Size SearchIconSize { get; init; } = Size.Medium;
        [Parameter]
        public string RequestGameHref { get; init; } = string.Empty;
        [Inject]
        private IStringLocalizer _localizer { get; init; }

        /// <summary>
        /// Current search text; it is handed to OnEnterPress when Enter is pressed and then reset
        /// to null.
        /// </summary>
        private string _searchValue;

        [Parameter]
        public string Class { get; init; }

        [Parameter]
        public EventCallback<GameTileDto> OnGameSelected { get; init; }

        [Parameter]
        public Func<string, Task<IEnumerable<GameTileDto>>> Search { get; init; }

        [Parameter]
        public int? MaxItems { get; init; }

        [Parameter]
        public EventCallback<string> OnEnterPress { get; init; }

        private MudAutocomplete<GameTileDto> _autocomplete;

        private ElementReference _focusElement;

        private async Task GameChanged(GameTileDto game)
        {
            await _focusElement.FocusAsync();

            // A null selection stops here, so OnGameSelected is only raised with a non-null tile.
            if (game == null)
            {
                await _focusElement.FocusAsync();
                return;
            }

            await _focusElement.FocusAsync();

            await OnGameSelected.InvokeAsync(game);

            _autocomplete?.ClearAsync();
        }

        private async Task UnfocusSearchBar()
        {
            await _focusElement.FocusAsync();
            _autocomplete?.ClearAsync();
        }

        private async Task OnKeyDown(KeyboardEventArgs key)
        {
            // Enter is recognised by its physical code for both the main and numpad keys, or by
            // the logical key value as a fallback.
            if (key.Code == "Enter" || key.Code == "NumpadEnter" || key.Key == "Enter")
            {
                await OnEnterPress.InvokeAsync(_searchValue);

                // Reset only after the callback has already received the text.
                _searchValue = null;
                _autocomplete?.ClearAsync();
            }
        }
    }
}
