/*
 * Registers Mapster's global mapping rules and then compiles them, so RegisterMapping must run
 * before any Adapt call that relies on these rules. Every mapped string is trimmed. The account
 * edit models all feed into one UserEditDto. Game requests and explore results are reshaped into
 * search-result and tile objects, each with a fixed GameStatus.
 */
using Mapster;
using Cytavan.Client.Data.Objects;
using Cytavan.Client.Data.Objects.Account;
using Cytavan.Models.Enums;
using Cytavan.Models.Game;
using Cytavan.Models.Hardware;
using Cytavan.Models.User;

namespace Cytavan.Client.Extensions;

public static class MapsterConfigs
{
    public static void RegisterMapping()
    {
        // Applies to every destination string in all mappings, and a null source stays null
        // instead of failing on Trim.
        TypeAdapterConfig.GlobalSettings.Default.AddDestinationTransform((string x) => x != null ? x.Trim() : null);

        TypeAdapterConfig<UserDto, UserEditDto>.NewConfig()
            .Map(ued => ued.SignUp, ud => ud.Newsletter);

        // Null fields in the details model are skipped, so adapting onto an existing UserEditDto
        // keeps its current values for them.
        TypeAdapterConfig<AccountDetailsEditModel, UserEditDto>.NewConfig().IgnoreNullValues(true);
        TypeAdapterConfig<AccountPreferencesEditModel, UserEditDto>.NewConfig();
        TypeAdapterConfig<AccountUsernameEditModel, UserEditDto>.NewConfig();
        // The edit model's NewPassword becomes the DTO's Password, while same-named members still
        // map by convention.
        TypeAdapterConfig<AccountPasswordEditModel, UserEditDto>.NewConfig().Map(d => d.Password, s => s.NewPassword);
        TypeAdapterConfig<AccountBillingInfoEditModel, UserEditDto>.NewConfig();

        // Map the base GameRequestDto to GameExploreSearchResultDto
        TypeAdapterConfig<GameRequestDto, GameExploreSearchResultDto>.NewConfig()
            .IgnoreNonMapped(true)
            .Map(ge => ge.Id, gr => gr.Id)
            .Map(ge => ge.Name, gr => gr.GameTitle)
            .Map(ge => ge.Updated, gr => gr.LastVoteDate)
            .Map(ge => ge.CoverUri, gr => gr.CoverUri)
            .Map(ge => ge.RequestStatus, gr => gr.RequestState)
            .Map(ge => ge.GameStatus, gr => GameStatus.Support);

        // Map the base GameExploreSearchResultDto to GameTileDto
        TypeAdapterConfig<GameExploreSearchResultDto, GameTileDto>.NewConfig()
            .IgnoreNonMapped(true)
            .Map(gt => gt.Id, ge => ge.Id)
            .Map(gt => gt.Name, ge => ge.Name)
            .Map(gt => gt.CheatCount, ge => ge.CheatCount)
            .Map(gt => gt.CoverUri, ge => ge.CoverUri)
            .Map(gt => gt.IsFavorite, ge => ge.IsFavorite)
            .Map(gt => gt.IsInstalled, ge => ge.IsInstalled)
            .Map(gt => gt.GameStatus, ge => GameStatus.Available);

        // Map the base GameRequestDto to GameTileDto
        TypeAdapterConfig<GameRequestDto, GameTileDto>.NewConfig()
            .IgnoreNonMapped(true)
            .Map(gt => gt.Id, gr => gr.Id)
            .Map(gt => gt.Name, gr => gr.GameTitle)
            .Map(gt => gt.CoverUri, gr => gr.CoverUri)
            .Map(gt => gt.RequestStatus, gr => gr.RequestState)
            .Map(gt => gt.GameStatus, gr => GameStatus.Support);

        // Compile builds and checks every registered config up front, so it must stay after all
        // the NewConfig calls above.
        TypeAdapterConfig.GlobalSettings.Compile();
    }
}
