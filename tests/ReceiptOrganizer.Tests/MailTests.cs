/*
 * Sends receipt and summary mails through the app while a local ReceiptService instance writes
 * each message as a file into a temporary pickup folder. The constructor starts the service on a
 * free loopback port and points the app at it through RECEIPTSERVICE_URL. Dispose stops the
 * service and resets the license and cellular-data flags that tests change. Mails and Logs read
 * back the pickup files and the EmailLogs table, so tests can check what was sent and recorded.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using DataLibrary;
using Microsoft.AspNetCore.Builder;
using Microsoft.Phone.Marketplace;
using Microsoft.Phone.Net.NetworkInformation;
using Xunit;

namespace ReceiptOrganizer.Tests
{
    /// <summary>E-mailing a receipt and a summary, with the ReceiptService replacement running on this machine.</summary>
    public class MailTests : IDisposable
    {
        /// <summary>
        /// Opens the e-mail popup, types the address and sends. It is kept as one string so several
        /// sends can be chained in one script.
        /// </summary>
        private const string Send = "tap email\ntype ToEmailAddress bob@example.com\ntap SendEmail\n";
        /// <summary>
        /// A new folder for each test instance, so mails from one test are never counted in
        /// another.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "receipt-mail-" + Guid.NewGuid());
        private readonly WebApplication service;

        public MailTests()
        {
            Host.ClearStore();
            // Binding to port 0 lets the system pick a free port, which is read and then released
            // for the service to take.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            service = global::ReceiptService.Program.Build(new[] { "--Port", port.ToString(), "--PickupFolder", folder });
            service.StartAsync().Wait();
            // The app reads the service address from this variable. One test overrides it with a
            // port that has no service.
            Environment.SetEnvironmentVariable("RECEIPTSERVICE_URL", "http://localhost:" + port + "/Service1.svc");
        }

        public void Dispose()
        {
            service.StopAsync().Wait();
            // These are static flags shared by all tests. They are reset here so a paid or offline
            // state does not carry into the next test.
            LicenseInformation.Paid = false;
            DeviceNetworkInformation.IsCellularDataEnabled = true;
        }

        private string[] Mails()
        {
            // The folder exists only once a mail is written, so a missing folder means no mail was
            // sent.
            return Directory.Exists(folder) ? Directory.GetFiles(folder).Select(File.ReadAllText).ToArray() : new string[0];
        }

        private static EmailLog[] Logs()
        {
            using (var db = new ReceiptContext(ReceiptContext.DBConnectionString))
            {
                return db.EmailLogs.ToArray();
            }
        }

        private static ReceiptDetail Receipt(string store, string amount, DateTime date)
        {
            // ImageName is the store name, so Seed writes one photo per store.
            return new ReceiptDetail { StoreName = store, Category = "Grocery", Amount = amount, ImageName = store, TimeCreated = date };
        }

        [Fact]
        public void AReceiptImageIsMailedUnderItsBuiltNameAndLogged()
        {
            Host.Seed(ReceiptContext.DBConnectionString, Receipt("Costco", "12.50", DateTime.Now));

            string output = Host.Run("select ReceiptList 0\n" + Send + "show\n");

            Assert.Contains("[MessageBox] Mail Sent Succesfully", output);
            Assert.Contains("ToEmailCollectorPopUp: Popup closed", output);
            string mail = Mails().Single();
            Assert.Contains("To: bob@example.com", mail);
            // The attachment name joins store, category and amount, then .jpg, so Costco, Grocery
            // and 12.50 give CostcoGrocery12.50.jpg.
            Assert.Contains("Content-Disposition: attachment; filename=CostcoGrocery12.50.jpg", mail);
            // The first 60 base64 characters of the seeded photo must appear in the mail, showing
            // that the stored image bytes were attached.
            Assert.Contains(Convert.ToBase64String(Host.Photo(300, 400)).Substring(0, 60), mail);
            Assert.Equal("bob@example.com", Logs().Single().ReceiptRecepient);
        }

        [Fact]
        public void ASummaryListsTheReceiptsInRangeOldestFirstAndIsLogged()
        {
            DateTime now = DateTime.Now;
            // Receipts from two and ten days ago are expected in the summary, and the one from
            // forty days ago is not.
            Host.Seed(ReceiptContext.DBConnectionString, Receipt("Target", "3.10", now.AddDays(-2)), Receipt("Costco", "12.50", now.AddDays(-10)), Receipt("Tops", "7.00", now.AddDays(-40)));

            // The line after tap Pick answers with the address the app asks for.
            string output = Host.Run("tap summary\ntap Pick\nsue@example.com\ntap Send\n");

            Assert.Contains("[MessageBox] Mail Sent. You can use the back button to go to main page.", output);
            string mail = Mails().Single();
            Assert.Contains("To: sue@example.com", mail);
            int costco = mail.IndexOf(now.AddDays(-10).ToShortDateString() + "\tCostco\tGrocery\t12.50");
            // InRange from 0 checks both that Costco was found and that it comes before Target, so
            // the oldest receipt is listed first.
            Assert.InRange(costco, 0, mail.IndexOf(now.AddDays(-2).ToShortDateString() + "\tTarget\tGrocery\t3.10"));
            Assert.DoesNotContain("Tops", mail);
            Assert.Equal("sue@example.com", Logs().Single().SummaryRecepient);
        }

        [Fact]
        public void TheFreeAppMailsOneReceiptThenOffersTheBuyPageAndAPaidAppAlwaysMails()
        {
            Host.Seed(ReceiptContext.DBConnectionString, Receipt("Costco", "12.50", DateTime.Now));

            // In the free app, the second tap on email brings up the buy prompt. The prompt is
            // answered ok, which opens the Marketplace page.
            string output = Host.Run("select ReceiptList 0\ntap email\ntap Pick\nbob@example.com\ntap SendEmail\ntap email\nok\n");

            Assert.Contains("[MessageBox] Mail Sent Succesfully", output);
            Assert.Contains("[MessageBox] Buy the app: You have exceeded the number of emails to send from free app.", output);
            Assert.Contains("[Marketplace] opens the Applications page of 00000000-0000-0000-0000-000000000000", output);
            LicenseInformation.Paid = true;
            output = Host.Run("select ReceiptList 0\n" + Send + Send);
            // With Paid set, the run sends twice, so splitting on the success text gives three
            // pieces. The folder then holds three mails, including the one sent by the free app.
            Assert.Equal(3, output.Split("Mail Sent Succesfully").Length);
            Assert.Equal(3, Mails().Length);
        }

        [Fact]
        public void AReceiptMailNeedsDataAnAddressAndTheServiceAndTheOpenPopUpBlocksSaving()
        {
            Host.Seed(ReceiptContext.DBConnectionString, Receipt("Costco", "12.50", DateTime.Now));
            DeviceNetworkInformation.IsCellularDataEnabled = false;
            // With cellular data off, the mail is stopped before the popup opens.
            Assert.Contains("[MessageBox] We required cellular data", Host.Run("select ReceiptList 0\ntap email\n"));
            DeviceNetworkInformation.IsCellularDataEnabled = true;
            // Nothing listens on port 1, so the send below fails and no log row is written.
            Environment.SetEnvironmentVariable("RECEIPTSERVICE_URL", "http://localhost:1/Service1.svc");

            // Trace: SendEmail without an address, then save while the popup is open. Back closes
            // the popup and stays on CaptureReceipt, and a full send then meets the unreachable
            // service.
            string output = Host.Run("select ReceiptList 0\ntap email\ntap SendEmail\ntap save\nback\nshow\n" + Send);

            Assert.Contains("[MessageBox] Please pick or type the email address and try again.", output);
            Assert.Contains("[MessageBox] Cancel sending email before trying to save", output);
            Assert.Contains("[CaptureReceipt]", output);
            Assert.Contains("ToEmailCollectorPopUp: Popup closed", output);
            Assert.Contains("[MessageBox] Error in sending email. Please try later", output);
            Assert.Empty(Logs());
        }

        [Fact]
        public void ASummaryNeedsAnAddressADatabaseAndReceiptsInRange()
        {
            // The first run has no database. An empty address is refused, then a valid address
            // meets the missing database.
            string output = Host.Run("tap summary\ntap Send\ntype ToEmail sue@example.com\ntap Send\n");
            // A receipt forty days old exists but lies outside the summary range.
            Host.Seed(ReceiptContext.DBConnectionString, Receipt("Tops", "7.00", DateTime.Now.AddDays(-40)));
            output += Host.Run("tap summary\ntype ToEmail sue@example.com\ntap Send\n");

            Assert.Contains("[MessageBox] Please enter or pick a valid email address", output);
            Assert.Contains("[MessageBox] No receipts are saved yet", output);
            Assert.Contains("[MessageBox] No Receipts to send in the specified range", output);
            Assert.Empty(Mails());
        }
    }
}
