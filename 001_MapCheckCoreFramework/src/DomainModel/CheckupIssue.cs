/*
 * Row model for table CheckupIssue, with Id, Json and SendType columns.
 */
using SQLite;

namespace MapCheck.Core.Framework.DomainModel
{

    [Table("CheckupIssue")]
    public class CheckupIssue
    {
        #region Fields

        /// <summary>
        /// Id is not AutoIncrement, so callers supply it, and inserting an Id that already exists
        /// breaks the primary key.
        /// </summary>
        [PrimaryKey, Column("Id")]
        public int Id { get; set; }

        [Column("Json")]
        public string Json { get; set; }

        [Column("SendType")]
        public int SendType { get; set; }

        #endregion

    }
}
