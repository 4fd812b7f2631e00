/*
 * Maps the AddCheckup table to three columns: an auto-increment Id that the insert sets, Json text
 * and an integer SendType.
 */
using SQLite;

namespace MapCheck.Core.Framework.DomainModel
{

    [Table("AddCheckup")]
    public class AddCheckup
    {
        #region Fields

        [PrimaryKey, AutoIncrement, Column("Id")]
        public int Id { get; set; }
        [Column("Json")]
        public string Json { get; set; }

        [Column("SendType")]
        public int SendType { get; set; }
        #endregion

    }
}
