/*
 * Pop-up control that fills its ToEmailAddress box with the address the user picks from the
 * phone's email address chooser after pressing the Pick button.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Tasks;

namespace ReceiptOrganizer
{
    public partial class UserControlForMailPopUp : UserControl
    {
        EmailAddressChooserTask emailAddressChooserTask;
        public UserControlForMailPopUp()
        {
            InitializeComponent();
            emailAddressChooserTask = new EmailAddressChooserTask();
            this.emailAddressChooserTask.Completed +=
                new EventHandler<EmailResult>(emailAddressChooserTask_Completed);
       }

        private void emailAddressChooserTask_Completed(object sender, EmailResult e)
        {
            // Any result other than OK, such as a cancelled pick, leaves the current text
            // unchanged.
            if (e.TaskResult == TaskResult.OK)
            {
                ToEmailAddress.Text = e.Email;
            }
        }

        private void Pick_Click(object sender, RoutedEventArgs e)
        {
            // If showing the chooser throws an InvalidOperationException, a message box reports it
            // instead of the exception propagating.
            try
            {
                emailAddressChooserTask.Show();
            }
            catch (InvalidOperationException)
            {
                MessageBox.Show("An error occurred.");
            }
        }  

    }
}
