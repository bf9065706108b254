/*
 * Lets the user attach a receipt photo from the camera or gallery, or view a saved receipt, then
 * edit its store, category, amount and date. On save it writes the image and a 100x150 JPEG
 * thumbnail to isolated storage and inserts or updates a row in the local ReceiptContext database.
 * The row is keyed by the image file name. OnNavigatedTo reads the query string to choose new or
 * existing mode, CaptureReceiptFile fills the shared photo buffer, and SubmitReceipt_Click saves
 * it. The email menu item loads the image if needed and opens the popup, whose send button calls
 * the remote service asynchronously and logs the recipient when the call succeeds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using ReceiptOrganizer.ReceiptService;

using DataLibrary;
using System.Data.Linq;
namespace ReceiptOrganizer

{
    public partial class CaptureReceipt : PhoneApplicationPage
    {
        /// <summary>
        /// Built-in store names plus the distinct store names of saved receipts, rebuilt on each
        /// navigation and bound to the Store picker.
        /// </summary>
        List<string> StoreNames;
        List<string> CategoryNames;
        /// <summary>
        /// Isolated storage file name of the receipt image and also the key that finds its database
        /// row. It comes from the query string for an existing receipt, is set to a fresh GUID when
        /// a new one is saved, and is null before that.
        /// </summary>
        string ImageName;
        /// <summary>
        /// Chooses between inserting and updating on save. It is cleared after the first successful
        /// insert, so a second Save updates the same row instead of adding another.
        /// </summary>
        bool IsNewReceipt;
        /// <summary>
        /// Set once a photo is chosen, so that later OnNavigatedTo calls do not re-read the query
        /// string and reset the form with the photo on it.
        /// </summary>
        private bool IsCameraCaptureCompleted=false;

        /// <summary>
        /// Raw photo bytes from the camera or chooser, or read back from storage before emailing.
        /// Null means no photo yet, which SubmitReceipt_Click uses to pick its error message.
        /// </summary>
        private byte[] bytes;
        #region Constructor
        /// <summary>
        /// Selects which pair of controls GetTextBoxValues reads. Store is 1, so Category is 2.
        /// </summary>
        private enum TextBoxes
        {
            Store=1,Category
        }
        CameraCaptureTask cameraCaptureTask;
        /// <summary>
        /// Hooks the popup's send and cancel buttons and the hardware back key once, when the page
        /// is built.
        /// </summary>
        public CaptureReceipt()
        {
            InitializeComponent();
            this.popupControl.SendEmail.Click += new RoutedEventHandler(SendEmail_Click);
            this.popupControl.Cancel.Click += new RoutedEventHandler(Cancel_Click);
            base.BackKeyPress+= new EventHandler<CancelEventArgs>(CaptureReceipt_BackKeyPress);
            
        }

        void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.ToEmailCollectorPopUp.IsOpen = false;
            
        }
        /// <summary>
        /// While the email popup is open, Back only closes it and cancels the navigation. Otherwise
        /// the default back navigation runs.
        /// </summary>
        void CaptureReceipt_BackKeyPress(object sender, CancelEventArgs e)
        {
            if (this.ToEmailCollectorPopUp.IsOpen)
            {
                this.ToEmailCollectorPopUp.IsOpen = false;
                e.Cancel = true;
            }
            
        }
        #endregion


        #region Page Navigation

        /// <summary>
        /// The store and category lists are rebuilt on every arrival. Form setup is skipped when
        /// returning from the date picker or after a photo was captured, because that would
        /// overwrite what the user entered.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {

            LoadStoresAndCategories();
            if (!DateValueChanged&&!IsCameraCaptureCompleted)
            {
                
                
                // The query string must hold IsNewReceipt, or the lookup throws. Convert.ToBoolean
                // expects text such as "True" or "False".
                IsNewReceipt = Convert.ToBoolean(this.NavigationContext.QueryString["IsNewReceipt"]);
                if (IsNewReceipt)
                {
                    newIMageStackPanel.Visibility = Visibility.Visible;
                    btnFromGallery.IsEnabled = true;
                    btnPictureTake.IsEnabled = true;
                    btnPictureTake.Visibility = Visibility.Visible;
                    btnFromGallery.Visibility = Visibility.Visible;

                    // In new mode the editable pickers are shown and the read-only text boxes
                    // hidden.
                    Category.Visibility = Visibility.Visible;
                    CategoryTextBox.Visibility = Visibility.Collapsed;
                    Store.Visibility = Visibility.Visible;
                    StoreTextBox.Visibility = Visibility.Collapsed;


                }
                else
                {
                    //Show the selected recepit image and corresponding details


                    ImageName = this.NavigationContext.QueryString["ImageName"];
                    // In existing mode the photo buttons are hidden and disabled, so the stored
                    // image cannot be replaced.
                    newIMageStackPanel.Visibility = Visibility.Collapsed;
                    btnFromGallery.IsEnabled = false;
                    btnPictureTake.IsEnabled = false;

                    btnPictureTake.Visibility = Visibility.Collapsed;
                    btnFromGallery.Visibility = Visibility.Collapsed;
                    using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        using (var receipts = new ReceiptContext(ReceiptContext.DBConnectionString))
                        {
                            // Single throws unless exactly one row has this image name, so each
                            // image file must map to one receipt.
                            ReceiptDetail receiptDetail = receipts.ReceiptDetails.Where(a => a.ImageName == ImageName).Single();
                            IsolatedStorageFileStream fileStream = isoStore.OpenFile(ImageName, System.IO.FileMode.Open);
                            BitmapImage fileImage = new BitmapImage();
                            fileImage.SetSource(fileStream);
                            myImage.Source = fileImage;
                            // Saved values go into the read-only text boxes. Tapping one swaps in
                            // its picker through the handlers at the end of the class.
                            Category.Visibility = Visibility.Collapsed;
                            CategoryTextBox.Visibility = Visibility.Visible;
                            Store.Visibility = Visibility.Collapsed;
                            StoreTextBox.Visibility = Visibility.Visible;

                            Amt.Text = receiptDetail.Amount;
                            StoreTextBox.Text = receiptDetail.StoreName;
                            CategoryTextBox.Text = receiptDetail.Category;
                            ReceiptDate.Value = receiptDetail.TimeCreated;
                            fileStream.Close();
                        }

                    }
                    // The panel hidden above is shown again, so in existing mode it ends up
                    // visible.
                    newIMageStackPanel.Visibility = Visibility.Visible;
                }
            
            }
        }

        /// <summary>
        /// Merges the built-in lists with names already used in saved receipts. Example: if saved
        /// receipts use one built-in store and one new name "X", only "X" is appended, because
        /// Except drops names already in the list and duplicates.
        /// </summary>
        private void LoadStoresAndCategories()
        {
            StoreNames = new List<string>() { "Fred Meyer", "Costco", "Safeway", "Walmart", "Target", "Tops", "Trader Joes" };

            CategoryNames = new List<string>() { "Grocery", "Electronics", "General", "Miscellaneous", "Clothing" };

            using (ReceiptContext db = new ReceiptContext(ReceiptContext.DBConnectionString))
            {
                // On first run there is no database yet, so only the built-in names are offered.
                if (db.DatabaseExists() && db.ReceiptDetails.Count() > 0)
                {
                    var stores = db.ReceiptDetails.Select(a => a.StoreName).Distinct();
                    var userStores = stores.AsEnumerable().Except(StoreNames);
                    foreach (string store in userStores)
                    {
                        StoreNames.Add(store);
                    }
                    var categories = db.ReceiptDetails.Select(a => a.Category).Distinct().AsEnumerable().Except(CategoryNames);
                    foreach (string category in categories)
                    {
                        CategoryNames.Add(category);
                    }
                }
            }

            Store.ItemsSource = this.StoreNames;
            Category.ItemsSource = this.CategoryNames;
        }
        #endregion

        /// <summary>
        /// Disables the page, the first two app bar buttons and the menu while a save or send is
        /// running. The app bar must have at least two buttons, or the index throws.
        /// </summary>
        private void ChangeState(bool Enabled)
        {

            this.IsEnabled = Enabled;
            ((ApplicationBarIconButton)ApplicationBar.Buttons[0]).IsEnabled = Enabled;
            ((ApplicationBarIconButton)ApplicationBar.Buttons[1]).IsEnabled = Enabled;
            ApplicationBar.IsMenuEnabled = Enabled;
           popupControl.IsEnabled = Enabled;
        }
        private void SubmitReceipt_Click(object sender, EventArgs e)
        {
            // Saving is refused while the email popup is open.
            if (!ToEmailCollectorPopUp.IsOpen)
            {
                ChangeState(false);
                IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication();

                
                //saving new receipt
                if (IsNewReceipt)
                {
                    bool ValidFile = false;
                    IsolatedStorageFileStream fileStreamImage = null;
                    try
                    {
                        // A new GUID per save attempt gives each image a unique file name.
                        ImageName = Guid.NewGuid().ToString();

                        #region Saving to text and image and thumbnail folders

                        

                        //save receipt image
                        fileStreamImage = isoStore.OpenFile(ImageName, System.IO.FileMode.Create);

                        fileStreamImage.Write(this.bytes, 0, this.bytes.Length);
                        // The write leaves the stream at its end; the image is decoded from the start.
                        fileStreamImage.Seek(0, SeekOrigin.Begin);

                        BitmapImage fileImage = new BitmapImage();
                        fileImage.SetSource(fileStreamImage);
                        WriteableBitmap WBI = new WriteableBitmap(fileImage);
                        // The thumbnail is resized to 100x150 and saved as JPEG at quality 85
                        // under the image name with "smaller" appended.
                        WriteableBitmap WBIThu = WBI.Resize(100, 150, WriteableBitmapExtensions.Interpolation.Bilinear);

                        IsolatedStorageFileStream fileImageStreamThu = isoStore.OpenFile(ImageName + "smaller", System.IO.FileMode.Create);

                        WBIThu.SaveJpeg(fileImageStreamThu, WBIThu.PixelWidth, WBIThu.PixelHeight, 0, 85);
                        fileImageStreamThu.Close();
                        fileStreamImage.Close();
                        // Set only after both files are written. It gates the database insert, so
                        // a failed image save adds no row.
                        ValidFile = true;
                        #endregion
                    }
                    catch (Exception)
                    {
                        // When no photo was taken or picked, bytes is null and the write above
                        // throws. That case lands here and gets its own message. The image file
                        // begun above is removed, so ImageName names no file left empty or half
                        // written.
                        if (fileStreamImage != null)
                        {
                            fileStreamImage.Close();
                            isoStore.DeleteFile(ImageName);
                        }
                        ImageName = null;
                        if (bytes == null)
                        { MessageBox.Show("Please take picture of receipt or pick from gallery before saving"); }
                        else
                        {
                            MessageBox.Show("Error in saving receipt. Please try again.");
                        }
                    }

                    //save details to DB
                    using (ReceiptContext db = new ReceiptContext(ReceiptContext.DBConnectionString))
                    {
                        #region Validate
                        // The database is created on the first save if it does not exist yet.
                        if (!db.DatabaseExists())
                        {
                            db.CreateDatabase();
                        }
                        #endregion
                        #region save to DB
                        try
                        {
                            if (ValidFile)
                            {
                                ReceiptDetail rd = new ReceiptDetail
                                {
                                    Amount = CleanValue(Amt.Text),
                                    TimeCreated = ReceiptDate.Value.Value,
                                    StoreName = CleanValue(GetTextBoxValues(TextBoxes.Store)),
                                    Category = CleanValue(GetTextBoxValues(TextBoxes.Category)),
                                    ImageName = ImageName
                                };

                                db.ReceiptDetails.InsertOnSubmit(rd);
                                db.SubmitChanges();
                                // From here on the page is in edit mode, and later saves update
                                // the row for the same ImageName.
                                IsNewReceipt = false;
                                MessageBox.Show("Receipt saved. You can use back tutton to go to main page");
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show("Error " + ex.Message + " hapenned. File not saved");

                        }
                        #endregion
                    }
                }
                    //editing existing receipt
                else
                {

                    using (ReceiptContext db = new ReceiptContext(ReceiptContext.DBConnectionString))
                    {
                        // Edit path: loads the one row for this image and overwrites its fields
                        // with the current form values.
                        ReceiptDetail rd = db.ReceiptDetails.Where(a => a.ImageName == ImageName).Single();
                        rd.Amount = CleanValue(Amt.Text);
                        rd.Category = CleanValue(GetTextBoxValues(TextBoxes.Category));
                        rd.StoreName = CleanValue(GetTextBoxValues(TextBoxes.Store));
                        // The date picker's value is nullable, and .Value throws when no date is
                        // set.
                        rd.TimeCreated = ReceiptDate.Value.Value;
                        db.SubmitChanges();
                        MessageBox.Show("Receipt saved. You can use back tutton to go to main page");
                    }
                }

                ChangeState(true);
            }
            else
            {
                MessageBox.Show("Cancel sending email before trying to save");
            }
        }

        
        /// <summary>
        /// Prefers the picker's text and falls back to the read-only text box. Example: when
        /// editing without tapping the store box, the picker text is empty, so the saved store name
        /// shown in StoreTextBox is returned.
        /// </summary>
        private string GetTextBoxValues(TextBoxes textboxnumber)
        {
            if (textboxnumber == TextBoxes.Store)
            {
                if (!string.IsNullOrEmpty(Store.Text))
                {
                    return Store.Text;
                }
                return StoreTextBox.Text;
            }
            else
            {
                if (!string.IsNullOrEmpty(Category.Text))
                {
                    return Category.Text;
                }
                return CategoryTextBox.Text;
            }
        }
        /// <summary>
        /// Only an empty string becomes "Not Specified". Null and whitespace pass through
        /// unchanged.
        /// </summary>
        private string CleanValue(string p)
        {
            if (p=="")            return "Not Specified";
            

return p;
        }

        /// <summary>
        /// A new task is created and subscribed on each click, and the photo arrives in
        /// cameraCaptureTask_Completed.
        /// </summary>
        private void btnPictureTake_Click(object sender, RoutedEventArgs e)
        {
            ///Click the camera button
            cameraCaptureTask = new CameraCaptureTask();
            cameraCaptureTask.Completed += new EventHandler<PhotoResult>(cameraCaptureTask_Completed);
            cameraCaptureTask.Show();
        }
        /// <summary>
        /// Shared by the camera and gallery paths. A cancelled or failed task leaves the page and
        /// bytes unchanged.
        /// </summary>
        private void CaptureReceiptFile(PhotoResult e)
        {
            if (e.TaskResult == TaskResult.OK)
            {
                newIMageStackPanel.Visibility = Visibility.Collapsed;
                btnPictureTake.IsEnabled = false;
                btnFromGallery.IsEnabled = false;
                btnFromGallery.Visibility = Visibility.Collapsed;
                    btnFromGallery.Visibility = Visibility.Collapsed;
                

                // Copies the whole photo into bytes in one Read, with the length cast to int.
                bytes = new byte[e.ChosenPhoto.Length];
                e.ChosenPhoto.Read(bytes, 0, (int)e.ChosenPhoto.Length);
                // The read above leaves the stream at its end; the preview decodes it from the start.
                e.ChosenPhoto.Seek(0, SeekOrigin.Begin);
                
                
                BitmapImage fileImage = new BitmapImage();
                fileImage.SetSource(e.ChosenPhoto);
                // Marks that a photo exists, so the next OnNavigatedTo keeps the form as it is.
                IsCameraCaptureCompleted = true;
                myImage.Source = fileImage;
            }

        }
        void cameraCaptureTask_Completed(object sender, PhotoResult e)
        {
            CaptureReceiptFile(e);
        }

        private void ApplicationBarIconDeleteButton_Click(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Reads the whole stream from position 0 into an array and then restores the original
        /// position, so the stream must support seeking. Example: for 5000 bytes, the first read
        /// fills 4096 and ReadByte finds more data. The buffer grows to 8192 with that byte at
        /// 4096, so the total is 4097. The next read adds 903 to reach 5000, a read of 0 ends the
        /// loop, and the result is trimmed to 5000 bytes.
        /// </summary>
        public static byte[] ReadToEnd(System.IO.Stream stream)
        {
            long originalPosition = stream.Position;
            stream.Position = 0;

            try
            {
                byte[] readBuffer = new byte[4096];

                int totalBytesRead = 0;
                int bytesRead;

                while ((bytesRead = stream.Read(readBuffer, totalBytesRead, readBuffer.Length - totalBytesRead)) > 0)
                {
                    totalBytesRead += bytesRead;

                    // When the buffer is exactly full, one byte is read ahead to tell whether more
                    // data follows before doubling. If the stream has ended, the full buffer is
                    // returned without a copy.
                    if (totalBytesRead == readBuffer.Length)
                    {
                        int nextByte = stream.ReadByte();
                        if (nextByte != -1)
                        {
                            byte[] temp = new byte[readBuffer.Length * 2];
                            Buffer.BlockCopy(readBuffer, 0, temp, 0, readBuffer.Length);
                            Buffer.SetByte(temp, totalBytesRead, (byte)nextByte);
                            readBuffer = temp;
                            totalBytesRead++;
                        }
                    }
                }

                byte[] buffer = readBuffer;
                if (readBuffer.Length != totalBytesRead)
                {
                    buffer = new byte[totalBytesRead];
                    Buffer.BlockCopy(readBuffer, 0, buffer, 0, totalBytesRead);
                }
                return buffer;
            }
            finally
            {
                stream.Position = originalPosition;
            }
        }

        /// <summary>
        /// Checks only the cellular data setting before offering email.
        /// </summary>
        private void ApplicationBarMenuItemEmail_Click(object sender, EventArgs e)
        {
            if (DeviceNetworkInformation.IsCellularDataEnabled)
            {
                // An existing receipt has no bytes in memory, so its image is read from storage
                // here once. Later sends reuse the buffer.
                if (bytes == null && !string.IsNullOrEmpty(ImageName))
                {
                    using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        IsolatedStorageFileStream fileImageStream = isoStore.OpenFile(ImageName, System.IO.FileMode.Open);
                        bytes = new byte[fileImageStream.Length];
                        bytes = ReadToEnd(fileImageStream);
                        fileImageStream.Close();
                    }
                }
                if (bytes != null && bytes.Length > 0)
                {
                // When ValidateAccess refuses another receipt email, the user may open this app's
                // marketplace page instead of the popup.
                if (CommonHelper.ValidateAccess(EmailType.Receipt))
                {
                    ToEmailCollectorPopUp.IsOpen = true;
                }
                else
                {
                    string message1 = "You have exceeded the number of emails to send from free app. Please press OK to buy the app to keep sending emails";
                    MessageBoxResult result =
                        MessageBox.Show(message1,"Buy the app", MessageBoxButton.OKCancel);
                    if (result == MessageBoxResult.OK)
                    {
                        MarketplaceDetailTask marketplaceDetailTask = new MarketplaceDetailTask();

                        marketplaceDetailTask.ContentIdentifier = CommonHelper.ContentIdentifier;
                        marketplaceDetailTask.ContentType = MarketplaceContentType.Applications;

                        marketplaceDetailTask.Show();
                    }
                }
                }
                else
                {
                    MessageBox.Show("No Image to send");
                }
            }
            else
            {
                MessageBox.Show("We required cellular data to be able to use this feature. Please enable data and try again.");

        }
}




        private void myImage_GotFocus(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Passes ImageName to the image browser page, so a new receipt can only be shown after it
        /// has been saved.
        /// </summary>
        private void ApplicationBarMenuItemShowReceiptOnly_Click(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(ImageName))
            {
                this.NavigationService.Navigate(new Uri("/ImageBrowser.xaml?ImageName=" + ImageName, UriKind.Relative));
            }
            else
            {
                MessageBox.Show("No Image to display");
            }
        }







#region Send eMail cod
       

        /// <summary>
        /// Builds the attachment name from the cleaned store, category and amount. Example: store
        /// "A", empty category and amount "12" give "ANot Specified12.jpg".
        /// </summary>
        void SendEmail_Click(object sender, RoutedEventArgs e)
        {

            if (this.popupControl.ToEmailAddress.Text != "")
            {
                this.popupControl.Progressbar.Visibility = Visibility.Visible;
                string StoreName = GetTextBoxValues(TextBoxes.Store);
                string CategoryName = GetTextBoxValues(TextBoxes.Category);
                string FileName = CleanValue(StoreName) + CleanValue(CategoryName) + CleanValue(Amt.Text) + ".jpg";
                try
                {
                    // Each send makes a new client held in RC, and it reports back through
                    // RC_SendEmailCompleted.
                    RC = new Service1Client();
                    RC.SendEmailCompleted += new EventHandler<SendEmailCompletedEventArgs>(RC_SendEmailCompleted);
                    ChangeState(false);

                    // The call is asynchronous, so the catch below only sees failures raised while
                    // starting it. The page stays disabled until the completion handler re-enables
                    // it.
                    RC.SendEmailAsync(bytes, this.popupControl.ToEmailAddress.Text, FileName);

                }
                catch
                {
                    MessageBox.Show("There was error in sending mail. Please try again");
                    this.popupControl.Progressbar.Visibility = Visibility.Collapsed;
                    ChangeState(true);

                }

            }
            else
            {
                MessageBox.Show("Please pick or type the email address and try again.");
            }
            

        }

        Service1Client RC;
        /// <summary>
        /// Success needs both no error and a true result from the service. Then the recipient is
        /// logged to EmailLogs, and any logging failure is swallowed so the success message still
        /// shows.
        /// </summary>
        void RC_SendEmailCompleted(object sender, SendEmailCompletedEventArgs e)
        {
            this.popupControl.Progressbar.Visibility = Visibility.Collapsed;
            if (e.Error==null&&e.Result)
            {
                using (ReceiptContext db = new ReceiptContext(ReceiptContext.DBConnectionString))
                {
                    #region Validate
                    try
                    {

                        if (!db.DatabaseExists())
                        {
                            db.CreateDatabase();

                        }
                        EmailLog emailLog = new EmailLog()
                        {

                            ReceiptRecepient = this.popupControl.ToEmailAddress.Text
                        };
                        db.EmailLogs.InsertOnSubmit(emailLog);
                        db.SubmitChanges();
                    }
                    catch
                    {

                    }
                #endregion
                }
                MessageBox.Show("Mail Sent Succesfully"); 
            }
            else
            {
                MessageBox.Show("Error in sending email. Please try later");
            }
            ChangeState(true);
            // The popup closes and the page is re-enabled whatever the outcome.
            ToEmailCollectorPopUp.IsOpen = false;
        }
        void RC_DoWorkCompleted(object sender, AsyncCompletedEventArgs e)
        {

            
        }

#endregion

        /// <summary>
        /// The gallery path ends in the same CaptureReceiptFile as the camera path.
        /// </summary>
        private void btnFromGallery_Click(object sender, RoutedEventArgs e)
        {
            PhotoChooserTask PCT = new PhotoChooserTask();
            PCT.Completed += new EventHandler<PhotoResult>(PCT_Completed);
            PCT.Show();
        }
        void PCT_Completed(object sender, PhotoResult e)
        {
            CaptureReceiptFile(e);}

        /// <summary>
        /// Set when the date picker changes and not reset in this class. It keeps later arrivals,
        /// such as the return from the picker page, from resetting the form.
        /// </summary>
        private bool DateValueChanged;
        private void ReceiptDate_ValueChanged(object sender, DateTimeValueChangedEventArgs e)
        {
            DateValueChanged = true;
        }

        /// <summary>
        /// Tapping the read-only box copies its value into the editable picker and swaps which one
        /// is visible.
        /// </summary>
        private void StoreTextBox_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Store.Text = StoreTextBox.Text;
            Store.Visibility = Visibility.Visible;
            StoreTextBox.Visibility = Visibility.Collapsed;
        }

        private void CategoryTextBox_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Category.Text = CategoryTextBox.Text;
            Category.Visibility = Visibility.Visible;
            CategoryTextBox.Visibility = Visibility.Collapsed;
        }
    }
}
