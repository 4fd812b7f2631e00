/*
 * Row model for table AddIssue, with the same three columns as AddCheckup; SQLite assigns Id on
 * insert through AutoIncrement.
 */
using SQLite;

namespace MapCheck.Core.Framework.DomainModel
{
    [Table("AddIssue")]
    public class AddIssue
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
