/*
 * Base class giving stored entities an auto-incremented SQLite primary key Id.
 */
using SQLite;
namespace Scoreboard.Database
{
	public class BusinessEntityBase : IBusinessEntity
    {
		public BusinessEntityBase()
		{
		}

		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
	}
}
