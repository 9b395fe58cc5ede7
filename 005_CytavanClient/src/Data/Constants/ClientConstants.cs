/*
 * Holds page routes, query-string parameter names, a local-storage key and a few UI settings. Two
 * helpers build settings-page URLs by appending whichever optional query parameters are given.
 */
namespace Cytavan.Client.Data.Constants;

public static class ClientConstants
{
	// pages
	public const string GameExplorePageRoute = "/game-explore";
	public const string GameDetailsPageRoute = "/game-details";
	public const string GameRequestsPageRoute = "/game-requests";
	public const string NewGameRequestPageRoute = "/game-requests/new-game-request";
	public const string GuidePageRoute = "/guide-details";
	public const string ProfileSettingsPageRoute = "/settings/profile";
	public const string ApplicationSettingsPageRoute = "/settings/application";
	public const string PricingPageRoute = "/pricing";
	public const string PremiumPageRoute = "/premium";

	public const int ClientResetIndicator = 1;

	/// <summary>
	/// Interpolated string with no holes, so it is still a compile-time constant; it is a relative
	/// path with no domain.
	/// </summary>
	public const string LoginPageImageUri = $"clientimages/en/1.webp";

	public const int BannerAutoRotateIntervalSeconds = 5;

	// query string parameters
	public const string TargetTab = "TargetTab";
	public const string ErrorCodeString = "ErrorCodeString";
	public const string Voucher = "Voucher";

	// local storage keys
	public const string DefaultSelectedSkin = "DefaultSelectedSkin";

	/// <summary>
	/// Adds the parameters that are non-null. For example, target "x" with a null error gives
	/// "/settings/application?TargetTab=x", and both null give the bare route. Values are inserted
	/// verbatim.
	/// </summary>
	public static string GetApplicationSettingsUrl(string? target = null, string? error = null)
	{
    	var query = ApplicationSettingsPageRoute;

		if (target is not null && error is not null)
		{
			query = $"{query}?{TargetTab}={target}&{ErrorCodeString}={error}";
		}
		else if (target is not null)
		{
			query = $"{query}?{TargetTab}={target}";
		}
		else if (error is not null)
		{
			query = $"{query}?{ErrorCodeString}={error}";
		}

    	return query;
	}

	/// <summary>
	/// Uses the same scheme as GetApplicationSettingsUrl, with Voucher in place of ErrorCodeString.
	/// Target is typed non-null, but the checks still handle a null target, which gives only the
	/// voucher parameter or the bare route.
	/// </summary>
	public static string GetProfileSettingsUrl(string target, string? voucherDtoCode = null)
	{
		var query = ProfileSettingsPageRoute;

		if (target is not null && voucherDtoCode is not null)
		{
			query = $"{query}?{TargetTab}={target}&{Voucher}={voucherDtoCode}";
		}
		else if (target is not null)
		{
			query = $"{query}?{TargetTab}={target}";
		}
		else if (voucherDtoCode is not null)
		{
			query = $"{query}?{Voucher}={voucherDtoCode}";
		}

		return query;
	}
}
