/*
 * Maps enum values from the shared models to localized display text through an IStringLocalizer
 * scoped to this class. Each method is a switch expression that picks a fixed resource key for
 * each enum member. The returned LocalizedString converts implicitly to the string the method
 * returns. Methods that take a game name pass it as a format argument so the resource text can
 * embed it. Any value without an arm throws NotImplementedException.
 */
using System;
using Microsoft.Extensions.Localization;
using Cytavan.Models.Enums;

namespace Cytavan.FrontendComponents.Helpers
{
    public class EnumDisplayHelper
    {
        private readonly IStringLocalizer<EnumDisplayHelper> _localization;

        public EnumDisplayHelper(IStringLocalizer<EnumDisplayHelper> localization)
        {
            _localization = localization;
        }

        /// <summary>
        /// The $ prefixes have no placeholders, so each key is a constant string. Ticket states use
        /// their own key names rather than the Type.Member pattern that the other methods follow.
        /// </summary>
        public string TicketStatesToString(TicketStates ticket) => ticket switch
        {
            TicketStates.All => _localization[$"ticket_states_all"],
            TicketStates.Open => _localization[$"support_ticket_state_open_lbl_text"],
            TicketStates.Pending => _localization[$"support_ticket_state_pending_lbl_text"],
            TicketStates.Processing => _localization[$"support_ticket_state_processing_lbl_text"],
            TicketStates.Closed => _localization[$"support_ticket_state_closed_lbl_text"],
            _ => throw new NotImplementedException()
        };

        /// <summary>
        /// Each key here is the enum type name and member name joined by a dot, such as
        /// AccountTypes.Premium.
        /// </summary>
        public string AccountTypeToString(AccountTypes accountType) => accountType switch
        {
            AccountTypes.Team => _localization[$"AccountTypes.Team"],
            AccountTypes.Free => _localization[$"AccountTypes.Free"],
            AccountTypes.Premium => _localization[$"AccountTypes.Premium"],
            _ => throw new NotImplementedException()
        };

        /// <summary>
        /// Gives short status labels, while GameRequestStatesToExplanationString gives the longer
        /// sentence for the same states.
        /// </summary>
        public string GameRequestStatesToString(GameRequestStates state) => state switch
        {
            GameRequestStates.Requested => _localization[$"GameRequestStates.Requested"] ,
            GameRequestStates.InProgress => _localization[$"GameRequestStates.InProgress"],
            GameRequestStates.TeamChoice => _localization[$"GameRequestStates.TeamChoice"],
            GameRequestStates.NotPossible => _localization[$"GameRequestStates.NotPossible"],
            GameRequestStates.Completed => _localization[$"GameRequestStates.Completed"],
            _ => throw new NotImplementedException()
        };

        /// <summary>
        /// NotPossible has no arm here, so it reaches the discard and throws. votingStartsInFuture
        /// only matters for Requested, where it switches to the _future_explanation key, and the
        /// other states ignore it.
        /// </summary>
        public string GameRequestStatesToExplanationString(GameRequestStates state, string gameName, bool votingStartsInFuture = false) => state switch
        {
            GameRequestStates.Requested => votingStartsInFuture ? _localization[$"GameRequestStates.Requested_future_explanation", gameName] : _localization[$"GameRequestStates.Requested_explanation", gameName],
            GameRequestStates.InProgress => _localization[$"GameRequestStates.InProgress_explanation", gameName],
            GameRequestStates.TeamChoice => _localization[$"GameRequestStates.TeamChoice_explanation", gameName],
            GameRequestStates.Completed => _localization[$"GameRequestStates.Completed_explanation", gameName],
            _ => throw new NotImplementedException()
        };

        /// <summary>
        /// Every reason passes gameName as the single format argument, leaving it to the resource
        /// text whether the name appears.
        /// </summary>
        public string GameRequestReasonsToString(GameRequestReasons state, string gameName) => state switch
        {
            GameRequestReasons.AntiCheat => _localization[$"GameRequestReasons.AntiCheat", gameName] ,
            GameRequestReasons.DynamicValues => _localization[$"GameRequestReasons.DynamicValues", gameName],
            GameRequestReasons.Multiplayer => _localization[$"GameRequestReasons.Multiplayer", gameName],
            GameRequestReasons.ServerSideValues => _localization[$"GameRequestReasons.ServerSideValues", gameName],
            GameRequestReasons.TrainerNotPossible => _localization[$"GameRequestReasons.TrainerNotPossible", gameName],
            GameRequestReasons.VR => _localization[$"GameRequestReasons.VR", gameName],
            GameRequestReasons.GoDot => _localization[$"GameRequestReasons.GoDot", gameName],
            GameRequestReasons.Java => _localization[$"GameRequestReasons.Java", gameName],
            GameRequestReasons.JavaScript => _localization[$"GameRequestReasons.JavaScript", gameName],
            GameRequestReasons.Lua => _localization[$"GameRequestReasons.Lua", gameName],
            GameRequestReasons.GameNotAvailable => _localization[$"GameRequestReasons.GameNotAvailable", gameName],
            GameRequestReasons.NothingToCheat => _localization[$"GameRequestReasons.NothingToCheat", gameName],
            GameRequestReasons.EnglishLanguageNotSupported => _localization[$"GameRequestReasons.EnglishLanguageNotSupported", gameName],
            _ => throw new NotImplementedException()
        };

        /// <summary>
        /// The parameter is nullable, but null matches no arm and falls to the discard, so it
        /// throws like any unmapped value and callers must check for null first.
        /// </summary>
        public string GamePlatformRequestDeclinedReasonsToString(GamePlatformRequestDeclineReasons? state) => state switch
        {
            GamePlatformRequestDeclineReasons.UnsupportedPlatform => _localization[$"GamePlatformRequestDeclineReasons.UnsupportedPlatform"],
            GamePlatformRequestDeclineReasons.AntiCheat => _localization[$"GamePlatformRequestDeclineReasons.AntiCheat"],
            GamePlatformRequestDeclineReasons.TechnicalRestrictions => _localization[$"GamePlatformRequestDeclineReasons.TechnicalRestrictions"],
            GamePlatformRequestDeclineReasons.CodeDifference => _localization[$"GamePlatformRequestDeclineReasons.CodeDifference"],
            GamePlatformRequestDeclineReasons.Other => _localization[$"GamePlatformRequestDeclineReasons.Other"],
            _ => throw new NotImplementedException()
        };
    }
}
