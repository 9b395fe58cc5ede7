/*
 * Wires the client's dependency-injection container in this order: mapping setup, UI libraries, a
 * localizer that tolerates missing resources, authentication, HTTP and API clients, validators,
 * storage services built from file names, and then the feature services. Most services are
 * singletons; four component-facing helpers are scoped, and HttpClient is transient. The
 * authentication provider is registered once as its concrete type and exposed as
 * AuthenticationStateProvider through a forwarding factory. ResourcelessStringLocalizer wraps the
 * framework localizer and only changes what listing all strings returns when no resources exist.
 */
using Blazored.LocalStorage;
using Blazored.Toast;
using FluentValidation;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Localization;
using MobileAppConnectivity;
using MudBlazor.Services;
using OverlayConnectivity;
using Cytavan.Client.Data.Objects;
using Cytavan.Client.Data.Objects.Account;
using Cytavan.Client.Data.Objects.ViewModel;
using Cytavan.Client.Extensions;
using Cytavan.Client.Helpers;
using Cytavan.Client.Services;
using Cytavan.Client.Services.Authentication;
using Cytavan.Client.Services.Interfaces;
using Cytavan.Client.Validators;
using Cytavan.Client.Data.Objects.ViewModel;
using TrainerLib;

namespace Cytavan.Client;

public static partial class MauiProgram
{
    /// <summary>
    /// Registers every service the client's pages, layouts and services inject; the Windows head (CreateMauiApp)
    /// and the stand-in host share it. The client is one user's desktop app, so its services are singletons:
    /// state such as the signed-in user, the tour and the storage caches outlives a reload of the page.
    /// </summary>
    public static IServiceCollection AddCytavanClientServices(this IServiceCollection services)
    {
        // Mapping setup runs as the container is built, before any service that maps objects can
        // be resolved.
        MapsterConfigs.RegisterMapping();

        services.AddMudServices();
        services.AddBlazoredLocalStorage();
        services.AddBlazoredToast();

        // No resource files: a localizer returns the key it is asked for.
        services.AddLocalization();
        // AddLocalization registers only the factory and the generic localizer. The plain
        // IStringLocalizer that components inject comes from here: it is created for MauiProgram's
        // type and wrapped so that listing all strings cannot throw on missing resources.
        services.AddSingleton<IStringLocalizer>(sp => new ResourcelessStringLocalizer(sp.GetRequiredService<IStringLocalizerFactory>().Create(typeof(MauiProgram))));

        services.AddAuthorizationCore();
        services.AddSingleton<CytavanClientAuthenticationStateProvider>();
        // This is a forwarding factory. Resolving AuthenticationStateProvider returns the same
        // singleton as the concrete type, so state changes the client raises reach the framework's
        // authentication state.
        services.AddSingleton<AuthenticationStateProvider>(sp => sp.GetRequiredService<CytavanClientAuthenticationStateProvider>());

        // A new client per use carries the application id known at that moment; they share one handler.
        services.AddTransient(_ => ClientHelpers.GetPooledHttpClient());
        services.AddCytavanApiClientServices();

        // Each model type gets one validator. A second registration for the same type would win
        // when a single validator is resolved, while resolving IEnumerable would return both.
        services.AddSingleton<IValidator<AccountDetailsEditModel>, AccountDetailsEditModelValidator>();
        services.AddSingleton<IValidator<AccountUsernameEditModel>, AccountUsernameEditModelValidator>();
        services.AddSingleton<IValidator<AccountPasswordEditModel>, AccountPasswordEditModelValidator>();
        services.AddSingleton<IValidator<AccountBillingInfoEditModel>, AccountBillingInfoEditModelValidator>();
        services.AddSingleton<IValidator<AchievementFrameEditModel>, AchievementFrameEditModelValidator>();
        services.AddSingleton<IValidator<PublicProfileEditModel>, PublicProfileEditModelValidator>();
        services.AddSingleton<IValidator<AccountPreferencesEditModel>, AccountPreferencesEditModelValidator>();
        services.AddSingleton<IValidator<PreferencesViewModel>, PreferencesViewModelValidator>();
        services.AddSingleton<IValidator<BillingInfoViewModel>, BillingInfoViewModelValidator>();
        services.AddSingleton<IValidator<VoucherRedemptionViewModel>, VoucherRedemptionViewModelValidator>();
        services.AddSingleton<IValidator<UserPersonalInfoViewModel>, UserPersonalInfoViewModelValidator>();
        services.AddSingleton<IValidator<ChangePasswordViewModel>, ChangePasswordViewModelValidator>();

        // Storage services are built by factories because they take a file name as well as
        // injected services. Their loggers come from GetService and may be null, while the profile
        // store's authentication provider is required.
        services.AddSingleton(sp => new SimpleStorageService<LocalAppSettings>("localappsettings.bin",
            sp.GetService<ILogger<SimpleStorageService<LocalAppSettings>>>()));
        // The provider is resolved from the concrete registration above, so the profile store
        // shares the instance the framework sees.
        services.AddSingleton(sp => new UserProfileStorageService("userprofile.bin",
            sp.GetRequiredService<CytavanClientAuthenticationStateProvider>(), sp.GetService<ILogger<UserProfileStorageService>>()));
        services.AddSingleton(sp => new SyncDataService("localdb.bin", sp.GetService<ILogger<SyncDataService>>()));
        services.AddSingleton(sp => new SimpleStorageService<UserStatistics>("userstatistics.bin",
            sp.GetService<ILogger<SimpleStorageService<UserStatistics>>>()));
        services.AddSingleton<IUserStatisticsService, UserStatisticsService>();

        services.AddSingleton<AppServer>();
        services.AddSingleton<OverlayServer>();
        services.AddSingleton<CompanionAppService>();
        services.AddSingleton<ITrainerLibService, TrainerLibService>();
        services.AddSingleton<IActiveGameService, ActiveGameService>();
        services.AddSingleton<IGameClientService, GameClientService>();
        services.AddSingleton<IGameRequestClientService, GameRequestClientService>();
        services.AddSingleton<IForumService, ForumService>();
        services.AddSingleton<IGamePlatformClientService, GamePlatformClientService>();
        services.AddSingleton<IGamePlatformRequestService, GamePlatformRequestService>();
        services.AddSingleton<PageEventsListener>();
        services.AddSingleton<Cytavan.FrontendComponents.Helpers.EnumDisplayHelper>();
        services.AddSingleton<Cytavan.FrontendComponents.Helpers.DatePresentationHelper>();
        // These are scoped, unlike their neighbours, so a component gets the instance of its
        // scope. A singleton that took one as a dependency would hold it beyond that scope.
        services.AddScoped<Cytavan.FrontendComponents.Services.QuillService>();
        services.AddScoped<Cytavan.FrontendComponents.Services.FileService>();
        // This service gets its own pooled client, fetched once when the singleton is first
        // resolved, not through the transient HttpClient registration.
        services.AddSingleton(_ => new Cytavan.FrontendComponents.Services.USEMSService(ClientHelpers.GetPooledHttpClient()));
        services.AddSingleton<IAccountBasicInfoClientService, AccountBasicInfoClientService>();
        services.AddSingleton<IAccountClientService, AccountClientService>();
        services.AddSingleton<IPaymentService, PaymentService>();
        services.AddSingleton<IAchievementService, AchievementService>();
        services.AddSingleton<IImageClientService, ImageClientService>();
        services.AddSingleton<GuideClientService>();
        services.AddSingleton<IOverlayService, OverlayService>();
        services.AddSingleton<HardwareInfoService>();
        services.AddSingleton<GameCrawler>();
        services.AddSingleton<ClientTourService>();
        services.AddSingleton<ClientShutdownService>();
        services.AddSingleton<IClientService, ClientService>();
        services.AddSingleton<ClientUpdateService>();
        services.AddSingleton<IPatchnoteService, PatchnoteService>();
        services.AddScoped<SoundService>();
        services.AddScoped<IStorageAccessorClient, CookieStorageAccessorClient>();

        return services;
    }
}

/// <summary>The localizer of a build without resource files: keys come back as asked, and the list of all strings
/// (the FAQ reads it) is empty where the resource manager finds no resources.</summary>
internal sealed class ResourcelessStringLocalizer(IStringLocalizer inner) : IStringLocalizer
{
    public LocalizedString this[string name] => inner[name];
    public LocalizedString this[string name, params object[] arguments] => inner[name, arguments];

    public IEnumerable<LocalizedString> GetAllStrings(bool includeParentCultures)
    {
        // The result is materialized with ToList inside the try because GetAllStrings may
        // enumerate lazily. Without it, the missing-resource exception would surface later, while
        // the caller enumerates, outside this catch.
        try { return inner.GetAllStrings(includeParentCultures).ToList(); }
        catch (System.Resources.MissingManifestResourceException) { return []; }
    }
}
