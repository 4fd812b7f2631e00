namespace MapCheck.Core.Framework.Enums
{
    /// <summary>
    /// Ids of the issue custom fields the app reads by name.
    /// </summary>
    public enum CustomFields
    {
        Lat = 33,
        Lon = 34,
        Comment = 64
    }
}
