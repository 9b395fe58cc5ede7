/*
 * Declares one asynchronous call listing the client patch notes.
 */
using Cytavan.Models;

namespace Cytavan.Client.Services.Interfaces;

public interface IPatchnoteService
{
    Task<List<ClientPatchnoteSyncDto>> ListPatchnotes();
}
