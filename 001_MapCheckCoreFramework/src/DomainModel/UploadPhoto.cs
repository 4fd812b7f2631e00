/*
 * Row model for table UploadPhoto, storing one Path string under an auto-increment Id.
 */
using SQLite;

namespace MapCheck.Core.Framework.DomainModel
{
    [Table("UploadPhoto")]
    public class UploadPhoto
    {
        #region Fields

        [PrimaryKey, AutoIncrement, Column("Id")]
        public int Id { get; set; }

        [Column("Path")]
        public string Path { get; set; }

        #endregion
    }
}
