using Cytavan.Client.Data.Enums;
using Cytavan.Models.Cheats;

namespace Cytavan.Client.Data.Objects;

/// <summary>One cheat of the selected game version with its state in the running game and the user's own settings.</summary>
public class CheatRowClientDto
{
    public required CheatDataDto CheatData { get; set; }
    public CheatRuntimeState RuntimeState { get; set; }
    public bool IsFavorite { get; set; }
    public string? CustomValue { get; set; }
    public bool HasCustomValue => CustomValue is not null;
    public bool IsBeingEdited { get; set; }
}
