/*
 * Gives data records an integer Id that can be read and set.
 */
namespace Scoreboard.Database
{
    public interface IBusinessEntity
    {
        int Id { get; set; }
    }
}
