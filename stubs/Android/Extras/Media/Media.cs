// Stand-in for Xam.Plugin.Media (Plugin.Media): the camera "takes" the picture named by
// DEVICE_CAMERA (read at each call) by copying it to Pictures/<Name> in the app's storage (HOME);
// unset means the user cancels and the result is null.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public interface IMedia
    {
        bool IsCameraAvailable { get; }

        bool IsTakePhotoSupported { get; }

        Task<bool> Initialize();

        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options, CancellationToken token = default(CancellationToken));
    }

    public class StoreCameraMediaOptions
    {
        public string Name { get; set; }
    }

    public sealed class MediaFile
    {
        internal MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new DeviceCamera();

        class DeviceCamera : IMedia
        {
            /// <summary>
            /// Always true in this stub, while the real plugin reports whether the device has a
            /// camera.
            /// </summary>
            public bool IsCameraAvailable => true;

            public bool IsTakePhotoSupported => true;

            public Task<bool> Initialize() => Task.FromResult(true);

            public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options, CancellationToken token = default(CancellationToken))
            {
                var picture = Environment.GetEnvironmentVariable("DEVICE_CAMERA");
                if (string.IsNullOrEmpty(picture))
                    return Task.FromResult<MediaFile>(null);
                var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Pictures");
                Directory.CreateDirectory(dir);
                // A null Name throws here, whereas the real plugin makes up a timestamped file
                // name.
                var path = Path.Combine(dir, options.Name);
                File.Copy(picture, path, true);
                return Task.FromResult(new MediaFile(path));
            }
        }
    }
}
