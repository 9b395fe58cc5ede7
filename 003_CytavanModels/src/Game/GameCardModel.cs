/*
 * An immutable record that pairs one game tile with a sequence of game platform entries.
 */
using System.Collections.Generic;

namespace Cytavan.Models.Game;

public record GameCardModel(GameTileDto GameTile, IEnumerable<GamePlatformDto> GamePlatforms);
