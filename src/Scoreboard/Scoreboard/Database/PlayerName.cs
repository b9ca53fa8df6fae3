/*
 * Stored entity for a player's name; Name starts empty, never null.
 */
namespace Scoreboard.Database;

public class PlayerName : BusinessEntityBase
{
    public string Name { get; set; } = string.Empty;
}
