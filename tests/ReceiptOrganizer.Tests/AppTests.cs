/*
 * Drives the whole phone app through Host scripts and checks the printed screens, message boxes,
 * and the rows and files left in the isolated store. Every test starts from an empty store,
 * because the constructor clears it. A test then either seeds a database or writes a photo file
 * before running its script. Saved reads the current database back in Index order, so assertions
 * can compare what a run stored. ReadToEnd is also checked directly on a MemoryStream.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using DataLibrary;
using SkiaSharp;
using Xunit;

namespace ReceiptOrganizer.Tests
{
    public class AppTests
    {
        /// <summary>
        /// Fixed timestamp for seeded receipts. Tests compare list and picker output with its
        /// short-date text and with offsets such as AddDays(4), so its time of day matters for
        /// edits.
        /// </summary>
        private static readonly DateTime Day = new DateTime(2026, 12, 1, 10, 0, 0);

        public AppTests()
        {
            // xUnit builds a new instance for each test, so this clear runs before every test and
            // no rows or image files carry over between tests.
            Host.ClearStore();
        }

        /// <summary>
        /// Opens a new context on the current database on each call, so it sees only what a run
        /// committed.
        /// </summary>
        private static ReceiptDetail[] Saved()
        {
            using (var db = new ReceiptContext(ReceiptContext.DBConnectionString))
            {
                return db.ReceiptDetails.OrderBy(r => r.Index).ToArray();
            }
        }

        [Fact]
        public void StartCopiesTheOldDatabaseOnceAndTheMainPageListsTheReceipts()
        {
            // Seeds the old database, not the current one, so the start has rows to copy. Target
            // is one day newer than Costco.
            Host.Seed(ReceiptContext.OldDBConnectionString,
                new ReceiptDetail { StoreName = "Costco", Amount = "12.50", Category = "Grocery", ImageName = "a", TimeCreated = Day },
                new ReceiptDetail { StoreName = "Target", Amount = "3.10", Category = "General", ImageName = "b", TimeCreated = Day.AddDays(1) });

            // These are two separate starts. If the second start copied again, Saved would hold
            // four rows instead of just a then b.
            string output = Host.Run("show\n");
            Host.Run("quit\n");

            Assert.Contains("[MainPage]", output);
            // The main list puts the newer Target at position 0, while the database keeps
            // insertion order with Costco first.
            Assert.Contains("0: Target 3.10 " + Day.AddDays(1).ToShortDateString(), output);
            Assert.Contains("1: Costco 12.50 " + Day.ToShortDateString(), output);
            Assert.Equal(new[] { "a", "b" }, Saved().Select(r => r.ImageName));
        }

        [Fact]
        public void AStartWhoseCopyFailsLeavesNoNewDatabaseBehind()
        {
            // A three-byte file under this name is not a readable database. The test expects the
            // start to still reach the main page and leave no database at DBConnectionString.
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var old = store.CreateFile("PrayersApp.sdf"))
            {
                old.Write(new byte[] { 1, 2, 3 });
            }

            Assert.Contains("[MainPage]", Host.Run("show\n"));
            Assert.False(new ReceiptContext(ReceiptContext.DBConnectionString).DatabaseExists());
        }

        [Fact]
        public void SelectingAReceiptOpensItWithItsFields()
        {
            Host.Seed(ReceiptContext.DBConnectionString, new ReceiptDetail { StoreName = "Costco", Amount = "12.50", Category = "Grocery", ImageName = "a", TimeCreated = Day });

            // Selecting position 0 opens CaptureReceipt for that row. The show command prints each
            // control as its name, type and value.
            string output = Host.Run("select ReceiptList 0\nshow\n");

            Assert.Contains("[CaptureReceipt]", output);
            Assert.Contains("myImage: Image image 300x400", output);
            Assert.Contains("Amt: TextBox \"12.50\"", output);
            // The trailing newline makes the value end at the closing quote, so a longer text
            // would not match.
            Assert.Contains("StoreTextBox: TextBox \"Costco\"\n", output);
            Assert.Contains("CategoryTextBox: TextBox \"Grocery\"\n", output);
            Assert.Contains("ReceiptDate: DatePicker 2026-12-01", output);
        }

        [Fact]
        public void ANewReceiptFromTheGalleryIsSavedWithItsImageAndThumbnailAndSavedAgainInPlace()
        {
            // Writes a 300x400 PNG to a temp file. Its path is the answer line that follows
            // btnFromGallery in the script.
            string photo = Host.PhotoFile();

            // Saving twice with a different amount must update the same row, so Saved holds one
            // receipt with the second amount.
            string output = Host.Run("tap new\ntap btnFromGallery\n" + photo + "\nshow\ntype Amt 12.50\ntype Store Costco\ntap save\ntype Amt 13.00\ntap save\n");

            Assert.Contains("myImage: Image image 300x400", output);
            Assert.Contains("[MessageBox] Receipt saved.", output);
            ReceiptDetail saved = Saved().Single();
            // Category was never typed, so the saved row holds Not Specified. The date is today's
            // because the new receipt was never given one.
            Assert.Equal(("13.00", "Costco", "Not Specified", DateTime.Today), (saved.Amount, saved.StoreName, saved.Category, saved.TimeCreated.Date));
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                using (var image = store.OpenFile(saved.ImageName, FileMode.Open))
                {
                    Assert.Equal(File.ReadAllBytes(photo), CaptureReceipt.ReadToEnd(image));
                }
                // The thumbnail sits beside the image under ImageName plus smaller. It is a
                // 100x150 JPEG made from the 300x400 photo.
                using (var thumbnail = store.OpenFile(saved.ImageName + "smaller", FileMode.Open))
                using (var codec = SKCodec.Create(thumbnail))
                {
                    Assert.Equal((SKEncodedImageFormat.Jpeg, 100, 150), (codec.EncodedFormat, codec.Info.Width, codec.Info.Height));
                }
            }
        }

        [Fact]
        public void AnExistingReceiptIsEditedThroughTheSuggestionBoxItSwapsIn()
        {
            Host.Seed(ReceiptContext.DBConnectionString, new ReceiptDetail { StoreName = "Costco", Amount = "12.50", Category = "Grocery", ImageName = "a", TimeCreated = Day });

            // Tapping StoreTextBox swaps in the Store AutoCompleteBox holding the current text, so
            // later typing targets Store.
            string output = Host.Run("select ReceiptList 0\ntap StoreTextBox\nshow\ntype Store Tops\ntype Amt 20\ndate ReceiptDate 2026-12-05\ntap save\n");

            Assert.Contains("Store: AutoCompleteBox \"Costco\" of", output);
            ReceiptDetail saved = Saved().Single();
            // Picking a day four days later keeps Day's time of day, so TimeCreated equals
            // Day.AddDays(4). The untouched category stays Grocery.
            Assert.Equal(("20", "Tops", "Grocery", Day.AddDays(4)), (saved.Amount, saved.StoreName, saved.Category, saved.TimeCreated));
        }

        [Fact]
        public void ShowReceiptOnlyShowsTheImageAndZoomsByThePinchRules()
        {
            Host.Seed(ReceiptContext.DBConnectionString, new ReceiptDetail { StoreName = "Costco", ImageName = "a", TimeCreated = Day });

            // Trace: pinch 2 gives scale 2, and pinch 0.4 gives 0.8. The following pinch 0.5
            // leaves 0.8, as the expected output shows. Pinch 2 and then a double tap end at 1.
            string output = Host.Run("select ReceiptList 0\ntap show receipt only\npinch 2\nshow\npinch 0.4\npinch 0.5\nshow\npinch 2\ngesture doubletap\nshow\n");

            // Keeps the transform line from each of the three shows. Below, each line is cut down
            // to the scale text before its first comma.
            string[] scales = output.Split('\n').Where(l => l.StartsWith("transform:")).ToArray();
            Assert.Contains("ReceiptImage: Image image 300x400", output);
            Assert.Equal(new[] { "scale 2x2", "scale 0.8x0.8", "scale 1x1" }, scales.Select(l => l.Split(": CompositeTransform ")[1].Split(',')[0]));
        }

        [Fact]
        public void WithNoPhotoNothingIsSavedOrShown()
        {
            // The empty line answers the gallery with no file, so there is no photo for save or
            // for show receipt only.
            string output = Host.Run("tap new\ntap btnFromGallery\n\ntap save\ntap show receipt only\n");

            Assert.Contains("[MessageBox] Please take picture of receipt or pick from gallery before saving", output);
            Assert.Contains("[MessageBox] No Image to display", output);
            Assert.Empty(Saved());
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // Only the database file exists afterwards, so the refused save wrote no image or
                // thumbnail.
                Assert.Equal(new[] { "ReceiptOrganizer.sdf" }, store.GetFileNames());
            }
        }

        [Fact]
        public void SuggestionsAddTheSavedNamesAfterTheBuiltInOnesWithoutRepeats()
        {
            // Costco and Grocery are already built in, and Corner Shop and Tools each occur twice,
            // so each name must appear only once.
            Host.Seed(ReceiptContext.DBConnectionString,
                new ReceiptDetail { StoreName = "Costco", Category = "Tools", ImageName = "a" },
                new ReceiptDetail { StoreName = "Corner Shop", Category = "Tools", ImageName = "b" },
                new ReceiptDetail { StoreName = "Corner Shop", Category = "Grocery", ImageName = "c" });

            string output = Host.Run("tap new\nshow\n");

            // Saved names follow the built-in ones in first-seen order, with no duplicates.
            Assert.Contains("Store: AutoCompleteBox \"\" of Fred Meyer, Costco, Safeway, Walmart, Target, Tops, Trader Joes, Corner Shop\n", output);
            Assert.Contains("Category: AutoCompleteBox \"\" of Grocery, Electronics, General, Miscellaneous, Clothing, Tools\n", output);
        }

        [Theory]
        [InlineData(5000)]
        [InlineData(4096)]
        public void ReadToEndReadsTheWholeStreamFromItsStartAndKeepsItsPosition(int length)
        {
            byte[] data = Enumerable.Range(0, length).Select(i => (byte)i).ToArray();
            // Starting at position 10 shows that ReadToEnd reads from the beginning and then
            // restores the position.
            var stream = new MemoryStream(data) { Position = 10 };

            Assert.Equal(data, CaptureReceipt.ReadToEnd(stream));
            Assert.Equal(10, stream.Position);
        }
    }
}
