/*
 * Wraps a JavaScript MatomoProvider object, and each method forwards its arguments through JS
 * interop. Visitor and user IDs live in static fields that every caller shares. TriggerPageChange
 * does nothing until SetVisitorId has stored a valid ID, so page changes tracked before that are
 * never sent.
 */
using System;
using System.Globalization;
using Microsoft.JSInterop;
using Cytavan.Client.Data.Enums;

namespace Cytavan.Client.Data.Matomo;

public class MatomoProviderJs
{
    /// <summary>
    /// Stays empty until SetVisitorId accepts a value. Because the field is static, one visitor ID
    /// serves the whole app.
    /// </summary>
    private static string _visitorId = string.Empty;
    private static string _userId = string.Empty;

    public static ValueTask Initialize(IJSRuntime jsRuntime, string apiUrl, int siteId, int secondarySiteId)
    {
        return jsRuntime.InvokeVoidAsync(
            "MatomoProvider.initialize",
            apiUrl,
            siteId,
            secondarySiteId);
    }

    public static ValueTask TriggerPageChange(IJSRuntime jsRuntime, string referrerUrl, string url)
    {
        // Returns a completed task instead of calling JS, so a page change before a visitor ID is
        // known is dropped, not queued.
        if (string.IsNullOrEmpty(_visitorId))
        {
            return ValueTask.CompletedTask;
        }

        return jsRuntime.InvokeVoidAsync(
            "MatomoProvider.triggerPageChange",
            _visitorId,
            referrerUrl,
            url,
            _userId);
    }

    public static void SetVisitorId(string visitorId)
    {
        // Blank input is ignored, which keeps any earlier ID rather than clearing it.
        if (string.IsNullOrWhiteSpace(visitorId))
        {
            return;
        }

        // Requires exactly 16 hex digits. For example, "00ff00ff00ff00ff" passes, while "xyz" or a
        // 15-digit value throws. Parsing into long accepts the full 16-digit range, because
        // HexNumber reads values above 7FFFFFFFFFFFFFFF as negative.
        if (visitorId.Length != 16
            || !long.TryParse(visitorId, NumberStyles.HexNumber, null, out _))
        {
            throw new ArgumentException(
                $"The visitor ID must be a 16-character hexadecimal string; '{visitorId}' is not.",
                nameof(visitorId));
        }

        _visitorId = visitorId;
    }

    public static void SetUserId(string userId)
    {
        // As with SetVisitorId, blank input leaves the previous user ID in place, but there is no
        // format check here.
        if (string.IsNullOrWhiteSpace(userId))
        {
            return;
        }

        _userId = userId;
    }

    public static ValueTask EnterAbTest(IJSRuntime jsRuntime, int experimentId, string? variationId)
    {
        // A null variation is sent as "original".
        variationId ??= "original";

        return jsRuntime.InvokeVoidAsync("MatomoProvider.enterAbTest",
            experimentId,
            variationId);
    }

    public static ValueTask TrackEvent(IJSRuntime jsRuntime, string eventCategory, string eventAction,
        string? eventName = null, int? eventValue = null)
    {
        // A null eventName or eventValue is still passed through to the JS function as a null
        // argument.
        return jsRuntime.InvokeVoidAsync(
            "MatomoProvider.trackEvent",
            eventCategory,
            eventAction,
            eventName,
            eventValue);
    }

    public static ValueTask TrackGoal(IJSRuntime jsRuntime, int goalId)
    {
        return jsRuntime.InvokeVoidAsync(
            "MatomoProvider.trackGoal",
            goalId);
    }

    public static ValueTask SetCustomDimension(IJSRuntime jsRuntime, MatomoCustomDimensions dimensionId, string dimensionValue)
    {
        return jsRuntime.InvokeVoidAsync(
            "MatomoProvider.setCustomDimension",
            (int)dimensionId,
            dimensionValue);
    }
}
