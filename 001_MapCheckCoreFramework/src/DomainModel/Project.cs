/*
 * Row model for table Project, with a caller-chosen Id, a UserId, a Name and Json text.
 */
using SQLite;

namespace MapCheck.Core.Framework.DomainModel
{
    [Table("Project")]
    public class Project
    {
        #region Fields

        /// <summary>
        /// Without AutoIncrement, the Id must be set before the row is inserted.
        /// </summary>
        [PrimaryKey, Column("Id")]
        public int Id { get; set; }

        [Column("UserId")]
        public int UserId { get; set; }

        [Column("Name")]
        public string Name { get; set; }

        [Column("Json")]
        public string Json { get; set; }
        #endregion
    }
}
