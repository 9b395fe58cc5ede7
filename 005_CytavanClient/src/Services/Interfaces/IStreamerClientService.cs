/*
 * Declares a single asynchronous streamer lookup, driven by a StreamerFilterModel, whose result
 * may be null.
 */
using Cytavan.Client.Data.Objects;
using Cytavan.Models.Contracts.User;
using Cytavan.Models.Helpers;
using Cytavan.Models.Streamer;

namespace Cytavan.Client.Services.Interfaces
{
    public interface IStreamerClientService
    {
        Task<IEnumerable<StreamerDto>?> GetStreamersAsync(StreamerFilterModel streamerFilterModel);
    }
}
