/*
 * Stand-in for Microsoft.Devices of the Windows Phone 7.1 SDK: a plain stand-in of the camera device.
 * Initialized (succeeded) follows creation; Focus raises AutoFocusCompleted; CaptureImage raises
 * CaptureStarted, CaptureThumbnailAvailable and CaptureImageAvailable with a small generated picture
 * (a PPM image) that differs per shot. Events come later, through the dispatcher. The host raises the
 * shutter key events of CameraButtons.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Media;
using System.Windows.Threading;

namespace Microsoft.Devices
{
    public enum CameraType { Primary, FrontFacing }

    public enum FlashMode { Auto, On, Off }

    public class CameraOperationCompletedEventArgs : EventArgs
    {
        public CameraOperationCompletedEventArgs(bool succeeded) { Succeeded = succeeded; }
        public bool Succeeded { get; }
    }

    public class ContentReadyEventArgs : EventArgs
    {
        public ContentReadyEventArgs(Stream imageStream) { ImageStream = imageStream; }
        public Stream ImageStream { get; }
    }

    public class PhotoCamera
    {
        static int shots;

        public PhotoCamera(CameraType type)
        {
            CameraType = type;
            Later(() => Initialized?.Invoke(this, new CameraOperationCompletedEventArgs(true)));
        }

        public CameraType CameraType { get; }
        public FlashMode FlashMode { get; set; }

        public event EventHandler<CameraOperationCompletedEventArgs> Initialized;
        public event EventHandler<CameraOperationCompletedEventArgs> AutoFocusCompleted;
        public event EventHandler CaptureStarted;
        public event EventHandler<ContentReadyEventArgs> CaptureThumbnailAvailable;
        public event EventHandler<ContentReadyEventArgs> CaptureImageAvailable;

        public void Focus() => Later(() => AutoFocusCompleted?.Invoke(this, new CameraOperationCompletedEventArgs(true)));

        /// <summary>The stand-in focuses at once, so there is no focus in flight to cancel.</summary>
        public void CancelFocus() { }

        public void CaptureImage()
        {
            int shot = ++shots;
            Later(() => CaptureStarted?.Invoke(this, EventArgs.Empty));
            Later(() => CaptureThumbnailAvailable?.Invoke(this, new ContentReadyEventArgs(Picture(shot, 8, 6))));
            Later(() => CaptureImageAvailable?.Invoke(this, new ContentReadyEventArgs(Picture(shot, 32, 24))));
        }

        static void Later(Action a) => Dispatcher.Current.BeginInvoke(a);

        static Stream Picture(int shot, int width, int height)
        {
            var image = new MemoryStream();
            image.Write(Encoding.ASCII.GetBytes($"P6\n{width} {height}\n255\n"));
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    image.Write(new[] { (byte)(shot * 37 + x * 8), (byte)(y * 10), (byte)(shot * 91) });
            image.Position = 0;
            return image;
        }
    }

    public static class CameraVideoBrushExtensions
    {
        public static void SetSource(this VideoBrush brush, PhotoCamera camera) => brush.Camera = camera;
    }

    public static class CameraButtons
    {
        public static event EventHandler ShutterKeyHalfPressed;
        public static event EventHandler ShutterKeyPressed;
        public static event EventHandler ShutterKeyReleased;

        internal static void HalfPress() => ShutterKeyHalfPressed?.Invoke(null, EventArgs.Empty);
        internal static void Press() => ShutterKeyPressed?.Invoke(null, EventArgs.Empty);
        internal static void Release() => ShutterKeyReleased?.Invoke(null, EventArgs.Empty);

        /// <summary>A new start of the app has none of the last one's handlers.</summary>
        internal static void Clear() => ShutterKeyHalfPressed = ShutterKeyPressed = ShutterKeyReleased = null;
    }
}
