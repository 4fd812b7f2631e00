/*
 * Key and value row model for table Setting, with an auto-increment Id.
 */
using SQLite;

namespace MapCheck.Core.Framework.DomainModel
{
    [Table("Setting")]
    public class Setting
    {
        #region Fields

        [PrimaryKey, AutoIncrement, Column("Id")]
        public int Id { get; set; }

        /// <summary>
        /// Key has no unique constraint, so the same key can be stored more than once.
        /// </summary>
        [Column("Key")]
        public string Key { get; set; }

        [Column("Value")]
        public string Value { get; set; }
        #endregion
    }
}
