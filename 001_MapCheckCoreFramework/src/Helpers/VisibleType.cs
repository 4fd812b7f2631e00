/*
 * Two visibility states with explicit values 0 and 1.
 */
namespace MapCheck.Core.Framework.Helpers
{
    public enum VisibleType
    {
        Visible = 0,
        Invisible = 1
    };
}
