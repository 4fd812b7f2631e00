/*
 * Groups compile-time string constants: keys named for settings, the SQLite database file name,
 * Russian user-facing messages for API failures, and sort identifiers.
 */
namespace MapCheck.Core.Framework.Helpers
{
    public class ConstString
    {
        #region setting

        public const string SettingOffline = "SettingOffline";
        public const string SettingDateUpdated = "SettingDateUpdated";
        public const string SettingLoadUpdated = "SettingLoadUpdated";
        public const string SettingDateSend = "SettingDateSend";
        public const string SettingLoadSend = "SettingLoadSend";
        public const string SettingFirstStart = "SettingFirstStart";

        #endregion

        #region sqllite

        /// <summary>
        /// A bare file name with no directory part.
        /// </summary>
        public const string DbName = "mep_check.db3";

        #endregion

        #region api message

        /// <summary>
        /// Appended to most of the API messages below; because every piece is const, each
        /// concatenation is fixed at compile time. ApiMessageStatusCodeNotExpected does not include
        /// this suffix.
        /// </summary>
        private const string ContactTechnicalSupport = ", обратитесь в тех. поддержку.";
        public const string ApiMessageNotDeserialize = "Не удалось десериализовать тело ответа" + ContactTechnicalSupport;
        public const string ApiMessageInternalServerError = "Внутренняя ошибка сервера" + ContactTechnicalSupport;
        public const string ApiMessageBadRequest = "Недействительный синтаксис запроса" + ContactTechnicalSupport;
        public const string ApiMessageNotFound = "Cервер не может найти данные согласно запросу" + ContactTechnicalSupport;
        public const string ApiMessageUnauthorized = "Не действительные учетные данные (логин и/или пароль)" + ContactTechnicalSupport;
        /// <summary>
        /// The two literals joined with + form one message text with no line break between them.
        /// </summary>
        public const string ApiMessageStatusCodeNotExpected = "Возникла проблема с сетью/ " +
                                                              "Подключитесь к стабильному Интернет-соединению и/или перезагрузите устройство.";
        #endregion

        #region Sort

        public const string Sort = "";
        public const string SortDesk = ":desc";
        /// <summary>
        /// Unlike Sort and SortDesk, each of these three constants holds its own name as its value.
        /// </summary>
        public const string SortAlphabet = "SortAlphabet";
        public const string SortDistance = "SortDistance";
        public const string SortLastCheckupDate = "SortLastCheckupDate";

        #endregion

    }
}
