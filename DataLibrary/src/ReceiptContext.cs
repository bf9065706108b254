/*
 * Opens a LINQ to SQL DataContext over a database file in isolated storage and exposes the two
 * mapped tables, which the base constructor fills in.
 */
using System.Data.Linq;
using DataLibrary;
namespace DataLibrary
{
    public class ReceiptContext : DataContext
    {
        /// <summary>
        /// This names a different database file from DBConnectionString.
        /// </summary>
        public static string OldDBConnectionString = "Data Source=isostore:/PrayersApp.sdf";
        public static string DBConnectionString = "Data Source=isostore:/ReceiptOrganizer.sdf";

        public ReceiptContext(string connectionString) :
            base(connectionString)
        { }

        public Table<ReceiptDetail> ReceiptDetails;
        public Table<EmailLog> EmailLogs;   
    }
}
