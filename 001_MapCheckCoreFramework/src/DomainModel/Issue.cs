/*
 * Row model for table Issue. It stores a Json text payload and keeps fields such as UserId,
 * StatusId, LastCheckupDate and Distance as separate columns beside it.
 */
using SQLite;

using System;

namespace MapCheck.Core.Framework.DomainModel
{
    [Table("Issue")]
    public class Issue
    {
        #region Fields

        /// <summary>
        /// Id is supplied by the caller, not generated by SQLite.
        /// </summary>
        [PrimaryKey, Column("Id")]
        public int Id { get; set; }

        [Column("UserId")]
        public int UserId { get; set; }

        [Column("SubjectLower")]
        public string SubjectLower { get; set; }

        [Column("Json")]
        public string Json { get; set; }

        [Column("IsUpdate")]
        public bool IsUpdate { get; set; }

        [Column("AddedId")]
        public int AddedId { get; set; }

        [Column("StatusId")]
        public int StatusId { get; set; }

        /// <summary>
        /// Nullable, so a row may be stored without a LastCheckupDate.
        /// </summary>
        [Column("LastCheckupDate")]
        public DateTime? LastCheckupDate { get; set; }

        [Column("VisibleType")]
        public int VisibleType { get; set; }

        [Column("Distance")]
        public double Distance { get; set; }

        #endregion
    }
}
