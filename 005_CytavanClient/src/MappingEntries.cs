/*
 * Configures Mapster so that game DTOs map without copying IsFavorite, and upcoming games become
 * previews with a derived platform label and release date.
 */
using Mapster;
using Microsoft.Extensions.Localization;
using Cytavan.Client.Data.Objects;
using Cytavan.Models;
using Cytavan.Models.Enums;
using Cytavan.Models.Game;
using Cytavan.Models.Streamer;
using Cytavan.Models.User;

namespace Cytavan.Client
{
    /// <summary>
    /// Contains mapping between domain models. The mapping cannot be realized by entity annotations.
    /// </summary>
    public class MappingEntries : ICodeGenerationRegister
    {
        /// <summary>
        /// Registers the mapping entries for Mapster.
        /// </summary>
        public void Register(CodeGenerationConfig config)
        {
            TypeAdapterConfig<GameDto, GameExploreSearchResultDto>
                .ForType()
                .Ignore(x => x.IsFavorite);

            TypeAdapterConfig<GameDto, GameExploreUpcomingResultDto>
                .ForType()
                .Ignore(x => x.IsFavorite);

            TypeAdapterConfig<GameExploreUpcomingResultDto, GamePreviewDto>
                .ForType()
                .Map(x => x.GameId, x => x.Id)
                .Map(x => x.PlatformName, x => x.Platform == null ? null : (x.Platform.Length == 1 ? x.Platform[0] : x.Platform.Length + " " + MapContext.Current.GetService<IStringLocalizer<ViewResources>>()["platform_s"]))
                .Map(x => x.RelaseDate, x => x.TimeFrame == null || x.TimeFrame.Start == null ? DateTime.MaxValue : DateTimeOffset.FromUnixTimeMilliseconds((long)x.TimeFrame.Start.Value).DateTime);
        }
    }
}
