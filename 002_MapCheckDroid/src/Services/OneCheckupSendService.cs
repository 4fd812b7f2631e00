/*
 * Background job that uploads one locally saved checkup to the server. An enqueued intent carries
 * the checkup id and subject; OnHandleWork checks the user, connectivity and id, then loads the
 * row from the shared local database. It picks the barrier or regular payload model and replaces
 * local photo paths with upload tokens. Then it posts the checkup, stores the resulting SendType
 * and the updated JSON back into the row, and broadcasts start and result notifications. Any
 * upload or send failure leaves SendType as ErrorSend but keeps any tokens already obtained.
 */
using MapCheck.Core.Framework.Api;
using MapCheck.Core.Framework.Api.Models;
using MapCheck.Core.Framework.Database.DAL;
using MapCheck.Core.Framework.Helpers;
using MapCheck.Droid.BroadcastRecevers;
using MapCheck.Droid.Framework.Helpers;
using Newtonsoft.Json;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.IO;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Java.Lang;

namespace MapCheck.Droid.Services {
	[Service(Exported = true, Permission = "android.permission.BIND_JOB_SERVICE")]
	[IntentFilter(new[] { "com.example.mapcheck.OneCheckupSendService" })]
	public class OneCheckupSendService : JobIntentService {
		// JobIntentService expects the same job id for every enqueue of this service class.
		static int JOB_ID = 4;

		private ApiClient ApiClient;
		public const string IntentChecupId = "IntentChecupId";
		public const string IntentChecupSubject = "IntentChecupSubject";

		static Database database;
		// The database is created once, on first access, at mep_check.db3 under the Personal
		// folder, and is then reused.
		public static Database Database {
			get {
				if(database != null) {
					return database;
				}

				string folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
				var dbPath = System.IO.Path.Combine(folder, "mep_check.db3");
				database = new Database(dbPath);

				return database;
			}
		}

		private static bool IsInternet => CrossConnectivity.Current.IsConnected;

		public static void EnqueueWork(Context context, Intent intent) {
			var cls = Class.FromType(typeof(OneCheckupSendService));
			EnqueueWork(context, cls, JOB_ID, intent);
		}

		protected override void OnHandleWork(Intent intent) {
			var user = Database.User.Get();

			if(user == null) {
				return;
			}

			ApiClient = new ApiClient();
			ApiClient.SetUser(user.Login, user.Password);

			if(!IsInternet) {
				return;
			}

			var id = intent.GetIntExtra(IntentChecupId, 0);
			var subject = intent.GetStringExtra(IntentChecupSubject);

			// GetIntExtra returns the default 0 when the extra is missing, so 0 means there is no
			// checkup to send.
			if(id == 0) {
				return;
			}

			SendCheckup(id, subject);
		}

		private void SendCheckup(int id, string subject) {
			try {

				var item = Database.AddCheckup.GetById(id);
				if(item == null) {
					return;
				}

				SendStartNotification("Отправляем чекап:", subject, "ACTION_NOTIFICATION");

				if(string.IsNullOrEmpty(item.Json)) {
					return;
				}

				// A JSON string containing barrier_attachments is treated as a barrier checkup;
				// anything else is handled by the regular model.
				if(item.Json.Contains("barrier_attachments")) {
					SendCheckupBarrier(item);
				}
				else {
					SendCheckup(item);
				}

				// item.SendType was just set by the chosen send method, so the result notification
				// reflects this attempt.
				var status = item.SendType == (int)SendType.Send ? "Отправлен" : "Возникла ошибка отправится при наличии стабильного интернет соединения";
				SendStartNotification($"Чекап: {subject}", status, "ACTION_NOTIFICATION");
			}
			catch {
			}
		}

		private void SendCheckup(MapCheck.Core.Framework.DomainModel.AddCheckup item) {
			var newItem = JsonConvert.DeserializeObject<AddCheckupModel>(item.Json);

			// Each photo has its own try, so a failure on the before photo does not stop the after
			// photo from being uploaded.
			try {
				var uploadBefore = GetToken(newItem.PhotoBefore);
				newItem.PhotoBefore.Token = uploadBefore;
			}
			catch {
			}

			try {
				var uploadAfter = GetToken(newItem.PhotoAfter);
				newItem.PhotoAfter.Token = uploadAfter;
			}
			catch {
			}

			try {
				// A rooted Token is still a local file path that has not been uploaded, so the
				// checkup is posted only when both photos hold server tokens.
				bool isPhotos = !string.IsNullOrEmpty(newItem.PhotoBefore.Token) && !string.IsNullOrEmpty(newItem.PhotoAfter.Token) &&
					(!System.IO.Path.IsPathRooted(newItem.PhotoBefore.Token) && !System.IO.Path.IsPathRooted(newItem.PhotoAfter.Token));

				if(isPhotos) {
					var result = ApiClient.Chechup.AddChechup(newItem);

					if(result.StatusCod == System.Net.HttpStatusCode.OK &&
						(result.Status == "ok" || result.Status == "error" && result.Error == "checkup_already_created")) {
						item.SendType = (int)SendType.Send;
					}
					else {
						item.SendType = (int)SendType.ErrorSend;
					}
				}
				else {
					item.SendType = (int)SendType.ErrorSend;
				}
			}
			catch {
				item.SendType = (int)SendType.ErrorSend;
			}
			finally {
				// Re-serialising in finally keeps tokens already obtained, so a later retry does
				// not upload those photos again.
				item.Json = JsonConvert.SerializeObject(newItem);
				Database.AddCheckup.Update(item);
			}
		}

		private void SendCheckupBarrier(MapCheck.Core.Framework.DomainModel.AddCheckup item) {
			var newItem = JsonConvert.DeserializeObject<ChekupBarrierModel>(item.Json);

			foreach(var attachment in newItem.Attachments) {
				var upload = GetToken(attachment);
				attachment.Token = upload;
			}

			try {
				if(GetIsAllSendPhotos(newItem.Attachments)) {
					var result = ApiClient.Chechup.AddBarierChechup(newItem);

					if(result.StatusCod == System.Net.HttpStatusCode.OK &&
						(result.Status == "ok" || result.Status == "error" && result.Error == "checkup_already_created")) {
						item.SendType = (int)SendType.Send;
					}
					else {
						item.SendType = (int)SendType.ErrorSend;
					}
				}
				else {
					item.SendType = (int)SendType.ErrorSend;
				}
			}
			catch {
				item.SendType = (int)SendType.ErrorSend;
			}
			finally {
				item.Json = JsonConvert.SerializeObject(newItem);
				Database.AddCheckup.Update(item);
			}
		}

		private bool GetIsAllSendPhotos(List<UploadModel> models) {
			foreach(var model in models) {
				if(string.IsNullOrEmpty(model.Token) || System.IO.Path.IsPathRooted(model.Token)) {
					return false;
				}
			}

			return true;
		}

		// Token works as a state field: empty means not yet uploaded, a rooted path means a local
		// file still waiting, and any other value is a server token returned unchanged. When Token
		// and Path are both empty, UploadProto's File.Exists check fails and the result is empty.
		private string GetToken(UploadModel model) {
			if(string.IsNullOrEmpty(model.Token)) {
				if(string.IsNullOrEmpty(model.Path)) {
					return UploadPhotoCheck(model.Token);
				}

				return UploadPhotoCheck(model.Path);
			}

			if(System.IO.Path.IsPathRooted(model.Token)) {
				return UploadPhotoCheck(model.Token);
			}

			return model.Token;
		}

		// After a successful upload the local file is deleted. For example, Token /…/a.jpg uploads
		// and returns abc, the file is removed, and the next GetToken returns abc straight away.
		public string UploadPhotoCheck(string path) {
			try {
				var value = UploadProto(path);

				if(!string.IsNullOrEmpty(value)) {
					try {
						File.Delete(path);
					}
					catch {
					}

					return value;
				}

				return string.Empty;
			}
			catch {
				return string.Empty;
			}
		}

		public string UploadProto(string path) {
			try {
				if(!File.Exists(path)) {
					return string.Empty;
				}

				var bytes = GetBytesPhoto(path);

				var resultUpload = this.ApiClient.Upload.UploadFile(bytes);

				// Both 200 and 201 are accepted as a successful upload.
				if(resultUpload.StatusCod == System.Net.HttpStatusCode.OK || resultUpload.StatusCod == System.Net.HttpStatusCode.Created) {
					return resultUpload.Upload.Token;
				}

				return string.Empty;
			}
			catch {
				return string.Empty;
			}
		}

		private byte[] GetBytesPhoto(string path) {
			try {
				// The photo is resized (750, 500) and re-encoded as JPEG at quality 75 before
				// upload; null is returned on any failure.
				using var photoResize = BitmapHelper.LoadAndResizeBitmap(path, 750, 500);

				byte[] bitmapData;

				using var bitmapStream = new MemoryStream();
				photoResize.Compress(Bitmap.CompressFormat.Jpeg, 75, bitmapStream);

				bitmapData = bitmapStream.ToArray();

				bitmapStream.Dispose();

				return bitmapData;
			}
			catch {
				return null;
			}
		}

		private void SendStartNotification(string title, string body, string action) {
			var intent = new Intent(this, typeof(NotificationReceiver));
			intent.SetAction(action);
			intent.PutExtra("title", title);
			intent.PutExtra("body", body);
			// Both the start and the result broadcasts use the same NOTIFICATION_CHECKUP id.
			intent.PutExtra("notification_id", NotificationReceiver.NOTIFICATION_CHECKUP);

			SendBroadcast(intent);
		}
	}
}
