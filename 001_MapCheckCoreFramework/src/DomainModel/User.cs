/*
 * Row model for table User, with a local auto-increment Id, a separate UserId column, login
 * fields, name fields, Email and RoleId.
 */
using SQLite;

namespace MapCheck.Core.Framework.DomainModel
{
    [Table("User")]
    public class User
    {
        #region Fields

        [PrimaryKey, AutoIncrement, Column("Id")]
        public int Id { get; set; }

        /// <summary>
        /// UserId is a plain column distinct from the primary key Id, which SQLite assigns on
        /// insert.
        /// </summary>
        [Column("UserId")]
        public int UserId { get; set; }

        [Column("Login")]
        public string Login { get; set; }

        [Column("Password")]
        public string Password { get; set; }

        [Column("Name")]
        public string Name { get; set; }

        [Column("LastName")]
        public string LastName { get; set; }

        [Column("Email")]
        public string Email { get; set; }

        [Column("RoleId")]
        public int RoleId { get; set; }

        #endregion
    }
}
