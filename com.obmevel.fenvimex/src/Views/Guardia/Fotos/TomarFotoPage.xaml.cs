/*
 * Shows a camera preview that captures one photo for the image type held in the view model's
 * TipoImagen, saves it as a JPEG in the app data directory and then navigates on. OnAppearing
 * builds a fresh CameraView in gridPhoto when a type is set; otherwise it shows a placeholder and
 * an error alert. OnDisappearing tears the preview down. The view model's TomarFotografia event
 * triggers OnCapturarFoto, which plays a shutter sound and fires the camera.
 * CameraView_MediaCaptured then resizes, rotates and writes the bytes, and routes to the profile
 * editor or the photo editor.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.IO;
using SkiaSharp;
using System.Reflection;
using Plugin.SimpleAudioPlayer;

namespace com.obmevel.fenvimex.Views.Guardia.Fotos
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TomarFotoPage : ContentPage
    {
        /// <summary>
        /// Set when a capture starts and cleared only in OnAppearing, so repeated capture requests
        /// during one visit are ignored.
        /// </summary>
        bool isWorking;
        /// <summary>
        /// True while the rear camera is selected; OnTorch turns the flash on only when this is
        /// true.
        /// </summary>
        bool cameraBack;
        TomarFotoViewModel viewModel;
        /// <summary>
        /// Created anew in OnAppearing and set to null on teardown or when the placeholder replaces
        /// it; every handler checks it for null, so events that arrive after that do nothing.
        /// </summary>
        Xamarin.CommunityToolkit.UI.Views.CameraView camera;
        /// <summary>
        /// Toggle state of the flash button; forced to false when switching to the front camera.
        /// </summary>
        bool flashActive;
        public TomarFotoPage()
        {
            InitializeComponent();
            camera = null;
            cameraBack = true;
            flashActive = false;
            this.isWorking = false;

            ButtonAddDatosQRVisita.IsEnabled = true;
            // The BindingContext must already be a TomarFotoViewModel set by the XAML; if the cast
            // gives null, the subscription on the next line throws.
            viewModel = BindingContext as TomarFotoViewModel;
            // Subscribed once in the constructor, so capture requests from the view model reach
            // this page for its whole lifetime.
            viewModel.TomarFotografia += OnCapturarFoto;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ButtonAddDatosQRVisita.IsEnabled = true;
            // An empty type leaves no file name to save to, so the page shows the spinner
            // placeholder, disables the capture button and leaves through MostrarError.
            if (string.IsNullOrEmpty(viewModel.TipoImagen))
            {
                CreateImage();
                ButtonAddDatosQRVisita.IsEnabled = false;
                // Not awaited, so OnAppearing finishes while the alert is still showing.
                MostrarError();
            }
            else
            {
                // Clearing first removes any placeholder or preview left from an earlier visit, so
                // the grid holds a single camera.
                gridPhoto.Children.Clear();
                // Each visit starts on the rear camera with flash off, matching the FlashMode set
                // below.
                cameraBack = true;
                flashActive = false;
                flashButton.IsVisible = true;
                noFlashButton.IsVisible = true;
                camera = new Xamarin.CommunityToolkit.UI.Views.CameraView();
                camera.IsVisible = true;
                camera.CaptureMode = Xamarin.CommunityToolkit.UI.Views.CameraCaptureMode.Photo;
                camera.FlashMode = Xamarin.CommunityToolkit.UI.Views.CameraFlashMode.Off;
                // Detached in OnDisappearing and CreateImage before the reference is dropped.
                camera.MediaCaptured += CameraView_MediaCaptured;
                camera.BackgroundColor = (Color)Application.Current.Resources["LightThemeTextColor4"];
                gridPhoto.Children.Add(camera, 0, 0);
            }
            isWorking = false;
        }

        protected override void OnDisappearing()
        {
            // Releasing the preview on leave lets OnAppearing build a new one when the page
            // returns.
            if (camera != null)
            {
                gridPhoto.Children.Clear();
                camera.MediaCaptured -= CameraView_MediaCaptured;
                camera = null;
            }
            base.OnDisappearing();
        }

        private void OnCancelar(object sender, EventArgs e)
        {
            string newFile = null;
            // Maps the type to the same file names EscribeArchivoPhoto uses; an unknown type
            // leaves newFile null and nothing is deleted. Cancelling removes any photo of this
            // type saved earlier, then goes back one level.
            switch(viewModel.TipoImagen)
            {
                case "IDVEHICULO1":
                    newFile = System.IO.Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "FOTOIDVEHICULO1.jpg");
                    break;
                case "PLACAS1":
                    newFile = System.IO.Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "FOTOPLACAS1.jpg");
                    break;
                case "IDPEATONAL1":
                    newFile = System.IO.Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "FOTOIDPEATONAL1.jpg");
                    break;
                case "FOTOGUARDIA":
                    newFile = System.IO.Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "FOTOGUARDIA.jpg");
                    break;
            }
            if(!string.IsNullOrEmpty(newFile))
            {
                EraseFile(newFile);
            }
            Shell.Current.GoToAsync("..");
        }

        private void OnCameraType(object sender, EventArgs e)
        {
            if(camera != null)
            {
                // Example: starting on the rear camera, one tap switches to the front camera and
                // turns the flash off; a second tap returns to the rear camera with the flash
                // still off until OnTorch is tapped.
                cameraBack = !cameraBack;
                if(cameraBack)
                {
                    camera.CameraOptions = Xamarin.CommunityToolkit.UI.Views.CameraOptions.Rear;

                }
                else
                {
                    camera.CameraOptions = Xamarin.CommunityToolkit.UI.Views.CameraOptions.Front;
                    camera.FlashMode = Xamarin.CommunityToolkit.UI.Views.CameraFlashMode.Off;
                    // noFlashButton is hidden only while the flash is on (see OnTorch), so this
                    // restores the icons when the camera switches with the flash on.
                    if(noFlashButton.IsVisible == false)
                    {
                        ShowNoFlash();
                    }
                    flashActive = false;
                }
            }
        }

        private void OnTorch(object sender, EventArgs e)
        {
            if(camera != null)
            {
                flashActive = !flashActive;
                // On the front camera the toggle still flips flashActive, but the else branch
                // keeps the flash off. Example: with cameraBack false, flashActive going from
                // false to true still sets Off and calls ShowNoFlash.
                if(flashActive && cameraBack)
                {
                    camera.FlashMode = Xamarin.CommunityToolkit.UI.Views.CameraFlashMode.On;
                    noFlashButton.IsVisible = false;
                }
                else
                {
                    camera.FlashMode = Xamarin.CommunityToolkit.UI.Views.CameraFlashMode.Off;
                    ShowNoFlash();

                }
            }
        }

        /// <summary>
        /// Deletion errors are swallowed so cancelling always goes on to navigate back.
        /// </summary>
        private void EraseFile(string newFile)
        {
            try
            {
                if (System.IO.File.Exists(newFile))
                {
                    System.IO.File.Delete(newFile);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Hides the flash icon for 50 ms, then shows both icons again; noFlashButton ends visible
        /// either way.
        /// </summary>
        private async System.Threading.Tasks.Task ShowNoFlash()
        {
            flashButton.IsVisible = false;
            noFlashButton.IsVisible = true;
            await System.Threading.Tasks.Task.Delay(50);
            flashButton.IsVisible = true;
            noFlashButton.IsVisible = true;
        }

        /// <summary>
        /// Replaces the preview with a background image and a running spinner in the same cell. It
        /// is used while a capture is processed or when no type is set. Detaching the event first
        /// stops a later MediaCaptured from the dropped camera from running.
        /// </summary>
        private void CreateImage()
        {
            gridPhoto.Children.Clear();
            if (camera != null)
            {
                camera.MediaCaptured -= CameraView_MediaCaptured;
                camera = null;
            }
            Image img = new Image();
            img.IsVisible = true;
            img.BackgroundColor = (Color)Application.Current.Resources["LightThemeTextColor4"];
            ActivityIndicator ai = new ActivityIndicator { Color = (Color)Application.Current.Resources["CommonTextColor"], IsRunning = true, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center };
            gridPhoto.Children.Add(img, 0, 0);
            gridPhoto.Children.Add(ai, 0, 0);
        }

        /// <summary>
        /// Both error paths leave the page once the alert is dismissed.
        /// </summary>
        private async System.Threading.Tasks.Task MostrarError()
        {
            await DisplayAlert("Atención", "No se pudo establecer el tipo de imágen a capturar.\nFavor de volver a intentarlo.", "Ok");
            await Shell.Current.GoToAsync("..");
        }

        private async System.Threading.Tasks.Task MostrarErrorCaptura()
        {
            await DisplayAlert("Atención", "No se pudo capturar la imágen.\nFavor de volver a intentarlo.", "Ok");
            await Shell.Current.GoToAsync("..");
        }

        private void OnCapturarFoto(object sender, EventArgs e)
        {
            // The flag blocks a second shutter until the page appears again, and the capture
            // button is disabled to match.
            if (!isWorking)
            {
                isWorking = true;
                ButtonAddDatosQRVisita.IsEnabled = false;
                if (camera != null)
                {
                    // PlayBeepSound swallows its own errors, so a sound failure never stops the
                    // shutter.
                    PlayBeepSound();
                    // The result arrives later through CameraView_MediaCaptured.
                    camera.Shutter();
                }
            }

        }

        private void PlayBeepSound()
        {
            try
            {
                // The shared player instance is loaded with the shutter clip again on every
                // capture.
                var player = CrossSimpleAudioPlayer.Current;
                var audioStream = GetStreamFromFile("camerashutter.mp3");
                if (player.Load(audioStream))
                {
                    player.Play();
                }
            }
            catch (Exception) { }

        }


        private Stream GetStreamFromFile(string filename)
        {
            var assembly = typeof(App).GetTypeInfo().Assembly;
            // The resource name is the namespace prefix followed by the file name, looked up in
            // the assembly that defines App.
            return assembly.GetManifestResourceStream(LocalConstants.MANIFEST_RESOURCES_NAMESPACE + filename);
        }

        private void CameraView_OnAvailable(object sender, bool e)
        {
        }

        private void CameraView_MediaCaptured(object sender, Xamarin.CommunityToolkit.UI.Views.MediaCapturedEventArgs e)
        {
            if (camera != null)
            {
                var mode = camera.CaptureMode;
                // A capture without image data shows the capture error and leaves the page.
                if (e != null && e.ImageData != null)
                {
                    byte[] resizedImage = null;
                    // Swaps the preview for the spinner; this also drops the camera reference, so
                    // later events from it are ignored.
                    CreateImage();
                    ImageManipulation.Class.ImageResizerFunctions imgrsz = new ImageManipulation.Class.ImageResizerFunctions();
                    var tipo = viewModel.TipoImagen;
                    // Profile photos go through ResizeProfileImage; every other type goes through
                    // ResizeImageToUpload.
                    if ("FOTOGUARDIA".CompareTo(tipo) == 0)
                    {
                        resizedImage = imgrsz.ResizeProfileImage(e.ImageData);
                    }
                    else
                    {
                        resizedImage = imgrsz.ResizeImageToUpload(e.ImageData);
                    }
                    // Rotation is applied after resizing, using the angle reported with the
                    // capture. An empty path from EscribeArchivoPhoto means the type was unknown
                    // or the write failed.
                    var newFile = EscribeArchivoPhoto(DoRotation(resizedImage, (float)e.Rotation));
                    if (!string.IsNullOrEmpty(newFile))
                    {
                        if ("FOTOGUARDIA".CompareTo(tipo) == 0)
                        {
                            // The profile photo goes to the profile editor; other types pass their
                            // type in the query so the editor can open the matching file.
                            Shell.Current.GoToAsync("ProfileEdit");
                        }
                        else
                        {
                            Shell.Current.GoToAsync("EditarFotoCapturada?tipoImagen=" + tipo);
                        }
                    }
                    else
                    {
                        MostrarError();
                    }
                }
                else
                {
                    MostrarErrorCaptura();
                }
            }
        }

        /// <summary>
        /// Decodes the bytes, rotates the bitmap and re-encodes it as JPEG at quality 100; null
        /// input is returned unchanged.
        /// </summary>
        private byte[] DoRotation(byte[] data, float rotation)
        {
            byte[] dataToSend = data;

            if (data != null)
            {
                using (var sourceB = SKBitmap.Decode(data))
                using (var rotated = Rotate(sourceB, rotation))
                using (var image = SKImage.FromBitmap(rotated))
                using (SKData d = image.Encode(SKEncodedImageFormat.Jpeg, 100))
                {
                    {
                        using (var strm = d.AsStream())
                        using (var mStream = new MemoryStream())
                        {
                            strm.CopyTo(mStream);

                            dataToSend = mStream.ToArray();
                        }
                    }
                };
            }
            return dataToSend;
        }

        public SKBitmap Rotate(SKBitmap bitmap, double angle)
        {
            // The new bitmap is sized to the rotated bounding box. Example: a 400×300 bitmap at 90
            // degrees has sine 1 and cosine near 0, giving 300×400; at 0 degrees it stays 400×300.
            double radians = System.Math.PI * angle / 180;
            float sine = (float)System.Math.Abs(System.Math.Sin(radians));
            float cosine = (float)System.Math.Abs(System.Math.Cos(radians));
            int originalWidth = bitmap.Width;
            int originalHeight = bitmap.Height;
            int rotatedWidth = (int)(cosine * originalWidth + sine * originalHeight);
            int rotatedHeight = (int)(cosine * originalHeight + sine * originalWidth);

            var rotatedBitmap = new SKBitmap(rotatedWidth, rotatedHeight);

            using (var surface = new SKCanvas(rotatedBitmap))
            {
                // Moves the origin to the new centre, rotates around it, then shifts back by half
                // the source size, so the source is drawn centred in the new bounds.
                surface.Translate(rotatedWidth / 2, rotatedHeight / 2);
                surface.RotateDegrees((float)angle);
                surface.Translate(-originalWidth / 2, -originalHeight / 2);
                surface.DrawBitmap(bitmap, new SKPoint());
            }
            return rotatedBitmap;
        }

        /// <summary>
        /// Returns the full path written, or null when the type has no file name or the write
        /// fails.
        /// </summary>
        private string EscribeArchivoPhoto(byte[] imageData)
        {
            string newFile = null;
            switch (viewModel.TipoImagen)
            {
                case "IDVEHICULO1":
                    newFile = System.IO.Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "FOTOIDVEHICULO1.jpg");
                    break;
                case "PLACAS1":
                    newFile = System.IO.Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "FOTOPLACAS1.jpg");
                    break;
                case "IDPEATONAL1":
                    newFile = System.IO.Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "FOTOIDPEATONAL1.jpg");
                    break;
                case "FOTOGUARDIA":
                    newFile = System.IO.Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "FOTOGUARDIA.jpg");
                    break;
            }
            try
            {
                if (!string.IsNullOrEmpty(newFile))
                {
                    // The old file is deleted first because File.OpenWrite does not truncate; a
                    // shorter new image would otherwise keep trailing bytes of the old one.
                    if (System.IO.File.Exists(newFile))
                    {
                        System.IO.File.Delete(newFile);
                    }
                    using (MemoryStream memStream = new MemoryStream(imageData))
                    {
                        using (FileStream writeStream = System.IO.File.OpenWrite(newFile))
                        {
                            memStream.CopyTo(writeStream);
                            memStream.Flush();
                        }
                    }
                }
            }
            catch (Exception)
            {
                // On any write failure the partial file is removed and null is returned, so the
                // caller reports the failure through MostrarError.
                try
                {
                    if (System.IO.File.Exists(newFile))
                    {
                        System.IO.File.Delete(newFile);
                    }
                }
                catch (Exception) { }
                newFile = null;
            }
            return newFile;
        }
    }
}
