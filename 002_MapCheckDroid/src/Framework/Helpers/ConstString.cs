/*
 * Holds shared string constants: keys for intent extras and the authority string for the app's
 * FileProvider.
 */
using System;
namespace MapCheck.Droid.Framework.Helpers
{
    public class ConstString
    {
        public const String IntentItem = "IntentItem";
        public const String IntentItemId = "IntentItemId";
        public const string IntentIssueSubject = "IntentIssueSubject";
        public const string IntentIssueComment = "IntentIssueComment";
        public const String IntentItemIndex = "IntentItemIndex";
        public const String IntentSlidePhotos = "IntentSlidePhotos";
        public const String IntentVersionApp = "IntentVersionApp";
        public const String IntentMap = "IntentMap";
        /// <summary>
        /// This has to match the authority declared for the FileProvider, or URI lookups for files
        /// fail.
        /// </summary>
        public const String FileProvider = "com.example.mapcheck.fileprovider";


    }
}
