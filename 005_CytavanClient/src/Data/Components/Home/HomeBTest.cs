/*
 * Renders a home page with a skin-specific header, two game carousels, a side panel of actions,
 * info tiles, notifications, achievements and social links, plus three overlays.
 * OnInitializedAsync fills both game lists, and OnAfterRenderAsync loads the user profile on first
 * render, picks the skin and an optional survey, and pulls notifications. Until that first-render
 * load sets _selectedSkin, BuildRenderTree emits only the empty outer container. Layout
 * notification events and user updates arrive through handlers subscribed at initialization and
 * removed in Dispose, and overlay references captured during rendering are used later by the click
 * handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cytavan.Client.Data.Components.Home.Skins;
using Cytavan.Client.Data.Components.Home.Skins.BTest;
using Cytavan.Client.Data.Components.Overlays;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Matomo;
using Cytavan.Client.Data.Objects;
using Cytavan.Client.Services;
using Cytavan.Client.Services.Authentication;
using Cytavan.Client.Services.Interfaces;
using Cytavan.Client.Shared;
using Cytavan.FrontendComponents.Components;
using Cytavan.FrontendComponents.Components.Overlays;
using Cytavan.Models;
using Cytavan.Models.Achievements;
using Cytavan.Models.Constants;
using Cytavan.Models.Notifications;
using Cytavan.Models.User;

#pragma warning disable CS0618

namespace Cytavan.Client.Data.Components.Home
{
	/// <summary>
	/// Needs the "Layout" and "CurrentUser" cascading values, because lifecycle code, properties
	/// and rendering read them.
	/// </summary>
	public class HomeBTest : ComponentBase, IDisposable
	{
		#region Private Variables

		/// <summary>
		/// Added as an attribute on every element and every inline markup string, so style rules
		/// that select on this attribute match the whole rendered tree.
		/// </summary>
		private const string CssScope = "b-yifryu5mmt";

		/// <summary>
		/// Component references captured in BuildRenderTree; they stay null until the first render
		/// that includes the right-hand panel.
		/// </summary>
		private RateUsOnTrustpilotOverlay _rateUsOnTrustpilotOverlay;
		private VerifyEmailOverlay _verifyEmailReminderOverlay;

		/// <summary>
		/// Home games for the second carousel, requested with the same total count as the first
		/// one.
		/// </summary>
		private List<GameTileClientDto> _topGames = [];
		/// <summary>
		/// Played games, padded or trimmed to exactly one carousel's worth in OnInitializedAsync.
		/// </summary>
		private List<GameTileClientDto> _myGames = [];
		private VerifyEmailSuccessOverlay _emailVerifyOverlaySuccess;

		/// <summary>
		/// Each entry pairs a button label (Item1) with the game id (Item2) that its button
		/// navigates to.
		/// </summary>
		private List<(string, long)> _freeCheatsGamesList = [];
		private List<NotificationDto> _notifications = [];

		/// <summary>
		/// Null until the profile is loaded after first render; rendering checks this field to
		/// decide whether to draw anything beyond the outer div.
		/// </summary>
		private string _selectedSkin;
		/// <summary>
		/// Set only when every survey condition in OnAfterRenderAsync holds; its presence drives
		/// both the survey tile and OpenSurvey.
		/// </summary>
		private SurveySyncDto _surveySchema;

		#endregion

		#region Service Injections

		[Inject]
		private IStringLocalizer _localizer { get; init; }

		[Inject]
		private IGameClientService _gameService { get; init; }

		[Inject]
		private UserProfileStorageService _profileService { get; init; }

		[Inject]
		private SyncDataService _dataService { get; init; }

		[Inject]
		private CytavanClientAuthenticationStateProvider _authProvider { get; init; }

		[Inject]
		private ClientTourService _clientTourService { get; init; }

		[Inject]
		private ILogger<HomeBTest> _logger { get; init; }

		[Inject]
		private Microsoft.JSInterop.IJSRuntime _jsRuntime { get; init; }

		[Inject]
		private IPaymentService _paymentService { get; init; }

		[Inject]
		private CytavanApiUserClient _apiUserClient { get; init; }

		[Inject]
		private NavigationManager _navigationManager { get; init; }

		[CascadingParameter(Name = "Layout")]
		private MainLayout _layout { get; init; }
		#endregion

		#region Cascading Values

		[CascadingParameter(Name = "CurrentUser")]
		public UserDto CurrentUser { get; set; }

		#endregion

		#region Propertiess
		/// <summary>
		/// Both this property and _voucherAvailable read CurrentUser directly, so they are
		/// evaluated on every render that draws the right panel.
		/// </summary>
		private bool _emailNotConfirmed => !CurrentUser.EmailConfirmed;
		private bool _surveyAvailable => _surveySchema is not null;
		/// <summary>
		/// True only when at least one voucher has a non-blank code and an end date;
		/// NotificationsUpdated uses the same test before marking the voucher notification as seen.
		/// </summary>
		private bool _voucherAvailable => CurrentUser.Vouchers?.Any(v => !string.IsNullOrWhiteSpace(v.Code) && v.EndDate.HasValue) is true;
		#endregion

		#region Lifecycle Methods

		/// <summary>
		/// Removes the two handlers added in OnInitializedAsync, so the layout and auth provider
		/// stop calling into this component after it is gone.
		/// </summary>
		public void Dispose()
		{
			_authProvider.OnUserUpdated -= AuthProvider_OnUserUpdated;
			_layout.NotificationsUpdated -= NotificationsUpdated;

			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Subscribes first so that notification or user updates raised while the awaited game
		/// requests run are not missed.
		/// </summary>
		protected override async Task OnInitializedAsync()
		{
			_layout.NotificationsUpdated += NotificationsUpdated;
			_authProvider.OnUserUpdated += AuthProvider_OnUserUpdated;

			// One carousel holds slides × games per slide; for example, 3 slides of 4 games give
			// 12 tiles.
			int carouselGamesCount = HomeConstants.HomeGameSlidesBTest * HomeConstants.HomeGameCountPerSlideBTest;

			_myGames = await _gameService.GetLastPlayedGamesAsync();
			_freeCheatsGamesList = await _gameService.GetFreeCheatsGamesAsync();
			// Padding example with 12 slots and 5 played games: installed games not already in the
			// list are shuffled, and 7 of them are appended.
			if (_myGames.Count < carouselGamesCount)
			{
				List<GameTileClientDto> allGames = await _gameService.GetInstalledGamesAsync();
				// Matches by Id so that no game appears twice in the carousel.
				List<GameTileClientDto> additionalGames = allGames.Where(additional => !_myGames.Any(alreadyThere => alreadyThere.Id == additional.Id)).ToList();
				Random rng = new Random();
				// Sorting by a fresh random key per element shuffles the list, so the padding
				// differs between visits.
				additionalGames = additionalGames.OrderBy(_ => rng.Next()).ToList();
				_myGames.AddRange(additionalGames.Take(carouselGamesCount - _myGames.Count));
			}
			else if (_myGames.Count > carouselGamesCount)
			{
				_myGames = _myGames.Take(carouselGamesCount).ToList();
			}


			// Reached when there are neither played nor installed games; random free games then
			// fill the carousel instead.
			if (_myGames.Count == 0)
			{
				_myGames = await _gameService.GetRandomOrderFreeGamesAsync(carouselGamesCount);

			}

			// Featured games are fetched independently of the played list, so the same game can
			// appear in both carousels.
			_topGames = await _gameService.GetHomeGamesAsync(carouselGamesCount);
		}

		/// <summary>
		/// Profile-dependent state is loaded here rather than in OnInitializedAsync, and
		/// StateHasChanged then triggers the render that shows the full page.
		/// </summary>
		protected override async Task OnAfterRenderAsync(bool firstRender)
		{
			await base.OnAfterRenderAsync(firstRender);
			if (firstRender)
			{
				// reset: true is passed to the profile load on this first-render call, whereas
				// NotificationsUpdated calls LoadAsync without arguments.
				UserProfile userProfile = await _profileService.LoadAsync(reset: true);
				_selectedSkin = userProfile.AppSettings.SkinInternalName;

				LocalDb Local = await _dataService.LoadAsync(true);

				// A survey is offered only when surveys exist locally, neither survey id is marked
				// completed, the skin is not archived, enough days have passed since the last
				// client reset, and the user has a group for the home page A/B test.
				if (Local.Data?.Surveys is not null
					&& Local.Data.Surveys.Count > 0
					&& !userProfile.CompletedSurveys.Contains(SurveyConstants.NewUsersSurveyId)
					&& !userProfile.CompletedSurveys.Contains(SurveyConstants.ExistingUsersSurveyId)
					&& !ApplicationSettingsConstants.ArchivedSkins.Contains(userProfile.AppSettings.SkinInternalName)
					&& userProfile.LastClientResetTime.AddDays(SurveyConstants.FirstDisplayAfterDays).Date <= DateTime.UtcNow
					&& CurrentUser?.AbTests is not null
					&& CurrentUser.AbTests.TryGetValue(AbTestConstants.HomePageTestId, out string? abTestGroup)
					&& abTestGroup is not null
					)
				{
					// Equal first-login and last-reset times mean the client has never been reset,
					// so the new-user survey is chosen; otherwise the existing-user survey is
					// chosen. Either lookup yields null if that id is missing.
					if (userProfile.FirstClientLogin == userProfile.LastClientResetTime)
					{
						_surveySchema = Local.Data.Surveys.FirstOrDefault(s => s.Id == SurveyConstants.NewUsersSurveyId);
					}
					else
					{
						_surveySchema = Local.Data.Surveys.FirstOrDefault(s => s.Id == SurveyConstants.ExistingUsersSurveyId);
					}
				}

				// Called directly so notifications are shown on the first load even if the layout
				// raised no event yet.
				NotificationsUpdated(this, EventArgs.Empty);
				await _profileService.SaveAsync(userProfile);
				StateHasChanged();
			}

			// Runs after every render, not only the first, so the tour step is reapplied whenever
			// the page redraws.
			if (_clientTourService.IsUserOnTour)
			{
				await _clientTourService.SetClientTourStepAsync(_jsRuntime);
			}

			// Also awaited after every render; its result is discarded here.
			await _paymentService.GetSkinsPricingOverviewAsync();
		}

		#endregion

		#region CascadingValue Update Methods

		/// <summary>
		/// Only stores the new user; no re-render is requested from here, so the change shows on
		/// the next render.
		/// </summary>
		private void AuthProvider_OnUserUpdated(object source, UserDto user)
		{
			CurrentUser = user;
		}

		#endregion

		#region EventHandlers

		/// <summary>
		/// Reads the current list from the layout, records each notification id as seen in the
		/// profile, and sorts sticky ones first, then newest first, before saving.
		/// </summary>
		private async void NotificationsUpdated(object sender, EventArgs e)
		{
			_notifications = _layout.GetNotifications();
			// With no notifications, the profile is neither loaded nor saved, and the list is left
			// empty for rendering.
			if (_notifications.Count > 0)
			{
				UserProfile userProfile = await _profileService.LoadAsync();
				foreach (NotificationDto notification in _notifications)
				{
					if (!userProfile.NotificationsSeen.Contains(notification.Id))
					{
						userProfile.NotificationsSeen.Add(notification.Id);
					}
				}

				// The voucher notification id is recorded as seen whenever a usable voucher
				// exists, as long as at least one other notification is present.
				if (CurrentUser?.Vouchers?.Any(v => !string.IsNullOrWhiteSpace(v.Code) && v.EndDate.HasValue) == true && !userProfile.NotificationsSeen.Contains(NotificationConstants.RuntimeVoucherNotificationId))
				{
					userProfile.NotificationsSeen.Add(NotificationConstants.RuntimeVoucherNotificationId);
				}

				// IsSticky true sorts before false; within each group, later dates come first.
				_notifications = _notifications.OrderByDescending(n => n.IsSticky).ThenByDescending(n => n.Date).ToList();
				await _profileService.SaveAsync(userProfile);
			}

			// Marshals the re-render through InvokeAsync because this handler can be raised by the
			// layout rather than by this component's own event pipeline.
			await InvokeAsync(StateHasChanged);
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Returns one slide of games; for any page after the first that would be short, it returns
		/// the last full slide's worth of games instead.
		/// </summary>
		private static List<GameTileClientDto> GetGamesToDisplay(int pageNumber, List<GameTileClientDto> gamesList)
		{
			// Counts how many games the requested page would hold if sliced normally.
			int gamesCount = gamesList.Skip(pageNumber * HomeConstants.HomeGameCountPerSlideBTest).Take(HomeConstants.HomeGameCountPerSlideBTest).Count();

			// Example with 4 per slide and 10 games: page 2 would hold only games 8 and 9, so
			// TakeLast(4) returns games 6 to 9, which repeats 6 and 7 from page 1 but keeps the
			// slide full. Page 0 is never replaced.
			return pageNumber != 0 && gamesCount < HomeConstants.HomeGameCountPerSlideBTest
				? gamesList.TakeLast(HomeConstants.HomeGameCountPerSlideBTest).ToList()
				: gamesList.Skip(pageNumber * HomeConstants.HomeGameCountPerSlideBTest).Take(HomeConstants.HomeGameCountPerSlideBTest).ToList();
		}

		/// <summary>
		/// Hands the chosen survey id to the layout, which owns the survey overlay.
		/// </summary>
		private async Task OpenSurvey()
		{
			if (_surveySchema is not null)
			{
				await _layout.OpenStartSurveyOverlayForSurvey(_surveySchema.Id);
			}
		}

		private async Task OpenVerifyEmailReminderOverlay()
		{
			await _verifyEmailReminderOverlay.OpenAsync();
		}

		/// <summary>
		/// Passed to VerifyEmailOverlay as its TriggerVerificationEmail parameter: it resends the
		/// email, closes the reminder, then opens the success overlay.
		/// </summary>
		private async Task TriggerVerificationEmail()
		{
			if(_verifyEmailReminderOverlay is not null)
			{
				await _apiUserClient.ResendVerificationEmailAsync();
				await _verifyEmailReminderOverlay.CloseAsync();
				await _emailVerifyOverlaySuccess.OpenAsync();
			}
		}

		private async Task OnTruspilotClick()
		{
			if(_rateUsOnTrustpilotOverlay is not null)
			{
				await _rateUsOnTrustpilotOverlay.OpenAsync();
			}
		}

		private void GoToPremiumTab()
		{
			//open the settings page with the tab parameter premium
			_navigationManager.NavigateTo("/settings?tab=premium", forceLoad: false, replace: false);
		}

		/// <summary>
		/// Records an analytics event through MatomoProviderJs before navigating, so the click is
		/// tracked before the page changes.
		/// </summary>
		private async Task FreeBannerClicked(long gameId)
		{
			await MatomoProviderJs.TrackEvent(_jsRuntime, MatomoEventConstants.EventCategoryGeneral, MatomoEventConstants.EventActionClickFreeGameBanner);

			_navigationManager.NavigateTo($"/game-details/{gameId}");
		}

		#endregion

		#region Rendering

		/// <summary>
		/// Sequence numbers are fixed per position in the code so that the diff matches frames
		/// between renders; the helper methods use their own fixed ranges.
		/// </summary>
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "d-flex flex-column home-container");
			builder.AddAttribute(2, CssScope);

			// The skin is set only after the profile load in OnAfterRenderAsync, so the initial
			// render contains just the empty container.
			if (_selectedSkin is not null)
			{
				builder.OpenElement(3, "div");
				builder.AddAttribute(4, "class", "left-side " + _selectedSkin);
				builder.AddAttribute(5, CssScope);

				// Chooses the header component by the skin's internal name; any unrecognised name
				// falls back to the default header.
				if (_selectedSkin == ApplicationSettingsConstants.GoldenDragonSkinInternalName)
				{
					builder.OpenComponent<HomeBGoldenDragon>(6);
					builder.CloseComponent();
				}
				else if (_selectedSkin == ApplicationSettingsConstants.WakeUpSamuraiSkinInternalName)
				{
					builder.OpenComponent<HomeWakeUpSamurai>(7);
					builder.CloseComponent();
				}
				else if (_selectedSkin == ApplicationSettingsConstants.Holiday2024SkinInternalName)
				{
					builder.OpenComponent<HomeHoliday2024>(8);
					builder.CloseComponent();
				}
				else
				{
					builder.OpenComponent<HomeBDefault>(9);
					builder.CloseComponent();
				}

				builder.OpenElement(10, "div");
				builder.AddAttribute(11, "class", "game-carousels");
				builder.AddAttribute(12, CssScope);

				// Each carousel is drawn only when its list has games, so an empty list leaves no
				// header or empty carousel.
				if (_myGames.Count > 0)
				{
					RenderGameCarousel(builder, _myGames, "client_home_b_test_carousel_my_games_txt", "/favorites/installed-games", "carousel-favorites-icon", "client_home_b_test_game_carousel_installed_games_txt");
				}

				if (_topGames.Count > 0)
				{
					RenderGameCarousel(builder, _topGames, "general_featured_games_lbl", "/game-explore", "carousel-explore-icon", "explore_games_header1");
				}

				builder.CloseElement();
				builder.CloseElement();

				// Literal whitespace between sibling elements, which matches the spacing the
				// markup would produce between them.
				builder.AddMarkupContent(107, "\r\n\t\t");
				builder.OpenElement(108, "div");
				builder.AddAttribute(109, "class", "right-side");
				builder.AddAttribute(110, CssScope);

				builder.OpenElement(111, "div");
				builder.AddAttribute(112, "class", "content-container");
				builder.AddAttribute(113, CssScope);

				builder.OpenElement(114, "div");
				builder.AddAttribute(115, "class", "top-container");
				builder.AddAttribute(116, CssScope);

				builder.OpenComponent<CytavanButton>(117);
				builder.AddComponentParameter(118, "Variant", Variant.Filled);
				builder.AddComponentParameter(119, "Color", Color.Primary);
				builder.AddComponentParameter(120, "IconClass", "game-requests-drawer-icon");
				builder.AddComponentParameter(121, "IsClient", true);
				builder.AddComponentParameter(122, "Class", "drawer-open-button home-menu-requests-el");
				builder.AddComponentParameter(123, "Padding", "0 20px");
				builder.AddComponentParameter(124, "Text", _localizer["game_requests_button"].Value);
				builder.AddComponentParameter(125, "TextColor", "var(--primary-btn-color)");
				builder.AddComponentParameter(126, "Href", "/game-requests");
				builder.AddComponentParameter(127, "DivStyle", "width:100%;");
				builder.AddComponentParameter(128, "FullWidth", true);
				builder.AddComponentParameter(129, "Width", "100%");
				builder.CloseComponent();

				// Tiles appear in the order survey, unconfirmed email, voucher, and each one
				// depends on its own condition.
				if (_surveyAvailable)
				{
					RenderInfoTile(builder, "img-and-txt-wrapper", EventCallback.Factory.Create<MouseEventArgs>(this, OpenSurvey), "./images/icons/home/surveys-icon.webp?v=1", "surveys_section_text");
				}

				if (_emailNotConfirmed)
				{
					RenderInfoTile(builder, "img-and-txt-wrapper", EventCallback.Factory.Create<MouseEventArgs>(this, OpenVerifyEmailReminderOverlay), "./images/icons/multipurpose/warning-icon.webp?v=1", "confirmemail_header");
				}

				if (_voucherAvailable)
				{
					// The extra "heartbeat" class is added only to the voucher tile; clicking it
					// opens the premium tab of the settings page.
					RenderInfoTile(builder, "img-and-txt-wrapper heartbeat", EventCallback.Factory.Create<MouseEventArgs>(this, GoToPremiumTab), "./images/icons/multipurpose/gift-icon.webp?v=1", "unused_voucher_available_header");
				}

				builder.OpenElement(211, "div");
				builder.AddAttribute(212, "class", "notifications-wrapper");
				builder.AddAttribute(213, CssScope);
				builder.OpenElement(214, "div");
				builder.AddAttribute(215, "class", "notification-group");
				builder.AddAttribute(216, CssScope);
				// Uses the order set by NotificationsUpdated, so sticky notifications appear
				// first.
				foreach (NotificationDto notification in _notifications)
				{
					builder.OpenComponent<NotificationItem>(217);
					builder.AddComponentParameter(218, "Notification", notification);
					builder.CloseComponent();
				}
				builder.CloseElement();
				builder.CloseElement();

				// One tooltip-wrapped button is rendered per free-cheats entry, labelled with
				// Item1.
				foreach ((string, long) freeGame in _freeCheatsGamesList)
				{
					builder.OpenComponent<MudTooltip>(219);
					builder.AddComponentParameter(220, "Placement", Placement.Bottom);
					builder.AddComponentParameter(221, "RootClass", "mudtooltip-button");
					builder.AddComponentParameter(222, "Inline", false);
					builder.AddComponentParameter(223, "Class", "main-menu-tooltip");
					builder.AddAttribute(224, "ChildContent", (RenderFragment)(button =>
					{
						button.OpenComponent<CytavanButton>(225);
						button.AddComponentParameter(226, "Variant", Variant.Filled);
						button.AddComponentParameter(227, "Color", Color.Secondary);
						button.AddComponentParameter(228, "IconClass", "pricing-crown-icon");
						button.AddComponentParameter(229, "IsClient", true);
						button.AddComponentParameter(230, "Class", "drawer-open-button");
						button.AddComponentParameter(231, "Padding", "0 12px");
						button.AddComponentParameter(232, "Text", freeGame.Item1);
						button.AddComponentParameter(233, "TextColor", "var(--premium-btn-color)");
						button.AddComponentParameter(234, "DivStyle", "width:100%;");
						button.AddComponentParameter(235, "FullWidth", true);
						button.AddComponentParameter(236, "Width", "100%");
						// Each foreach iteration has its own freeGame variable, so every button's
						// callback navigates to its own game id.
						button.AddComponentParameter(237, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => FreeBannerClicked(freeGame.Item2)));
						button.CloseComponent();
					}));
					builder.AddAttribute(238, "TooltipContent", (RenderFragment)(tooltip =>
					{
						tooltip.OpenComponent<CytavanPlainText>(239);
						tooltip.AddComponentParameter(240, "Style", "color: var(--tooltip-font-color);");
						tooltip.AddAttribute(241, "ChildContent", (RenderFragment)(text => text.AddContent(242, _localizer["free_cheats_tooltip_txt"].Value)));
						tooltip.CloseComponent();
					}));
					builder.CloseComponent();
				}

				builder.CloseElement();

				// Starts the bottom block, which holds the achievements link and the row of social
				// links.
				builder.AddMarkupContent(243, "\r\n\t\t\t\t");
				builder.OpenElement(244, "div");
				builder.AddAttribute(245, "class", "bottom-container");
				builder.AddAttribute(246, CssScope);

				builder.OpenElement(247, "div");
				builder.AddAttribute(248, "class", "achievements");
				builder.AddAttribute(249, CssScope);
				builder.OpenComponent<MudLink>(250);
				builder.AddComponentParameter(251, "Class", "achievements__container");
				builder.AddComponentParameter(252, "Href", "/achievements");
				builder.AddComponentParameter(253, "Style", "text-decoration: none !important;");
				builder.AddAttribute(254, "ChildContent", (RenderFragment)RenderAchievements);
				builder.CloseComponent();
				builder.CloseElement();

				builder.AddMarkupContent(289, "\r\n\t\t\t\t\t");
				builder.OpenElement(290, "div");
				builder.AddAttribute(291, "class", "social-icons");
				builder.AddAttribute(292, CssScope);
				// Some social anchors are emitted as raw markup with the scope attribute inlined,
				// while the one whose address comes from the localizer is built as an element.
				builder.AddMarkupContent(293, $"<a class=\"icon-a youtube\" aria-label=\"Youtube\" href=\"https://www.youtube.com/channel/EXAMPLE_CHANNEL\" target=\"_blank\" rel=\"noreferrer\" {CssScope}></a>\r\n\t\t\t\t\t\t");
				builder.OpenElement(294, "a");
				builder.AddAttribute(295, "class", "icon-a tiktok");
				builder.AddAttribute(296, "aria-label", "TikTok");
				builder.AddAttribute(297, "href", _localizer["footer_tiktok_link"].Value);
				builder.AddAttribute(298, "target", "_blank");
				builder.AddAttribute(299, "rel", "noreferrer");
				builder.AddAttribute(300, CssScope);
				builder.CloseElement();
				builder.AddMarkupContent(301, $"\r\n\t\t\t\t\t\t<a class=\"icon-a discord\" aria-label=\"Discord\" href=\"https://discordapp.com/invite/EXAMPLE_INVITE\" target=\"_blank\" rel=\"noreferrer\" {CssScope}></a>\r\n\t\t\t\t\t\t<a class=\"icon-a instagram\" aria-label=\"Instagram\" href=\"https://www.instagram.com/example_app/\" target=\"_blank\" rel=\"noreferrer\" {CssScope}></a>\r\n\t\t\t\t\t\t");
				builder.OpenElement(302, "a");
				builder.AddAttribute(303, "class", "icon-a trustpilot trustpilot-pointer");
				builder.AddAttribute(304, "aria-label", "Trustpilot");
				// This anchor has no href; its click opens the rating overlay through
				// OnTruspilotClick.
				builder.AddAttribute(305, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnTruspilotClick));
				builder.AddAttribute(306, CssScope);
				builder.CloseElement();
				builder.CloseElement();

				builder.CloseElement();
				builder.CloseElement();
				builder.CloseElement();

				builder.AddMarkupContent(307, "\r\n\t\t");
				builder.OpenComponent<RateUsOnTrustpilotOverlay>(308);
				// The reference capture assigns the overlay instance to a field so that click
				// handlers can open it later; the same pattern is used for the two email overlays.
				builder.AddComponentReferenceCapture(309, reference => _rateUsOnTrustpilotOverlay = (RateUsOnTrustpilotOverlay)reference);
				builder.CloseComponent();

				builder.OpenComponent<VerifyEmailOverlay>(310);
				// Passed as a plain Func<Task>, so the overlay calls back into this component to
				// do the resend and swap overlays.
				builder.AddComponentParameter(311, "TriggerVerificationEmail", (Func<Task>)TriggerVerificationEmail);
				builder.AddComponentReferenceCapture(312, reference => _verifyEmailReminderOverlay = (VerifyEmailOverlay)reference);
				builder.CloseComponent();

				builder.OpenComponent<VerifyEmailSuccessOverlay>(313);
				builder.AddComponentReferenceCapture(314, reference => _emailVerifyOverlaySuccess = (VerifyEmailSuccessOverlay)reference);
				builder.CloseComponent();
			}

			builder.CloseElement();
		}

		/// <summary>
		/// Draws one titled carousel with a header link; all games are split into slides through
		/// GetGamesToDisplay.
		/// </summary>
		private void RenderGameCarousel(RenderTreeBuilder builder, List<GameTileClientDto> games, string headerKey, string linkHref, string linkIconClass, string linkTextKey)
		{
			// Ceiling division that never yields zero pages: with 4 per slide, 10 games give 9 / 4
			// + 1 = 3 pages, and 0 games give 1 page.
			int pageCount = Math.Max(games.Count - 1, 0) / HomeConstants.HomeGameCountPerSlideBTest + 1;

			builder.OpenElement(13, "div");
			builder.AddAttribute(14, "style", "width:100%;");
			builder.AddAttribute(15, "class", "game-carousel");
			builder.AddAttribute(16, CssScope);

			builder.OpenElement(17, "div");
			builder.AddAttribute(18, "class", "d-flex justify-space-between align-center game-carousel-header-line");
			builder.AddAttribute(19, CssScope);

			builder.OpenElement(20, "div");
			builder.AddAttribute(21, "class", "d-flex align-center");
			builder.AddAttribute(22, CssScope);
			builder.OpenComponent<CytavanPlainText>(23);
			builder.AddComponentParameter(24, "Class", "game-carousel__header");
			builder.AddComponentParameter(25, "Typo", Typo.inherit);
			builder.AddComponentParameter(26, "Style", "font-weight:bold;");
			builder.AddAttribute(27, "ChildContent", (RenderFragment)(header => header.AddContent(28, _localizer[headerKey].Value)));
			builder.CloseComponent();
			builder.CloseElement();

			builder.AddMarkupContent(29, "\r\n\t\t\t\t\t\t\t");
			builder.OpenComponent<NavLink>(30);
			builder.AddComponentParameter(31, "href", linkHref);
			builder.AddComponentParameter(32, "class", "d-flex align-center carousel-explore-icon-description");
			builder.AddComponentParameter(33, "style", "text-decoration:underline;");
			builder.AddAttribute(34, "ChildContent", (RenderFragment)(link =>
			{
				link.AddMarkupContent(35, $"<div class=\"{linkIconClass} carousel-icon mr-1\" {CssScope}></div>\r\n\t\t\t\t\t\t\t\t");
				link.OpenComponent<CytavanPlainText>(36);
				link.AddComponentParameter(37, "Typo", Typo.inherit);
				link.AddAttribute(38, "ChildContent", (RenderFragment)(text => text.AddContent(39, _localizer[linkTextKey].Value)));
				link.CloseComponent();
			}));
			builder.CloseComponent();
			builder.CloseElement();

			builder.AddMarkupContent(40, "\r\n\t\t\t\t\t\t");
			builder.OpenComponent<MudCarousel<object>>(41);
			builder.AddComponentParameter(42, "Class", "client-home-carousel mud-width-full");
			// Arrows appear only when the games do not fit on one slide; swiping and auto-cycling
			// are turned off, so the arrows are the only way to page.
			builder.AddComponentParameter(43, "ShowArrows", games.Count > HomeConstants.HomeGameCountPerSlideBTest);
			builder.AddComponentParameter(44, "ShowBullets", false);
			builder.AddComponentParameter(45, "AutoCycle", false);
			builder.AddComponentParameter(46, "EnableSwipeGesture", false);
			builder.AddAttribute(47, "PreviousButtonTemplate", (RenderFragment)(arrow => arrow.AddMarkupContent(48, $"<div class=\"arrow-wrapper\" {CssScope}><div class=\"client-home-carousel-back-arrow-icon\" {CssScope}></div></div>")));
			builder.AddAttribute(49, "NextButtonTemplate", (RenderFragment)(arrow => arrow.AddMarkupContent(50, $"<div class=\"arrow-wrapper\" {CssScope}><div class=\"client-home-carousel-forward-arrow-icon\" {CssScope}></div></div>")));
			builder.AddAttribute(51, "ChildContent", (RenderFragment)(slides =>
			{
				// pageNo is a fresh variable per iteration, so each slide's deferred content
				// fragment uses its own page index when it runs.
				foreach (int pageNo in Enumerable.Range(0, pageCount))
				{
					slides.OpenComponent<MudCarouselItem>(52);
					slides.AddComponentParameter(53, "Transition", Transition.Slide);
					slides.AddAttribute(54, "ChildContent", (RenderFragment)(slide =>
					{
						slide.OpenElement(55, "div");
						slide.AddAttribute(56, "class", "carousel-slide-container");
						slide.AddAttribute(57, CssScope);
						// Slicing happens when the slide fragment renders, using the list passed
						// in by the caller.
						foreach (GameTileClientDto game in GetGamesToDisplay(pageNo, games))
						{
							slide.OpenComponent<CytavanGameCardClient>(58);
							slide.AddComponentParameter(59, "Game", game);
							slide.CloseComponent();
						}
						slide.CloseElement();
					}));
					slides.CloseComponent();
				}
			}));
			builder.CloseComponent();

			builder.CloseElement();
		}

		/// <summary>
		/// Draws one clickable tile with a 40×40 icon and a localized header; the click handler
		/// sits on the inner content div, not on the outer wrapper.
		/// </summary>
		private void RenderInfoTile(RenderTreeBuilder builder, string wrapperClass, EventCallback<MouseEventArgs> onClick, string iconSource, string textKey)
		{
			builder.OpenElement(130, "div");
			builder.AddAttribute(131, "class", wrapperClass);
			builder.AddAttribute(132, CssScope);

			builder.OpenElement(133, "div");
			builder.AddAttribute(134, "class", "img-and-txt-wrapper-container");
			builder.AddAttribute(135, CssScope);

			builder.OpenElement(136, "div");
			builder.AddAttribute(137, "class", "img-and-txt-wrapper-container__content");
			// An EventCallback bound to this component, so after the handler runs, this component
			// re-renders.
			builder.AddAttribute(138, "onclick", onClick);
			builder.AddAttribute(139, CssScope);

			builder.OpenComponent<MudPaper>(140);
			builder.AddComponentParameter(141, "Class", "d-flex img-and-txt-wrapper-icon-wrapper open");
			builder.AddComponentParameter(142, "Elevation", 0);
			builder.AddAttribute(143, "ChildContent", (RenderFragment)(icon => icon.AddMarkupContent(144, $"<img src=\"{iconSource}\" width=\"40\" height=\"40\" {CssScope}>")));
			builder.CloseComponent();

			builder.AddMarkupContent(145, "\r\n\t\t\t\t\t\t\t\t\t");
			builder.OpenElement(146, "div");
			builder.AddAttribute(147, "class", "img-and-txt-wrapper-container__text-content");
			builder.AddAttribute(148, CssScope);
			builder.OpenComponent<CytavanPlainText>(149);
			builder.AddComponentParameter(150, "Class", "img-and-txt-wrapper-container__text-content__header");
			builder.AddAttribute(151, "ChildContent", (RenderFragment)(header =>
			{
				header.OpenComponent<CytavanPlainText>(152);
				header.AddComponentParameter(153, "Typo", Typo.inherit);
				header.AddComponentParameter(154, "Class", "txt-header");
				header.AddAttribute(155, "ChildContent", (RenderFragment)(text => text.AddContent(156, _localizer[textKey].Value)));
				header.CloseComponent();
			}));
			builder.CloseComponent();
			builder.CloseElement();

			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
		}

		/// <summary>
		/// Content of the achievements link: either the user's selected achievement icons with a
		/// count of the rest, or a trophy placeholder with a label.
		/// </summary>
		private void RenderAchievements(RenderTreeBuilder builder)
		{
			builder.OpenElement(255, "div");
			builder.AddAttribute(256, "class", "achievements__container__header");
			builder.AddAttribute(257, CssScope);
			builder.OpenElement(258, "div");
			builder.AddAttribute(259, "class", "achievements__container__header__icons");
			builder.AddAttribute(260, CssScope);

			// The null-conditional comparison is false when SelectedAchievements is null, so both
			// null and empty lists take the placeholder branch.
			if (CurrentUser.SelectedAchievements?.Count > 0)
			{
				foreach (SelectedAchievementDto achievement in CurrentUser.SelectedAchievements)
				{
					builder.OpenElement(261, "img");
					builder.AddAttribute(262, "src", achievement.IconUri);
					builder.AddAttribute(263, "width", "48");
					builder.AddAttribute(264, "height", "48");
					builder.AddAttribute(265, CssScope);
					builder.CloseElement();
				}

				builder.OpenComponent<CytavanPlainText>(266);
				builder.AddComponentParameter(267, "Typo", Typo.body2);
				builder.AddComponentParameter(268, "Class", "more-achievement-count-text");
				builder.AddAttribute(269, "ChildContent", (RenderFragment)(text =>
				{
					text.OpenElement(270, "b");
					text.AddAttribute(271, CssScope);
					// Shows how many achievements are not displayed: with 10 earned and 3
					// selected, it reads "+7".
					text.AddContent(272, $"+{CurrentUser.UserAchievementsCount - CurrentUser.SelectedAchievements.Count}");
					text.CloseElement();
				}));
				builder.CloseComponent();
			}
			else
			{
				// Placeholder used when no achievements are selected: a trophy image, a localized
				// upper-case label and an arrow icon.
				builder.OpenComponent<MudImage>(273);
				builder.AddComponentParameter(274, "Class", "mr-1");
				builder.AddComponentParameter(275, "Src", "images/icons/home/achievement-trophy.svg?v=1");
				builder.AddComponentParameter(276, "Width", (int?)32);
				builder.AddComponentParameter(277, "Height", (int?)32);
				builder.CloseComponent();

				builder.AddMarkupContent(278, "\r\n\t\t\t\t\t\t\t\t\t\t");
				builder.OpenElement(279, "div");
				builder.AddAttribute(280, "class", "your-achievements-container");
				builder.AddAttribute(281, CssScope);
				builder.OpenComponent<CytavanPlainText>(282);
				builder.AddComponentParameter(283, "Style", "white-space: nowrap; text-transform: uppercase;");
				builder.AddAttribute(284, "ChildContent", (RenderFragment)(text =>
				{
					text.OpenElement(285, "b");
					text.AddAttribute(286, CssScope);
					text.AddContent(287, _localizer["your_achievements_txt"].Value);
					text.CloseElement();
				}));
				builder.CloseComponent();
				builder.AddMarkupContent(288, $"\r\n\t\t\t\t\t\t\t\t\t\t\t<div class=\"ml-auto your-achievements-arrow-icon\" {CssScope}></div>");
				builder.CloseElement();
			}

			builder.CloseElement();
			builder.CloseElement();
		}

		#endregion
	}
}
