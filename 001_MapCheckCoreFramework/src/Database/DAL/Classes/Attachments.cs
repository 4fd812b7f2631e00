/*
 * An empty class whose only member is a parameterless constructor that does nothing.
 */
namespace MapCheck.Core.Framework.Database.DAL.Classes
{
    public class Attachments
    {
        #region Constructors

        public Attachments()
        {

        }

        #endregion
    }
}
