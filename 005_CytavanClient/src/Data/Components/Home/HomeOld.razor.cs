/*
 * Builds the home screen in code: two game carousels, a skin-specific header component, a
 * right-hand mini drawer and a set of overlays. OnInitializedAsync fills the carousel lists from
 * the game service. The first OnAfterRenderAsync loads the stored profile, which sets the skin
 * that gates all visible content. That same pass also runs the notification handler, which sorts
 * layout notifications into period groups and records seen ids in the profile. Handlers are
 * attached to the layout and the auth provider on init and detached in Dispose. The rendering
 * helpers below return RenderFragments that BuildRenderTree composes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;
using System.Net.Http;
using System.Security.Claims;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using BlazorMobileAppBridge;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cytavan.Client.Data.Components.Home.Skins;
using Cytavan.Client.Data.Components.Overlays;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Enums;
using Cytavan.Client.Data.Extensions;
using Cytavan.Client.Data.Matomo.Dtos;
using Cytavan.Client.Data.Objects;
using Cytavan.Client.Data.Skin_framework;
using Cytavan.Client.DependencyInjection;
using Cytavan.Client.Services;
using Cytavan.Client.Services.Authentication;
using Cytavan.Client.Services.Cache.Interfaces;
using Cytavan.Client.Services.Interfaces;
using Cytavan.Client.Shared;
using Cytavan.Client.Services.Packaging_and_updating;
using Cytavan.FrontendComponents.Components;
using Cytavan.FrontendComponents.Components.Overlays;
using Cytavan.Models;
using Cytavan.Models.Achievements;
using Cytavan.Models.Notifications;
using Cytavan.Models.Payment.Errors;
using Cytavan.Models.Requests;
using Cytavan.Models.User;
using Cytavan.Models.Vouchers;
using Microsoft.JSInterop;
using Cytavan.Shared.Api.Objects;
using Cytavan.Shared.Api.Objects.Payoneer.Pricing;
using Cytavan.Models.Constants;
using MudBlazor.Utilities;
using RouteAttribute = Microsoft.AspNetCore.Components.RouteAttribute;
using System.Reflection.Metadata;
using Cytavan.Client.Data.Matomo;
using Match = System.Text.RegularExpressions.Match;
using MudBlazor.Extensions;

namespace Cytavan.Client.Data.Components.Home
{
	public partial class HomeOld : ComponentBase, IDisposable
	{
		/// <summary>
		/// Overlay instances are filled by AddComponentReferenceCapture in BuildRenderTree. They
		/// stay null until a non-archived skin has been rendered, and TriggerVerificationEmail and
		/// the social link clicks call into them.
		/// </summary>
		private RateUsOnTrustpilotOverlay _rateUsOnTrustpilotOverlay;
		private VerifyEmailOverlay _verifyEmailReminderOverlay;
		private VerifyEmailSuccessOverlay _emailVerifyOverlaySuccess;

		/// <summary>
		/// Name and game id pairs loaded in OnInitializedAsync; FreeCheatsButton turns each pair
		/// into a button that opens that game's details page.
		/// </summary>
		private List<(string Name , long GameID)> _freeCheatsGamesList = new List<(string Name, long GameID)>();

		// the list of games to display
		private List<GameTileClientDto> _games = new List<GameTileClientDto>();

		// the bool that reflects if the drawer is open
		private bool _drawerOpen = false;

		// the number of new notifications that displays the "new" red icon in the draw
		private int _newNotifications = 0;

		/// <summary>
		/// True while unseen notifications have been counted since the drawer was last opened;
		/// ResetDrawer sets the counter back to zero.
		/// </summary>
		private bool _displayNotification => _newNotifications > 0;

		// Toggles the visibility of email verification warnings
		private bool _emailNotConfirmed => !CurrentUser.EmailConfirmed;

		/// <summary>
		/// Featured games for the second carousel, fetched independently of _games.
		/// </summary>
		private List<GameTileClientDto> _topGames = new List<GameTileClientDto>();
		/// <summary>
		/// Replaced wholesale with the layout's list on every NotificationsUpdated call.
		/// </summary>
		private List<NotificationDto> _notifications = new List<NotificationDto>();

		// Notification groups by period
		private readonly List<NotificationGroupModel> _notificationGroups = new();

		// The selected skin
		private string _selectedSkin;

		// Toggles the visibility of surveys
		private bool _surveyAvailable => _surveySchema != null;
		/// <summary>
		/// When this stays null, _surveyAvailable is false and OpenSurvey does nothing.
		/// </summary>
		private SurveySyncDto _surveySchema;

		/// <summary>
		/// True only if some voucher has a non-blank code and an end date; a null Vouchers list
		/// counts as false.
		/// </summary>
		private bool _voucherAvailable => CurrentUser.Vouchers?.Any(v => !string.IsNullOrWhiteSpace(v.Code) && v.EndDate != null) ?? false;

		[Inject]
		private IStringLocalizer _localizer { get; init; }

		[Inject]
		private IGameClientService _gameService { get; init; }

		[Inject]
		private UserProfileStorageService _profileService { get; init; }

		/// <summary>
		/// Raises OnUserUpdated, which replaces CurrentUser through AuthProvider_OnUserUpdated.
		/// </summary>
		[Inject]
		private CytavanClientAuthenticationStateProvider _authProvider { get; init; }

		[Inject]
		private ClientTourService _clientTourService { get; init; }

		[Inject]
		private ILogger<HomeOld> _logger { get; init; }

		[Inject]
		private IJSRuntime _jsRuntime { get; init; }

		[Inject]
		private IPaymentService _paymentService { get; init; }

		[Inject]
		CytavanApiUserClient _apiUserClient { get; init; }

		[Inject]
		private NavigationManager _navigationManager { get; init; }

		/// <summary>
		/// Source of the notification list and of the NotificationsUpdated event; it must be set
		/// before OnInitializedAsync subscribes to it.
		/// </summary>
		[CascadingParameter(Name = "Layout")]
		private MainLayout _layout { get; init; }
		
		// The signed in user
		[CascadingParameter(Name = "CurrentUser")]
		public UserDto CurrentUser { get; set; }

		/// <summary>
		/// Subscribes to the events first, then builds the first carousel list. That list holds at
		/// most HomeGameSlides times HomeGameCountPerSlide tiles: last played games come first, and
		/// random installed games fill any gap.
		/// </summary>
		protected override async Task OnInitializedAsync()
		{
			_layout.NotificationsUpdated += NotificationsUpdated;
			_authProvider.OnUserUpdated += AuthProvider_OnUserUpdated;

			// If the product were 12 and there were 5 last played games, up to 7 installed games
			// would be added.
			var carouselGamesCount = HomeConstants.HomeGameSlides * HomeConstants.HomeGameCountPerSlide;

			  // Last played games are loaded first so they keep the front positions of the
			  // carousel.
			  _games = await _gameService.GetLastPlayedGamesAsync();
			 _freeCheatsGamesList = await _gameService.GetFreeCheatsGamesAsync();

			// Installed games already in the list are filtered out by Id, so a tile never appears
			// twice.
			if (_games.Count < carouselGamesCount)
			{
				// we don't have enough games, get installed games and top it off
				var additionalGames =
					(await _gameService.GetInstalledGamesAsync())
					.Where(additional => !_games.Any(alreadyThere => alreadyThere.Id == additional.Id))
					.ToList();

				// Ordering by random keys shuffles the candidates, so the filler games can change
				// from one visit to the next.
				var rng = new Random();
				additionalGames = additionalGames.OrderBy(_ => rng.Next()).ToList();

				// If there are fewer candidates than free slots, Take returns all of them and the
				// list stays below capacity; with 5 played games and 3 new installed games the
				// result is 8.
				_games.AddRange(additionalGames.Take(carouselGamesCount - _games.Count));
			}
			else if (_games.Count > carouselGamesCount)
			{
				// Trimming keeps only the first, most recently played entries.
				_games = _games.Take(carouselGamesCount).ToList();
			}

			// if we have no games at all (e.g. new user), fetch some random free games
			if (_games.Count == 0)
			{
				// Reached only when both the last played and the installed lists are empty; the
				// random free games replace the list outright.
				_games = await _gameService.GetRandomOrderFreeGamesAsync(carouselGamesCount);
			}

			_topGames = await _gameService.GetHomeGamesAsync(carouselGamesCount);
		}
		   
		/// <summary>
		/// Runs after every render. The profile work is limited to the first one; the tour step and
		/// the pricing call run each time.
		/// </summary>
		protected override async Task OnAfterRenderAsync(bool firstRender)
		{
			await base.OnAfterRenderAsync(firstRender);

			// don't do this for every re-render, but only initially
			if (firstRender)
			{
				// The skin comes from the stored profile, which is only read here. The first
				// render therefore shows the empty outer div, and the StateHasChanged call below
				// renders the real content.
				var profile = await _profileService.LoadAsync(true);
				_selectedSkin = profile.AppSettings.SkinInternalName;

				// Hide client tour overlay if achievements are unlocked
				if (!profile.DontShowClientTour && CurrentUser.UnlockedAchievements?.Where(ua => ua.Id == AchievementConstants.FinishClientTourId).Any() == true)
				{
					profile.DontShowClientTour = true;
				}

				// Update notifications
				NotificationsUpdated(this, EventArgs.Empty);

				// Saves the DontShowClientTour change made above.
				await _profileService.SaveAsync(profile);
				
				// Needed because _selectedSkin was set after the first render; without it the home
				// content would not appear until some other render happened.
				StateHasChanged();
			}

			// Checked on every render, so each re-render during the tour re-applies the current
			// tour step through JS interop.
			if (_clientTourService.IsUserOnTour)
			{
				await _clientTourService.SetClientTourStepAsync(_jsRuntime);
			}

			await _paymentService.GetSkinsPricingOverviewAsync();
		}
		 
		/// <summary>
		/// Detaching both handlers keeps the layout and the auth provider from holding references
		/// to this component or calling into it after disposal.
		/// </summary>
		public void Dispose()
		{
			_authProvider.OnUserUpdated -= AuthProvider_OnUserUpdated;
			_layout.NotificationsUpdated -= NotificationsUpdated;
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Only swaps the cascaded user; no re-render is requested here, so the change shows at the
		/// next render.
		/// </summary>
		private void AuthProvider_OnUserUpdated(object source, UserDto user)
		{
			CurrentUser = user;
		}

		/// <summary>
		/// Event handler from the layout, also called once on first render. When the layout has
		/// notifications, it loads the profile and rebuilds the period groups. Each id not yet in
		/// NotificationsSeen is counted as new and then marked seen. The profile is saved at the
		/// end, so a notification is counted as new only once across sessions.
		/// </summary>
		private async void NotificationsUpdated(object sender, EventArgs e)
		{
			_notifications = _layout.GetNotifications();

			if (_notifications.Count > 0)
			{
				var profile = await _profileService.LoadAsync(true);

				// Rebuild the groups from the current notifications
				_notificationGroups.Clear();

				foreach (var notification in _notifications)
				{
					if (!profile.NotificationsSeen.Contains(notification.Id))
					{
						profile.NotificationsSeen.Add(notification.Id);
						// The counter only grows here; it goes back to zero only when the drawer
						// is opened in ResetDrawer.
						_newNotifications++;
					}

					// Add to group
					if (notification.IsSticky)
					{
						// If sticky, display it no matter what
						if (!_notificationGroups.Any(x => x.NotificationPeriod == NotificationPeriod.Sticky))
						{
							_notificationGroups.Add(new NotificationGroupModel { NotificationPeriod = NotificationPeriod.Sticky });
						}
						_notificationGroups.First(x => x.NotificationPeriod == NotificationPeriod.Sticky).Notifications.Add(notification);
					}
					else
					{
						
						// Age is measured against UtcNow. Under 1 day goes to Today, under 7 days
						// to ThisWeek, and anything older to ThisMonth, so a notification 3 days
						// old lands in ThisWeek and one 40 days old in ThisMonth. Groups are
						// created in the order their first notification appears, not in a fixed
						// period order.
						if ((DateTime.UtcNow - notification.Date).TotalDays < 1)
						{
							if (!_notificationGroups.Any(x => x.NotificationPeriod == NotificationPeriod.Today))
							{
								_notificationGroups.Add(new NotificationGroupModel { NotificationPeriod = NotificationPeriod.Today });
							}
							_notificationGroups.First(x => x.NotificationPeriod == NotificationPeriod.Today).Notifications.Add(notification);
						}
						else if ((DateTime.UtcNow - notification.Date).TotalDays < 7)
						{
							if (!_notificationGroups.Any(x => x.NotificationPeriod == NotificationPeriod.ThisWeek))
							{
								_notificationGroups.Add(new NotificationGroupModel { NotificationPeriod = NotificationPeriod.ThisWeek });
							}
							_notificationGroups.First(x => x.NotificationPeriod == NotificationPeriod.ThisWeek).Notifications.Add(notification);
						}
						else
						{
							if (!_notificationGroups.Any(x => x.NotificationPeriod == NotificationPeriod.ThisMonth))
							{
								_notificationGroups.Add(new NotificationGroupModel { NotificationPeriod = NotificationPeriod.ThisMonth });
							}
							_notificationGroups.First(x => x.NotificationPeriod == NotificationPeriod.ThisMonth).Notifications.Add(notification);
						}
					}
				}

				// Virtual notifications that should not be flagged as new
				if (_voucherAvailable && !profile.NotificationsSeen.Contains(NotificationConstants.RuntimeVoucherNotificationId))
				{
					profile.NotificationsSeen.Add(NotificationConstants.RuntimeVoucherNotificationId);
				}

				await _profileService.SaveAsync(profile);
			}
			
			// refresh state since notification availability may have changed
			await InvokeAsync(StateHasChanged);
		}

		// Returns the game tiles to be displayed on the current page
		private List<GameTileClientDto> GetGamesToDisplay(int pageNumber, List<GameTileClientDto> gamesList)
		{
			var gamesToDisplay = gamesList.Skip(pageNumber * HomeConstants.HomeGameCountPerSlide).Take(HomeConstants.HomeGameCountPerSlide).Count();
			List<GameTileClientDto> gamesToDisplaylist;
			if (pageNumber != 0 && gamesToDisplay < HomeConstants.HomeGameCountPerSlide )
			{
				gamesToDisplaylist = gamesList.TakeLast(HomeConstants.HomeGameCountPerSlide).ToList();
			}
			else
			{
				gamesToDisplaylist = gamesList.Skip(pageNumber * HomeConstants.HomeGameCountPerSlide).Take(HomeConstants.HomeGameCountPerSlide)
					.ToList();
			}
			return gamesToDisplaylist;
		}

		// Binding function for opening/closing the burger menu
		private void ResetDrawer(bool isOpen)
		{
			_drawerOpen = isOpen;

			if (isOpen)
			{
				_newNotifications = 0;
			}
		}

		private async Task OpenSurvey()
		{
			if (_surveySchema != null)
			{
				await _layout.OpenStartSurveyOverlayForSurvey(_surveySchema.Id);
			}
		}


		/// <summary>
		/// Resends the verification email, then swaps the reminder overlay for the success overlay.
		/// Both references are captured in BuildRenderTree, so this only works after a non-archived
		/// skin has rendered.
		/// </summary>
		private async Task TriggerVerificationEmail() 
		{
			await _apiUserClient.ResendVerificationEmailAsync();
			await _verifyEmailReminderOverlay.CloseAsync();
			await _emailVerifyOverlaySuccess.OpenAsync();
		}


		/// <summary>
		/// Handles free game banner clicks.
		/// </summary>
		private async Task FreeBannerClicked(long gameId) 
		{
			// The tracking call is awaited before navigating, so the event is sent before the page
			// changes.
			await MatomoProviderJs.TrackEvent(_jsRuntime, MatomoEventConstants.EventCategoryGeneral, MatomoEventConstants.EventActionClickFreeGameBanner);
			_navigationManager.NavigateTo($"/game-details/{gameId}");
		}

		void GoToPremiumTab() 
		{
			_navigationManager.NavigateTo($"/settings?tab=premium");
		}

		/// <summary>
		/// Sequence numbers are fixed literals, and each branch uses its own numbers, so Blazor's
		/// diff can match elements across renders. An archived skin renders only HomeArchived, so
		/// the drawer and overlays, and their captured references, are absent in that case.
		/// </summary>
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "d-flex flex-column home-container pr-14");

			// nothing is shown until the skin of the profile is known
			if (_selectedSkin != null)
			{
				if (ApplicationSettingsConstants.ArchivedSkins.Contains(_selectedSkin))
				{
					builder.OpenComponent<HomeArchived>(2);
					builder.CloseComponent();
				}
				else
				{
					builder.OpenElement(3, "div");
					builder.AddAttribute(4, "class", "home-content " + _selectedSkin);

					// The header component type is chosen at render time from the skin name by
					// GetSkinHomeType.
					builder.OpenComponent(5, GetSkinHomeType());
					builder.CloseComponent();

					builder.OpenElement(6, "div");
					builder.AddAttribute(7, "class", "games-carousel");
					// Each carousel is rendered only when its list has games, so GameCarousel
					// never receives an empty list from here.
					if (_games.Count > 0)
					{
						builder.AddContent(8, GameCarousel(_games, "game-carousel mb-2", "client_home_b_test_carousel_my_games_txt",
							"/favorites/installed-games", "carousel-favorites-icon", "client_home_b_test_game_carousel_installed_games_txt"));
					}
					if (_topGames.Count > 0)
					{
						builder.AddContent(9, GameCarousel(_topGames, "game-carousel", "general_featured_games_lbl",
							"/game-explore", "carousel-explore-icon", "explore_games_header1"));
					}
					builder.CloseElement();

					builder.CloseElement();

					builder.OpenComponent<MudDrawer>(10);
					builder.AddComponentParameter(11, "Variant", DrawerVariant.Mini);
					builder.AddComponentParameter(12, "OpenMiniOnHover", true);
					builder.AddComponentParameter(13, "Elevation", 0);
					builder.AddComponentParameter(14, "Anchor", Anchor.Right);
					builder.AddComponentParameter(15, "Fixed", false);
					builder.AddComponentParameter(16, "Style", "overflow-y: clip;");
					builder.AddComponentParameter(17, "Breakpoint", Breakpoint.Xxl);
					builder.AddComponentParameter(18, "Class", "home-drawer home-menu-el");
					builder.AddComponentParameter(19, "DisableOverlay", true);
					builder.AddComponentParameter(20, "Open", _drawerOpen);
					// Drawer open and close events flow back through ResetDrawer, which also
					// clears the notification badge count.
					builder.AddComponentParameter(21, "OpenChanged", EventCallback.Factory.Create<bool>(this, ResetDrawer));
					builder.AddComponentParameter(22, "ChildContent", (RenderFragment)BuildDrawerContent);
					builder.CloseComponent();

					builder.OpenComponent<RateUsOnTrustpilotOverlay>(23);
					// Captures the rendered overlay instance so the social link clicks can call
					// OpenAsync on it.
					builder.AddComponentReferenceCapture(24, overlay => _rateUsOnTrustpilotOverlay = (RateUsOnTrustpilotOverlay)overlay);
					builder.CloseComponent();

					builder.OpenComponent<VerifyEmailOverlay>(25);
					builder.AddComponentParameter(26, "TriggerVerificationEmail", (Func<Task>)TriggerVerificationEmail);
					builder.AddComponentReferenceCapture(27, overlay => _verifyEmailReminderOverlay = (VerifyEmailOverlay)overlay);
					builder.CloseComponent();

					builder.OpenComponent<VerifyEmailSuccessOverlay>(28);
					builder.AddComponentReferenceCapture(29, overlay => _emailVerifyOverlaySuccess = (VerifyEmailSuccessOverlay)overlay);
					builder.CloseComponent();
				}
			}

			builder.CloseElement();
		}

		// Returns the home header component of the selected skin
		private Type GetSkinHomeType()
		{
			if (_selectedSkin == ApplicationSettingsConstants.GoldenDragonSkinInternalName)
			{
				return typeof(HomeGoldenDragon);
			}
			if (_selectedSkin == ApplicationSettingsConstants.WakeUpSamuraiSkinInternalName)
			{
				return typeof(HomeWakeUpSamurai);
			}
			if (_selectedSkin == ApplicationSettingsConstants.Holiday2024SkinInternalName)
			{
				return typeof(HomeHoliday2024);
			}
			return typeof(HomeDefault);
		}

		// A titled carousel of game tiles with a link to the full list
		private RenderFragment GameCarousel(List<GameTileClientDto> gamesList, string cssClass, string headerKey, string linkHref, string linkIconClass, string linkTextKey) => builder =>
		{
			var pageCount = Math.Max(gamesList.Count - 1, 0) / HomeConstants.HomeGameCountPerSlide + 1;

			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "style", "width:100%;");
			builder.AddAttribute(2, "class", cssClass);

			builder.OpenElement(3, "div");
			builder.AddAttribute(4, "class", "d-flex justify-space-between align-center px-10 mb-4");
			builder.OpenElement(5, "div");
			builder.AddAttribute(6, "class", "d-flex align-center");
			builder.OpenComponent<CytavanPlainText>(7);
			builder.AddComponentParameter(8, "Class", "game-carousel__header");
			builder.AddComponentParameter(9, "Typo", Typo.inherit);
			builder.AddComponentParameter(10, "Style", "font-weight:bold;");
			builder.AddComponentParameter(11, "ChildContent", TextFragment(_localizer[headerKey]));
			builder.CloseComponent();
			builder.CloseElement();

			builder.OpenComponent<NavLink>(12);
			builder.AddComponentParameter(13, "href", linkHref);
			builder.AddComponentParameter(14, "class", "d-flex align-center carousel-explore-icon-description");
			builder.AddComponentParameter(15, "style", "text-decoration:underline;");
			builder.AddComponentParameter(16, "ChildContent", (RenderFragment)(linkBuilder =>
			{
				linkBuilder.AddMarkupContent(0, $"<div class=\"carousel-icon {linkIconClass} mr-1\"></div>");
				linkBuilder.OpenComponent<CytavanPlainText>(1);
				linkBuilder.AddComponentParameter(2, "Typo", Typo.inherit);
				linkBuilder.AddComponentParameter(3, "ChildContent", TextFragment(_localizer[linkTextKey]));
				linkBuilder.CloseComponent();
			}));
			builder.CloseComponent();
			builder.CloseElement();

			builder.OpenComponent<MudCarousel<object>>(17);
			builder.AddComponentParameter(18, "Class", "mud-width-full");
			builder.AddComponentParameter(19, "Style", "height: 12vw;");
			// Arrows use a literal threshold of 4 rather than HomeGameCountPerSlide, so a 4-game
			// list shows no arrows.
			builder.AddComponentParameter(20, "ShowArrows", gamesList.Count > 4);
			builder.AddComponentParameter(21, "ShowBullets", false);
			builder.AddComponentParameter(22, "AutoCycle", false);
			builder.AddComponentParameter(23, "EnableSwipeGesture", false);
			builder.AddComponentParameter(24, "PreviousButtonTemplate", Markup("<div class=\"client-home-carousel-back-arrow-icon\"></div>"));
			builder.AddComponentParameter(25, "NextButtonTemplate", Markup("<div class=\"client-home-carousel-forward-arrow-icon\"></div>"));
			// The slides are built by CarouselSlides, which pages the list through
			// GetGamesToDisplay.
			builder.AddComponentParameter(26, "ChildContent", CarouselSlides(gamesList, pageCount));
			builder.CloseComponent();

			builder.CloseElement();
		};

		// One carousel item per page of game tiles
		private RenderFragment CarouselSlides(List<GameTileClientDto> gamesList, int pageCount) => builder =>
		{
			for (var pageNo = 0; pageNo < pageCount; pageNo++)
			{
				var page = pageNo;

				builder.OpenComponent<MudCarouselItem>(0);
				builder.AddComponentParameter(1, "Transition", Transition.Slide);
				builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(slideBuilder =>
				{
					slideBuilder.OpenElement(0, "div");
					slideBuilder.AddAttribute(1, "class", "carousel-slide-container px-10");
					foreach (var game in GetGamesToDisplay(page, gamesList))
					{
						// Reusing sequence numbers inside the loop is allowed; Blazor matches
						// repeated loop content by position.
						slideBuilder.OpenComponent<CytavanGameCardClient>(2);
						slideBuilder.AddComponentParameter(3, "Game", game);
						slideBuilder.CloseComponent();
					}
					slideBuilder.CloseElement();
				}));
				builder.CloseComponent();
			}
		};

		// Header of a drawer section (surveys, email confirmation, vouchers)
		private RenderFragment DrawerSectionHeader(string textKey) => builder =>
		{
			builder.OpenComponent<CytavanPlainText>(0);
			builder.AddComponentParameter(1, "Typo", Typo.inherit);
			builder.AddComponentParameter(2, "Class", "txt-header");
			builder.AddComponentParameter(3, "ChildContent", TextFragment(_localizer[textKey]));
			builder.CloseComponent();
		};

		/// <summary>
		/// Builds raw img markup with equal width and height from the given source and size.
		/// </summary>
		private static RenderFragment DrawerIcon(string source, int size) =>
			Markup($"<img src=\"{source}\" width=\"{size}\" height=\"{size}\">");

		private void RenderFreeCheatsTooltip(RenderTreeBuilder builder)
		{
			builder.OpenComponent<CytavanPlainText>(0);
			builder.AddComponentParameter(1, "Style", "color: var(--tooltip-font-color);");
			builder.AddComponentParameter(2, "ChildContent", TextFragment(_localizer["free_cheats_tooltip_txt"]));
			builder.CloseComponent();
		}

		/// <summary>
		/// Each button's click lambda captures its own item, so it navigates to that game's GameID
		/// through FreeBannerClicked.
		/// </summary>
		private RenderFragment FreeCheatsButton((string Name, long GameID) item) => builder =>
		{
			builder.OpenComponent<CytavanButton>(0);
			builder.AddComponentParameter(1, "Variant", Variant.Filled);
			builder.AddComponentParameter(2, "Color", Color.Secondary);
			builder.AddComponentParameter(3, "IconClass", "pricing-crown-icon");
			builder.AddComponentParameter(4, "IsClient", true);
			builder.AddComponentParameter(5, "Class", "drawer-open-button");
			builder.AddComponentParameter(6, "Padding", "0 12px");
			builder.AddComponentParameter(7, "Text", item.Name);
			builder.AddComponentParameter(8, "TextColor", "var(--premium-btn-color)");
			builder.AddComponentParameter(9, "DivStyle", "width:100%;");
			builder.AddComponentParameter(10, "FullWidth", true);
			builder.AddComponentParameter(11, "Width", "100%");
			builder.AddComponentParameter(12, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => FreeBannerClicked(item.GameID)));
			builder.CloseComponent();
		};

		/// <summary>
		/// The enum name doubles as the localization key, so the Today period looks up the key
		/// "Today".
		/// </summary>
		private RenderFragment NotificationGroupHeader(NotificationGroupModel group) => builder =>
			BoldText(_localizer[group.NotificationPeriod.ToString()])(builder);

		/// <summary>
		/// Shows each selected achievement icon at 73 pixels, then a count of the rest: 10
		/// achievements with 3 selected shows "+7".
		/// </summary>
		private void RenderSelectedAchievements(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "achievement-frame-container-opened");

			foreach (var achievement in CurrentUser.SelectedAchievements)
			{
				builder.OpenElement(2, "div");
				builder.AddAttribute(3, "class", "achievement-frame-container-opened__frames");
				builder.OpenElement(4, "img");
				builder.AddAttribute(5, "src", achievement.IconUri);
				builder.AddAttribute(6, "width", "73");
				builder.AddAttribute(7, "height", "73");
				builder.CloseElement();
				builder.CloseElement();
			}

			builder.OpenComponent<CytavanPlainText>(8);
			builder.AddComponentParameter(9, "Typo", Typo.body2);
			builder.AddComponentParameter(10, "Class", "more-achievement-count-text");
			builder.AddComponentParameter(11, "ChildContent", BoldText($"+{CurrentUser.UserAchievementsCount - CurrentUser.SelectedAchievements.Count}"));
			builder.CloseComponent();

			builder.AddMarkupContent(12, "<div class=\"ml-auto selected-achievements-arrow-icon\"></div>");
			builder.CloseElement();
		}

		private void RenderYourAchievements(RenderTreeBuilder builder)
		{
			builder.OpenComponent<MudImage>(0);
			builder.AddComponentParameter(1, "Class", "mr-1");
			builder.AddComponentParameter(2, "Src", "images/icons/home/achievement-trophy.svg?v=1");
			builder.AddComponentParameter(3, "Width", (int?)50);
			builder.AddComponentParameter(4, "Height", (int?)50);
			builder.CloseComponent();

			builder.OpenElement(5, "div");
			builder.AddAttribute(6, "class", "your-achievements-container");
			builder.OpenComponent<CytavanPlainText>(7);
			builder.AddComponentParameter(8, "Style", "white-space: nowrap; text-transform: uppercase;");
			builder.AddComponentParameter(9, "ChildContent", BoldText(_localizer["your_achievements_txt"]));
			builder.CloseComponent();
			builder.AddMarkupContent(10, "<div class=\"ml-auto your-achievements-arrow-icon\"></div>");
			builder.CloseElement();
		}

		/// <summary>
		/// The first link takes its address from the localizer, while the next three are fixed
		/// markup. Both the rating icon and its text open the same rating overlay captured in
		/// BuildRenderTree.
		/// </summary>
		private void RenderSocialLinks(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "a");
			builder.AddAttribute(1, "class", "icon-a tiktok");
			builder.AddAttribute(2, "aria-label", "TikTok");
			builder.AddAttribute(3, "href", _localizer["footer_tiktok_link"].Value);
			builder.AddAttribute(4, "target", "_blank");
			builder.AddAttribute(5, "rel", "noreferrer");
			builder.CloseElement();

			builder.AddMarkupContent(6,
				"<a class=\"icon-a youtube\" aria-label=\"Youtube\" href=\"https://social.example/youtube\" target=\"_blank\" rel=\"noreferrer\"></a>" +
				"<a class=\"icon-a discord\" aria-label=\"Discord\" href=\"https://social.example/discord\" target=\"_blank\" rel=\"noreferrer\"></a>" +
				"<a class=\"icon-a instagram\" aria-label=\"Instagram\" href=\"https://social.example/instagram\" target=\"_blank\" rel=\"noreferrer\"></a>");

			builder.OpenElement(7, "a");
			builder.AddAttribute(8, "class", "icon-a trustpilot trustpilot-pointer");
			builder.AddAttribute(9, "aria-label", "Trustpilot");
			// An EventCallback passed as an onclick attribute makes the renderer wire a click
			// handler to this element.
			builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _rateUsOnTrustpilotOverlay.OpenAsync()));
			builder.CloseElement();

			builder.OpenElement(11, "a");
			builder.AddAttribute(12, "class", "trustpilot-pointer");
			builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _rateUsOnTrustpilotOverlay.OpenAsync()));
			builder.OpenComponent<CytavanPlainText>(14);
			builder.AddComponentParameter(15, "Class", "trustpilot-text");
			builder.AddComponentParameter(16, "ChildContent", TextFragment(_localizer["trustpilot_rate_us_flyout_txt"]));
			builder.CloseComponent();
			builder.CloseElement();

			builder.AddMarkupContent(17, "<div class=\"home-menu-socials-flyin-icon\"></div>");
		}

		private static void RenderNotificationsDrawerIcon(RenderTreeBuilder builder)
		{
			builder.OpenComponent<MudPaper>(0);
			builder.AddComponentParameter(1, "Class", "d-flex notifications-drawer-icon-wrapper home-menu-notifications-el");
			builder.AddComponentParameter(2, "Elevation", 0);
			builder.AddComponentParameter(3, "ChildContent", Markup("<div class=\"client-home-drawer-outlined-icon notifications-drawer-icon\"></div>"));
			builder.CloseComponent();
		}

		/// <summary>
		/// AddContent HTML-encodes the text, whereas Markup inserts its string as raw HTML; callers
		/// pick between them for that reason.
		/// </summary>
		private static RenderFragment TextFragment(string text) => builder => builder.AddContent(0, text);

		private static RenderFragment Markup(string markup) => builder => builder.AddMarkupContent(0, markup);

		private static RenderFragment BoldText(string text) => builder =>
		{
			builder.OpenElement(0, "b");
			builder.AddContent(1, text);
			builder.CloseElement();
		};
	}
}
