/*
 * Plain holder for a Login and Password pair; it does not derive from System.EventArgs.
 */
using System;

namespace MapCheck.Core.Framework.EventArgs
{
    public class UserChangedEventArgs
    {
        public string Login{ get; set; }
        public string Password { get; set; }
    }
}
