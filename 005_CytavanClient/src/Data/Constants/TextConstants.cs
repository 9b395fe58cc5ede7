namespace Cytavan.Client.Data.Constants;

/// <summary>Texts the loading screen shows before (or without) the localizer, e.g. when the API is unreachable.</summary>
public static class TextConstants
{
    public const string ClientLoadingText = "Loading";
    public const string ClientConnectionOverlayHeader = "No connection";
    public const string ClientConnectionOverlayText = "The CYTAVAN servers cannot be reached. Please check your internet connection and try again.";
    public const string GeneralCloseBtnTxt = "Close";
    public const string RetryButtonText = "Retry";
}
