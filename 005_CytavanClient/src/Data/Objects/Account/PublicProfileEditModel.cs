/*
 * Carries the avatar file data for a public profile edit as a single string.
 */
namespace Cytavan.Client.Data.Objects.Account;

public record PublicProfileEditModel(string AvatarFileData) { }
