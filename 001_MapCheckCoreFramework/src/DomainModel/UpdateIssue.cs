/*
 * Row model for table UpdateIssue, with Id, Json and SendType columns; unlike AddIssue, Id is not
 * auto-incremented and must be set by the caller.
 */
using SQLite;

namespace MapCheck.Core.Framework.DomainModel
{

    [Table("UpdateIssue")]
    public class UpdateIssue
    {
        #region Fields

        [PrimaryKey, Column("Id")]
        public int Id { get; set; }

        [Column("Json")]
        public string Json { get; set; }

        [Column("SendType")]
        public int SendType { get; set; }

        #endregion

    }
}
