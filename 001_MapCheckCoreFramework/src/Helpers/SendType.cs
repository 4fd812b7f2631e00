namespace MapCheck.Core.Framework.Helpers
{
    /// <summary>
    /// Upload state of a locally stored record; NotSend is fixed at 0 so the stored value stays
    /// stable.
    /// </summary>
    public enum SendType
    {
        /// <summary>
        /// Не отправлено
        /// </summary>
        NotSend = 0,

        /// <summary>
        /// Отправлено
        /// </summary>
        Send,

        /// <summary>
        /// Ошибка отправки
        /// </summary>
        ErrorSend
    };
}
