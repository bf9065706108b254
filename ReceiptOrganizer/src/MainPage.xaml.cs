/*
 * Lists the saved receipts, newest first, each as one line of text, and leads from it to the
 * capture page (for a chosen receipt or a new one) and to the e-mail summary page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using DataLibrary;

namespace ReceiptOrganizer
{
    public partial class MainPage : PhoneApplicationPage
    {
        /// <summary>
        /// Kept in the same order as the list's rows, so a row's SelectedIndex indexes straight
        /// into it; it is replaced on each visit.
        /// </summary>
        List<ReceiptDetail> receipts;

        public MainPage()
        {
            InitializeComponent();
        }

        // The list is read again each time the page is shown, so a receipt saved or changed meanwhile appears.
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            using (var db = new ReceiptContext(ReceiptContext.DBConnectionString))
            {
                // Until the database file exists, nothing has been saved, so the list is empty and
                // no table is queried.
                receipts = db.DatabaseExists() ? db.ReceiptDetails.OrderByDescending(a => a.TimeCreated).ToList() : new List<ReceiptDetail>();
            }
            ReceiptList.ItemsSource = receipts.Select(a => a.StoreName + " " + a.Amount + " " + a.TimeCreated.ToShortDateString()).ToList();
        }

        private void ReceiptList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // An index of -1 means no row is selected, and then nothing happens.
            if (ReceiptList.SelectedIndex >= 0)
            {
                // The image name is escaped because it travels as a query-string value, and it is
                // the only thing passed to identify the chosen receipt.
                NavigationService.Navigate(new Uri("/CaptureReceipt.xaml?IsNewReceipt=false&ImageName=" + Uri.EscapeDataString(receipts[ReceiptList.SelectedIndex].ImageName), UriKind.Relative));
            }
        }

        private void NewReceipt_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/CaptureReceipt.xaml?IsNewReceipt=true", UriKind.Relative));
        }

        private void Summary_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/EmailSummary.xaml", UriKind.Relative));
        }
    }
}
