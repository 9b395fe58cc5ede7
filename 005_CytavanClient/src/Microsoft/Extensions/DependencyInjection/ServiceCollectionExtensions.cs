/*
 * Registers every API client in dependency injection as scoped, each pointed at the same
 * configured base API address. The collection is returned so that registrations can be chained.
 */
using Cytavan.Client.Data;

// ReSharper disable once CheckNamespace
namespace Microsoft.Extensions.DependencyInjection;

/// <summary>
/// Placed in the Microsoft.Extensions.DependencyInjection namespace, so this extension is visible
/// wherever IServiceCollection is used without an extra using.
/// </summary>
internal static class ServiceCollectionExtensions
{
    public static IServiceCollection AddCytavanApiClientServices(this IServiceCollection services)
    {
        // ActivatorUtilities passes BaseApiUri as an explicit constructor argument and resolves
        // the remaining constructor parameters from the provider. Each scope therefore gets its
        // own client instance.
        services.AddScoped((sp) => ActivatorUtilities.CreateInstance<CytavanApiCountryClient>(sp, GlobalConfigs.BaseApiUri));
        services.AddScoped((sp) => ActivatorUtilities.CreateInstance<CytavanApiForumClient>(sp, GlobalConfigs.BaseApiUri));
        services.AddScoped((sp) => ActivatorUtilities.CreateInstance<CytavanApiGameClient>(sp, GlobalConfigs.BaseApiUri));
        services.AddScoped((sp) => ActivatorUtilities.CreateInstance<CytavanApiGameRequestClient>(sp, GlobalConfigs.BaseApiUri));
        services.AddScoped((sp) => ActivatorUtilities.CreateInstance<CytavanApiGenderClient>(sp, GlobalConfigs.BaseApiUri));
        services.AddScoped((sp) => ActivatorUtilities.CreateInstance<CytavanApiLanguageClient>(sp, GlobalConfigs.BaseApiUri));
        services.AddScoped((sp) => ActivatorUtilities.CreateInstance<CytavanApiSyncClient>(sp, GlobalConfigs.BaseApiUri));
        services.AddScoped((sp) => ActivatorUtilities.CreateInstance<CytavanApiTicketClient>(sp, GlobalConfigs.BaseApiUri));
        services.AddScoped((sp) => ActivatorUtilities.CreateInstance<CytavanApiUserClient>(sp, GlobalConfigs.BaseApiUri));
        services.AddScoped((sp) => ActivatorUtilities.CreateInstance<CytavanApiPaymentClient>(sp, GlobalConfigs.BaseApiUri));
        services.AddScoped((sp) => ActivatorUtilities.CreateInstance<CytavanApiStatusClient>(sp, GlobalConfigs.BaseApiUri));
        services.AddScoped((sp) => ActivatorUtilities.CreateInstance<CytavanApiHardwareClient>(sp, GlobalConfigs.BaseApiUri));

        return services;
    }
}
