/*
 * Row model for table Status, with a caller-set Id, a Name and an IsClosed flag stored as a
 * boolean column.
 */
using SQLite;

namespace MapCheck.Core.Framework.DomainModel
{
    [Table("Status")]
    public class Status
    {
        #region Fields

        [PrimaryKey, Column("Id")]
        public int Id { get; set; }

        [Column("Name")]
        public string Name { get; set; }

        [Column("IsClosed")]
        public bool IsClosed { get; set; }

        #endregion

    }
}
