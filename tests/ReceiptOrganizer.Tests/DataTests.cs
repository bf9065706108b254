/*
 * Exercises ReceiptContext on its own. It checks that ReceiptDetail and EmailLog rows survive a
 * round trip through fresh contexts, that updates to tracked rows are saved, and how rows are
 * copied from the old database into the current one. Each test begins with an empty isolated store
 * through Host.ClearStore. Tests run one at a time because of the assembly attribute below.
 */
using System;
using System.Linq;
using DataLibrary;
using Xunit;

// The isolated store and the console are one per process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ReceiptOrganizer.Tests
{
    public class DataTests
    {
        public DataTests()
        {
            // Runs before each test, so neither database exists until a test calls CreateDatabase.
            Host.ClearStore();
        }

        [Fact]
        public void ReceiptsAndEmailLogsComeBackInANewContextAndChangesAreSaved()
        {
            var date = new DateTime(2026, 1, 2, 3, 4, 5);
            using (var db = new ReceiptContext(ReceiptContext.DBConnectionString))
            {
                // The schema must be created before inserting, since ClearStore removed the
                // database file.
                db.CreateDatabase();
                var first = new ReceiptDetail { StoreName = "Costco", Amount = "12.50", Category = "Grocery", ImageName = "a", TimeCreated = date };
                db.ReceiptDetails.InsertOnSubmit(first);
                db.ReceiptDetails.InsertOnSubmit(new ReceiptDetail { StoreName = "Target", Amount = "3", ImageName = "b", TimeCreated = date });
                db.EmailLogs.InsertOnSubmit(new EmailLog { ReceiptRecepient = "a@example.com" });
                db.SubmitChanges();
                // The database fills in Index on SubmitChanges, starting at 1 for the first
                // insert.
                Assert.Equal(1, first.Index);
            }
            // A new context shows that the rows come from the file and not from the first
            // context's cache.
            using (var db = new ReceiptContext(ReceiptContext.DBConnectionString))
            {
                var rows = db.ReceiptDetails.OrderBy(r => r.Index).ToList();
                Assert.Equal(new[] { 1, 2 }, rows.Select(r => r.Index));
                Assert.Equal(("Costco", "12.50", "Grocery", "a", date), (rows[0].StoreName, rows[0].Amount, rows[0].Category, rows[0].ImageName, rows[0].TimeCreated));
                // Target was inserted without a category, which comes back as null.
                Assert.Null(rows[1].Category);
                EmailLog log = db.EmailLogs.Single();
                Assert.Equal((1, "a@example.com", null), (log.Id, log.ReceiptRecepient, log.SummaryRecepient));
                // Changing a row read through this context and calling SubmitChanges updates it in
                // place. The third context checks the new amount.
                rows[0].Amount = "13.00";
                db.SubmitChanges();
            }
            using (var db = new ReceiptContext(ReceiptContext.DBConnectionString))
            {
                Assert.Equal(new[] { "13.00", "3" }, db.ReceiptDetails.OrderBy(r => r.Index).Select(r => r.Amount));
            }
        }

        [Fact]
        public void AMissingDatabaseIsNotCreatedByAQueryAndRowsMoveBetweenDatabases()
        {
            using (var old = new ReceiptContext(ReceiptContext.OldDBConnectionString))
            using (var current = new ReceiptContext(ReceiptContext.DBConnectionString))
            {
                // Querying a missing database throws, and the next line checks that the query did
                // not create it.
                Assert.ThrowsAny<Exception>(() => current.ReceiptDetails.Count());
                Assert.False(current.DatabaseExists());
                old.CreateDatabase();
                current.CreateDatabase();
                current.ReceiptDetails.InsertOnSubmit(new ReceiptDetail { ImageName = "kept" });
                current.SubmitChanges();
                old.ReceiptDetails.InsertOnSubmit(new ReceiptDetail { ImageName = "moved", StoreName = "Tops" });
                old.SubmitChanges();
                // Rows read from the old context are inserted into the current one, where the
                // moved row gets the next Index, 2, after kept.
                foreach (var r in old.ReceiptDetails)
                {
                    current.ReceiptDetails.InsertOnSubmit(r);
                }
                current.SubmitChanges();
            }
            using (var old = new ReceiptContext(ReceiptContext.OldDBConnectionString))
            using (var current = new ReceiptContext(ReceiptContext.DBConnectionString))
            {
                // A null StoreName becomes empty in the concatenation, which leaves the trailing
                // space after kept.
                Assert.Equal(new[] { "1 kept ", "2 moved Tops" }, current.ReceiptDetails.OrderBy(r => r.Index).Select(r => r.Index + " " + r.ImageName + " " + r.StoreName));
                // The old database still holds its row with Index 1, so the transfer copies rather
                // than moves.
                Assert.Equal("1 moved", old.ReceiptDetails.Select(r => r.Index + " " + r.ImageName).Single());
            }
        }
    }
}
