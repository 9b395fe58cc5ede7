using System.Text.Json.Serialization;
using Cytavan.Models.Achievements;
using Cytavan.Models.Enums;
using Cytavan.Models.FreeTrials;
using Cytavan.Models.Vouchers;

namespace Cytavan.Models.User;

public class UserDto
{
    [JsonPropertyName("id")]
    public long Id { get; set; }

    [JsonPropertyName("username")]
    public string Username { get; set; }

    [JsonPropertyName("email")]
    public string Email { get; set; }

    [JsonPropertyName("email_confirmed")]
    public bool EmailConfirmed { get; set; }

    [JsonPropertyName("security_stamp")]
    public string SecurityStamp { get; set; }

    [JsonPropertyName("external_token")]
    public string? ExternalToken { get; set; }

    [JsonPropertyName("visitor_id")]
    public string VisitorId { get; set; }

    [JsonPropertyName("account_type")]
    public AccountTypes AccountType { get; set; }

    [JsonPropertyName("register_date")]
    public DateTime RegisterDate { get; set; }

    [JsonPropertyName("firstname")]
    public string? Firstname { get; set; }

    [JsonPropertyName("lastname")]
    public string? Lastname { get; set; }

    [JsonPropertyName("birthdate")]
    public DateTime? Birthdate { get; set; }

    [JsonPropertyName("gender_id")]
    public long? GenderId { get; set; }

    [JsonPropertyName("country_id")]
    public long CountryId { get; set; }

    [JsonPropertyName("country_state_id")]
    public long? CountryStateId { get; set; }

    [JsonPropertyName("city")]
    public string? City { get; set; }

    [JsonPropertyName("street")]
    public string? Street { get; set; }

    [JsonPropertyName("zipcode")]
    public string? Zipcode { get; set; }

    [JsonPropertyName("contact_language_id")]
    public long ContactLanguageId { get; set; }

    [JsonPropertyName("newsletter")]
    public bool Newsletter { get; set; }

    [JsonPropertyName("avatar_uri")]
    public string? AvatarUri { get; set; }

    [JsonPropertyName("avatar_frame_uri")]
    public string? AvatarFrameUri { get; set; }

    [JsonPropertyName("available_name_changes")]
    public int AvailableNameChanges { get; set; }

    [JsonPropertyName("game_request_points")]
    public int GameRequestPoints { get; set; }

    [JsonPropertyName("last_seen_client_privacy_version")]
    public int LastSeenClientPrivacyVersion { get; set; }

    [JsonPropertyName("dont_show_trustpilot")]
    public bool DontShowTrustpilot { get; set; }

    [JsonPropertyName("trustpilot_invitation_link")]
    public string? TrustpilotInvitationLink { get; set; }

    [JsonPropertyName("user_profile_download_link")]
    public string? UserProfileDownloadLink { get; set; }

    [JsonPropertyName("user_achievements_count")]
    public int UserAchievementsCount { get; set; }

    [JsonPropertyName("selected_achievements")]
    public List<SelectedAchievementDto>? SelectedAchievements { get; set; }

    [JsonPropertyName("unlocked_achievements")]
    public List<AchievementDto>? UnlockedAchievements { get; set; }

    [JsonPropertyName("unlocked_skins")]
    public List<long>? UnlockedSkins { get; set; }

    [JsonPropertyName("completed_surveys")]
    public List<long>? CompletedSurveys { get; set; }

    [JsonPropertyName("vouchers")]
    public List<VoucherDto>? Vouchers { get; set; }

    [JsonPropertyName("free_trial")]
    public FreeTrialDto? FreeTrial { get; set; }
}
