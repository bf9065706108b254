/*
 * Shows one receipt image from isolated storage, named by the ImageName query string value, and
 * lets touch gestures move and zoom it through the transform element. Tap clears translation,
 * double tap resets scale, and hold resets translation, scale and rotation. A pinch scales
 * relative to the scale at its start.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.Windows.Media.Imaging;
using System.IO.IsolatedStorage;
using System.IO;
using GestureEventArgs = Microsoft.Phone.Controls.GestureEventArgs;


namespace ReceiptOrganizer
{
    public partial class ImageBrowser : PhoneApplicationPage
    {
        public ImageBrowser()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // The value is used as a file path inside the application's isolated store.
            string s = this.NavigationContext.QueryString["ImageName"];

            if (!string.IsNullOrEmpty(s))
            {
                var file = IsolatedStorageFile.GetUserStoreForApplication();
                var fs = file.OpenFile(s, FileMode.Open);
                // The whole file is read into memory, so the storage stream can be disposed before
                // the bitmap decodes from a memory stream.
                byte[] ImageByteArray = new byte[fs.Length];
                BitmapImage b = new BitmapImage();
                fs.Read(ImageByteArray, 0, ImageByteArray.Length);
                fs.Dispose();
                MemoryStream m = new MemoryStream(ImageByteArray);
                b.SetSource(m);
                ReceiptImage.Source = b;
            }
        }

        double initialScale;
        double currentScale;

        private void OnDragStarted(object sender, DragStartedGestureEventArgs e)
        {
        }

        private void OnDragDelta(object sender, DragDeltaGestureEventArgs e)
        {
        }

        private void OnDragCompleted(object sender, DragCompletedGestureEventArgs e)
        {
        }

        private void OnTap(object sender, GestureEventArgs e)
        {
            transform.TranslateX = transform.TranslateY = 0;
        }

        private void OnDoubleTap(object sender, GestureEventArgs e)
        {
            transform.ScaleX = transform.ScaleY = 1;
        }

        private void OnHold(object sender, GestureEventArgs e)
        {
            transform.TranslateX = transform.TranslateY = 0;
            transform.ScaleX = transform.ScaleY = 1;
            transform.Rotation = 0;
        }

        private void OnPinchStarted(object sender, PinchStartedGestureEventArgs e)
        {
            // Both fields record the scale at pinch start, and each delta multiplies this starting
            // scale, not the previous delta's result.
            initialScale = transform.ScaleX;
            currentScale = transform.ScaleX;
        }

        private void OnPinchDelta(object sender, PinchGestureEventArgs e)
        {

            // Scaling applies while pinching outward or while the last scale is above 1. From a
            // starting scale of 1, a ratio of 1.5 gives 1.5. A ratio of 0.8 then gives 0.8,
            // because the last scale was above 1. A later ratio of 0.7 changes nothing, since
            // neither test holds.
            if ((e.DistanceRatio > 1 ) || (currentScale > 1 ))
            {
                transform.ScaleX = transform.ScaleY = currentScale = initialScale * e.DistanceRatio;
            }

        }

        private void OnPinchCompleted(object sender, PinchGestureEventArgs e)
        {
        }

        private void GestureListener_Tap(object sender, GestureEventArgs e)
        {
           
        }
   }
}
