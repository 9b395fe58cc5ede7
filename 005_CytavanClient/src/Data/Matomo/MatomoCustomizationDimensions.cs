/*
 * Works out the values for Matomo custom dimensions and sends them through MatomoProviderJs. Skin
 * name, language name, sidebar state and subscription type go out one after another, and each call
 * is awaited before the next.
 */
using System;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Enums;
using Cytavan.Client.Data.Objects;
using Cytavan.Models.Enums;

namespace Cytavan.Client.Data.Matomo;

public static class MatomoCustomizationDimensions
{
    public static string GetLanguageValue(Languages language)
    {
        // Enum.GetName returns null for a value with no named member, such as a cast integer, and
        // the fallback then sends that number as text.
        return Enum.GetName(typeof(Languages), language) ?? language.ToString();
    }

    public static string GetSidebarStateValue(bool isOpen)
    {
        // Maps the flag to one of the two shared constants, so the reported values stay "open" and
        // "closed".
        return isOpen ? MatomoCustomDimensionConstants.SidebarStateOpen : MatomoCustomDimensionConstants.SidebarStateClosed;
    }

    public static async ValueTask SetAsync(
        Microsoft.JSInterop.IJSRuntime jsRuntime,
        UserProfile userProfile,
        LocalAppSettings settings,
        AccountTypes? accountType)
    {
        await MatomoProviderJs.SetCustomDimension(jsRuntime, MatomoCustomDimensions.Skin, userProfile.AppSettings.SkinInternalName);
        await MatomoProviderJs.SetCustomDimension(jsRuntime, MatomoCustomDimensions.Language, GetLanguageValue(userProfile.AppSettings.Language));
        await MatomoProviderJs.SetCustomDimension(jsRuntime, MatomoCustomDimensions.SidebarState, GetSidebarStateValue(settings.HomeDrawerOpen));
        // A null account type is sent as the literal "undefined" instead of an empty value.
        await MatomoProviderJs.SetCustomDimension(jsRuntime, MatomoCustomDimensions.SubscriptionType, accountType?.ToString() ?? "undefined");
    }
}
