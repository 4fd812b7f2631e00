namespace MapCheck.Core.Framework.Enums
{
    /// <summary>
    /// Values of User.RoleId; the contractor is the role whose issues are ordered by the last
    /// checkup date.
    /// </summary>
    public enum Role
    {
        Contractor = 8
    }
}
