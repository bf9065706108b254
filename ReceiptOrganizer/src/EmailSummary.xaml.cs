/*
 * Sends a summary of saved receipts for a date range to one email address through the
 * ReceiptService client. The address is typed or picked with the contact chooser. The send button
 * reads the receipts between the two date pickers from the local database, copies them into
 * service records and starts the asynchronous call. On success the completion handler writes an
 * EmailLog row naming the recipient, which CommonHelper.ValidateAccess counts when it decides
 * trial access, and on both outcomes it re-enables the page.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using ReceiptOrganizer.ReceiptService;
using DataLibrary;

namespace ReceiptOrganizer
{
    public partial class EmailSummary : PhoneApplicationPage
    {
        EmailAddressChooserTask emailAddressChooserTask;
        Service1Client SClient;
        public EmailSummary()
        {
            InitializeComponent();

            // Sets the start of the range to 30 days before the current time, time of day
            // included.
            FromDate.Value = DateTime.Now.Subtract(TimeSpan.FromDays(30));
            
            emailAddressChooserTask = new EmailAddressChooserTask();
            this.emailAddressChooserTask.Completed +=
                new EventHandler<EmailResult>(emailAddressChooserTask_Completed);

            // One client is kept for the page's lifetime, so the completion event wired here once
            // fires for every send made from this page.
            SClient = new Service1Client();
            SClient.SendSummaryCompleted += new EventHandler<SendSummaryCompletedEventArgs>(SClient_SendSummaryCompleted);
        }

        private void emailAddressChooserTask_Completed(object sender, EmailResult e)
        {
            // A null or empty address from the chooser leaves any typed address in place.
            if (!string.IsNullOrEmpty(e.Email))
            {
                ToEmail.Text = e.Email;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            emailAddressChooserTask.Show();
        }
        

        private void SendEmail_Click(object sender, RoutedEventArgs e)
        {
            // Only emptiness is checked, so any non-empty text goes to the service as the address.
            if (!string.IsNullOrEmpty(ToEmail.Text))
            {
                using (ReceiptContext con = new ReceiptContext(ReceiptContext.DBConnectionString))
                {
                    if (con.DatabaseExists())
                    {
                        // The range includes both ends and results come back oldest first, so the
                        // summary lists receipts in creation order.
                        var data = con.ReceiptDetails.Where(a => a.TimeCreated >= FromDate.Value
                            && a.TimeCreated <= ToDate.Value).OrderBy(a=> a.TimeCreated).ToList();
                        
                        ReceiptDataToSend[] Receiptd;
                        if (data.Count > 0)
                        {
                            // With three matching receipts the array has length 3, and the counter
                            // i fills indexes 0, 1 and 2.
                            Receiptd = new ReceiptDataToSend[data.Count];
                            int i = 0;
                            foreach(var r in data)
                            {
                                Receiptd[i] = new ReceiptDataToSend();
                                Receiptd[i].Amount = r.Amount;
                                Receiptd[i].CategoryName = r.Category;
                                Receiptd[i].StoreName = r.StoreName;
                                // Only the date part is sent, formatted by the current culture.
                                Receiptd[i].CreateDate = r.TimeCreated.ToShortDateString();
                                i++;
                            }

                            try
                            {
                                // The page is disabled before the async call and re-enabled in
                                // the completed handler, so no second send can start meanwhile.
                                this.EmailProgress.Visibility = System.Windows.Visibility.Visible;
                                this.IsEnabled = false;
                                // Both range bounds also go to the service as short date strings.
                                SClient.SendSummaryAsync(ToEmail.Text, Receiptd,
                                    FromDate.Value.Value.ToShortDateString(),
                                    ToDate.Value.Value.ToShortDateString());
                            }
                            catch
                            {
                                // This catch only sees exceptions thrown while the call is being
                                // started; failures during the send arrive later as e.Error in the
                                // completed handler.
                                MessageBox.Show("There was error in sending email. please try again");
                                this.EmailProgress.Visibility = System.Windows.Visibility.Collapsed;
                                this.IsEnabled = true;
                            }
                        }
                        else
                        {
                            MessageBox.Show("No Receipts to send in the specified range");
                        }

                    }
                    else
                    {
                        MessageBox.Show("No receipts are saved yet");
                    }
                }
                
                
            }
            else
            {
                MessageBox.Show("Please enter or pick a valid email address");
            }
        }

        void SClient_SendSummaryCompleted(object sender, SendSummaryCompletedEventArgs e)
        {
            if (e.Error == null)
            {

                // The log is written only after a successful send, and an exception while creating
                // the database or saving the row is swallowed, so the success message still shows.
                using (var context = new ReceiptContext(ReceiptContext.DBConnectionString))
                {
                    try
                    {
                        if (!context.DatabaseExists())
                        {
                            context.CreateDatabase();
                        }

                        // The page stays disabled until this handler ends, so ToEmail.Text still
                        // holds the address that was sent.
                        EmailLog log = new EmailLog { SummaryRecepient = ToEmail.Text };
                        context.EmailLogs.InsertOnSubmit(log);
                        context.SubmitChanges();
                    }
                    catch (Exception)
                    {
                    }
                }


                MessageBox.Show("Mail Sent. You can use the back button to go to main page.");
            }
            else
            {
                MessageBox.Show("Failed to send email");
            }

            // Runs after both success and failure and undoes the disabling done before the call.
            this.EmailProgress.Visibility = System.Windows.Visibility.Collapsed;
            this.IsEnabled = true;
        }
    }
}
