using MapCheck.Droid.BroadcastRecevers;

namespace MapCheck.Droid.Framework.Helpers
{
    /// <summary>
    /// Values of User.RoleId for the roles that add and edit issues (SplashScreen.IsInspector).
    /// </summary>
    public enum RoleType
    {
        Inspector = 4,
        Implementer = 7
    }

    /// <summary>
    /// Notification id of the sync progress; later progress replaces the earlier one.
    /// </summary>
    public enum NotificationType
    {
        SendIssue = NotificationReceiver.NOTIFICATION_ISSUE_ID
    }

    /// <summary>
    /// Request code of the data update alarm; the same code replaces an alarm already set.
    /// </summary>
    public enum RequestAlarmType
    {
        StartConnect = BootReceiver.UPDATE_DATA_ID
    }

    /// <summary>
    /// HTTP status codes of the server's answers.
    /// </summary>
    public enum HttpCodeMobile
    {
        успешное_выполнение_запроса = 200,
        ресурс_успешно_создан = 201
    }

    /// <summary>
    /// Values of the server's "status" field, compared by name.
    /// </summary>
    public enum ResponseStatusMobile
    {
        ok,
        error
    }

    /// <summary>
    /// Values of the server's "error" field, compared by name.
    /// </summary>
    public enum ResponseErrorMobile
    {
        checkup_already_created
    }
}
