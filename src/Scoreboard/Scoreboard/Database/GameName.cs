/*
 * Stored entity for a game's name; Name starts empty, never null.
 */
namespace Scoreboard.Database;

public class GameName : BusinessEntityBase
{
    public string Name { get; set; } = string.Empty;
}
