/*
 * Holds the fixed set of external login providers, each pairing a scheme with a shown name, and
 * derives the accepted schemes from them.
 */
namespace Cytavan.Models.Constants;

public static class OAuthConstants
{
    public static class Providers
    {
        public static readonly OAuthProvider Discord = new() { Scheme = "discord", DisplayName = "Discord" };
        public static readonly OAuthProvider Google = new() { Scheme = "google", DisplayName = "Google" };
        public static readonly OAuthProvider Microsoft = new() { Scheme = "microsoft", DisplayName = "XBox" };

        public static readonly List<OAuthProvider> ValidProviders =
        [
            Discord,
            Google,
            Microsoft
        ];

        /// <summary>
        /// Static fields initialize in textual order, so this must stay below ValidProviders;
        /// otherwise it would read that list while it is still null.
        /// </summary>
        public static readonly HashSet<string> ValidSchemes = new(ValidProviders.Select(p => p.Scheme));
    }

    public class OAuthProvider
    {
        public required string Scheme { get; set; }
        public required string DisplayName { get; set; }
    }
}
