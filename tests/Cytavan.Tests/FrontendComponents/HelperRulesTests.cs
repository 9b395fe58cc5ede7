/*
 * Checks the date, enum and password helpers. Because KeyLocalizer returns the key followed by ":"
 * and the arguments, each expected string shows which resource key was used and with which
 * numbers. For example, 29 days back gives "weeks:4".
 */
using Cytavan.FrontendComponents.Helpers;
using Cytavan.Models.Enums;
using MudBlazor;

namespace Cytavan.Tests.FrontendComponents;

public class HelperRulesTests
{
    /// <summary>
    /// The helpers are static and share no state beyond their localizer.
    /// </summary>
    static readonly DatePresentationHelper Dates = new(new KeyLocalizer<DatePresentationHelper>());
    static readonly EnumDisplayHelper Enums = new(new KeyLocalizer<EnumDisplayHelper>());

    [Theory]
    [InlineData(400 * 24, "DatePresentationHelper_year:1")]
    [InlineData(364 * 24, "DatePresentationHelper_months:12")]
    [InlineData(59 * 24, "DatePresentationHelper_month:1")]
    [InlineData(29 * 24, "DatePresentationHelper_weeks:4")]
    [InlineData(2 * 24, "DatePresentationHelper_days:2")]
    [InlineData(1, "DatePresentationHelper_hour:1")]
    [InlineData(0, "DatePresentationHelper_now")]
    public void Last_seen_counts_whole_units_back_from_now(int hoursAgo, string expected)
    {
        // The extra minute puts the time just past the whole-hour mark, so the count does not
        // depend on how fast the test runs; for example, 59 days back gives one month, and 364
        // days gives twelve months.
        Assert.Equal(expected, Dates.ToLastSeenString(DateTime.UtcNow.AddHours(-hoursAgo).AddMinutes(-1)));
    }

    [Theory]
    [InlineData(8760, "unit_year:1")]
    [InlineData(8000, "unit_months:11")]
    [InlineData(200, "unit_week:1")]
    [InlineData(48, "unit_days:2")]
    [InlineData(0, "unit_hours:0")]
    public void Runtime_uses_the_largest_whole_unit(int hours, string expected)
    {
        // The largest whole unit wins: 8760 hours is one year, 8000 hours (about 333 days) is 11
        // months, and 200 hours (about 8 days) is one week.
        Assert.Equal(expected, Dates.RuntimeToString(hours));
    }

    [Fact]
    public void Enum_display_names_follow_their_resource_keys()
    {
        // Ticket states use a fixed resource key, while the other enums use "Type.Member" keys.
        Assert.Equal("support_ticket_state_processing_lbl_text", Enums.TicketStatesToString(TicketStates.Processing));
        Assert.Equal("AccountTypes.Premium", Enums.AccountTypeToString(AccountTypes.Premium));
        Assert.Equal("GameRequestReasons.VR:Doom", Enums.GameRequestReasonsToString(GameRequestReasons.VR, "Doom"));
        Assert.Equal("#78E037", EnumColorHelper.GetColor(GameRequestStates.Completed));
        Assert.Equal("payment-icon", TicketTypesIconsHelper.GetTicketIcon(TicketTypes.Payment));
    }

    [Fact]
    public void Request_explanation_tells_a_future_vote_and_has_none_for_not_possible()
    {
        Assert.Equal("GameRequestStates.Requested_future_explanation:Doom", Enums.GameRequestStatesToExplanationString(GameRequestStates.Requested, "Doom", true));
        Assert.Equal("GameRequestStates.Requested_explanation:Doom", Enums.GameRequestStatesToExplanationString(GameRequestStates.Requested, "Doom"));
        // NotPossible has no explanation text and throws.
        Assert.Throws<NotImplementedException>(() => Enums.GameRequestStatesToExplanationString(GameRequestStates.NotPossible, "Doom"));
    }

    [Fact]
    public void Password_display_toggles_between_hidden_and_shown()
    {
        var helper = new PasswordDisplayHelper();
        // The input starts hidden, with the show icon.
        Assert.Equal((InputType.Password, "show-password-icon"), (helper.PasswordInput, helper.PasswordInputIcon));

        helper.ChangePasswordVisibility();
        Assert.Equal((InputType.Text, "hide-password-icon"), (helper.PasswordInput, helper.PasswordInputIcon));

        helper.ChangePasswordVisibility();
        Assert.Equal(InputType.Password, helper.PasswordInput);
    }
}
