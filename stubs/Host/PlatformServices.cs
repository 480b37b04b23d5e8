// Stand-in for the Android head's implementations of the app's DependencyService interfaces: what the
// phone does for the shared code (encryption, images, temp files, keyboard, analytics, crash reports,
// camera). HostPlatform.Init registers them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using com.obmevel.fenvimex.FileManagement.Interface;
using com.obmevel.fenvimex.FireBaseLog.Interface;
using com.obmevel.fenvimex.ImageManipulation.Interface;
using com.obmevel.fenvimex.KeyboardManager.Interface;
using com.obmevel.fenvimex.Security.Interface;
using SkiaSharp;
using Xamarin.Essentials;

namespace fenvimex.Host
{
    /// <summary>
    /// AES-CBC (PKCS7) with a 256-bit key taken as SHA-256 of the key text and a 128-bit IV taken as the
    /// first 16 bytes of SHA-256 of the IV bytes; the result is Base64.
    /// </summary>
    class SecurityFunctionsHost : ISecurityFunctions
    {
        public int DoEncrypt(string stringToEncrypt, string sEncryptionKey, byte[] IV, out string sResult, out string sErrorMessage)
        {
            sResult = null;
            sErrorMessage = null;
            try
            {
                using (var sha = SHA256.Create())
                using (var aes = Aes.Create())
                {
                    aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(sEncryptionKey));
                    aes.IV = sha.ComputeHash(IV).Take(16).ToArray();
                    byte[] datos = Encoding.UTF8.GetBytes(stringToEncrypt);
                    using (var encriptor = aes.CreateEncryptor())
                        sResult = Convert.ToBase64String(encriptor.TransformFinalBlock(datos, 0, datos.Length));
                }
                return 0;
            }
            catch (Exception e)
            {
                sErrorMessage = e.Message;
                return -1;
            }
        }

        public void OpenAppSettings() => HostPlatform.OpenAppSettings();
    }

    /// <summary>
    /// JPEG resizes keeping the picture's proportions: into the given box, for upload (longest side
    /// 1024) and for a profile (300 x 300).
    /// </summary>
    class ImageResizerHost : IImageResizerFunctions
    {
        public byte[] ResizeImage(byte[] imageData, float width, float height) => Redimensionar(imageData, width, height);

        public byte[] ResizeImageToUpload(byte[] imageData) => Redimensionar(imageData, 1024, 1024);

        public byte[] ResizeProfileImage(byte[] imageData) => Redimensionar(imageData, 300, 300);

        static byte[] Redimensionar(byte[] imageData, float width, float height)
        {
            using (var original = SKBitmap.Decode(imageData))
            {
                float escala = Math.Min(width / original.Width, height / original.Height);
                var info = new SKImageInfo(Math.Max(1, (int)(original.Width * escala)), Math.Max(1, (int)(original.Height * escala)));
                using (var nueva = original.Resize(info, SKFilterQuality.High))
                using (var imagen = SKImage.FromBitmap(nueva))
                using (var datos = imagen.Encode(SKEncodedImageFormat.Jpeg, 90))
                    return datos.ToArray();
            }
        }
    }

    /// <summary>
    /// Temp PNG files in the folder "tmp" of the data folder. Results: 0 done, 1 the file exists and
    /// rewrite is off (not written), -1 missing or failed.
    /// </summary>
    class FileManagementHost : IFileManagementFunctions
    {
        static string Ruta(string filename) =>
            Path.Combine(FileSystem.AppDataDirectory, "tmp", Path.ChangeExtension(filename, ".png"));

        public int ReadTempPngFile(string filename, out string fullLocalName)
        {
            fullLocalName = Ruta(filename);
            if (File.Exists(fullLocalName))
                return 0;
            fullLocalName = null;
            return -1;
        }

        public int ReadTempPngFile(string filename, out byte[] data)
        {
            data = null;
            try
            {
                data = File.ReadAllBytes(Ruta(filename));
                return 0;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        public int WriteTempPngFile(string filename, byte[] data, bool rewrite)
        {
            string ruta = Ruta(filename);
            if (File.Exists(ruta) && !rewrite)
                return 1;
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(ruta));
                File.WriteAllBytes(ruta, data);
                return 0;
            }
            catch (Exception)
            {
                return -1;
            }
        }
    }

    class KeyboardHost : IForceKeyboardDismissalService
    {
        public int DismissKeyboard()
        {
            HostPlatform.KeyboardVisible = false;
            return 0;
        }
    }

    /// <summary>
    /// Analytics events go to the host's log instead of the analytics service.
    /// </summary>
    class FirebaseAnalyticsHost : IFirebaseAnalyticsService
    {
        public void LogEvent(string eventId) => HostPlatform.WriteLog("analytics " + eventId);

        public void LogEvent(string eventId, string paramName, string value) =>
            HostPlatform.WriteLog("analytics " + eventId + " " + paramName + "=" + value);

        public void LogEvent(string eventId, IDictionary<string, string> parameters) =>
            HostPlatform.WriteLog("analytics " + eventId + " " + string.Join(" ", (parameters ?? new Dictionary<string, string>()).Select(p => p.Key + "=" + p.Value)));

        public void SetUserId(string userId) => HostPlatform.WriteLog("analytics usuario " + userId);

        public void LogScreenViewEvent(string screenName, string className) =>
            HostPlatform.WriteLog("analytics pantalla " + screenName + " " + className);
    }

    /// <summary>
    /// Crash reports go to the host's log; nothing is left unsent.
    /// </summary>
    class FirebaseCrashlyticsHost : IFirebaseCrashlyticsService
    {
        public void LogEvent(string strEvent) => HostPlatform.WriteLog("crashlytics " + strEvent);

        public void RecordException(string e) => HostPlatform.WriteLog("crashlytics excepción " + e);

        public void SetCustomKey(string key, string strValue) => HostPlatform.WriteLog("crashlytics " + key + "=" + strValue);

        public void SendUnsentReports()
        {
        }
    }

    /// <summary>
    /// The phone's camera app: the photo is the picture in front of the camera, copied into the data
    /// folder; null when the camera sees nothing (the user backs out).
    /// </summary>
    class ImageCaptureHost : IImageCapture
    {
        public Task<FileResult> CapturePhotoAsync()
        {
            if (!MediaPicker.IsCaptureSupported)
                throw new FeatureNotSupportedException();
            if (!DeviceState.PermissionsGranted)
                throw new PermissionException("Camera permission was not granted: Denied");
            string imagen = DeviceState.CameraPicture;
            if (string.IsNullOrEmpty(imagen) || !File.Exists(imagen))
                return Task.FromResult<FileResult>(null);
            string copia = Path.Combine(FileSystem.AppDataDirectory, "captura" + Path.GetExtension(imagen));
            File.Copy(imagen, copia, true);
            return Task.FromResult(new FileResult(copia));
        }
    }
}
