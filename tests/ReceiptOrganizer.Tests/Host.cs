/*
 * Helpers shared by the test classes. They run the phone app on a script through the console,
 * clear the isolated store, and produce PNG photos and seeded databases. Run swaps Console.Out and
 * Console.In around Phone.Main and returns everything the app printed. Seed pairs every row with
 * an image file, so the app can open it.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using DataLibrary;
using PhoneHost;
using SkiaSharp;

namespace ReceiptOrganizer.Tests
{
    /// <summary>Runs PhoneHost on a script (commands and the answers to what the phone asks), as its user would.</summary>
    internal static class Host
    {
        /// <summary>
        /// Each script line is one command or one answer that Phone.Main reads from standard input.
        /// The return value is all of its printed output.
        /// </summary>
        public static string Run(string script)
        {
            // The real output is restored in finally, so an exception in the app does not leave
            // later tests writing into this buffer.
            TextWriter console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            Console.SetIn(new StringReader(script));
            try
            {
                Phone.Main();
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        /// <summary>
        /// Deletes every file at the top level of the store, which includes the database files and
        /// the image files the tests write.
        /// </summary>
        public static void ClearStore()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                foreach (string file in store.GetFileNames())
                {
                    store.DeleteFile(file);
                }
            }
        }

        /// <summary>
        /// Returns a solid orange image encoded as PNG at quality 100. MailTests compares its
        /// base64 prefix with the mailed attachment.
        /// </summary>
        public static byte[] Photo(int width, int height)
        {
            using (var bitmap = new SKBitmap(width, height))
            {
                bitmap.Erase(SKColors.Orange);
                return bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray();
            }
        }

        public static string PhotoFile()
        {
            // The temp file's path is typed as the gallery answer.
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, Photo(300, 400));
            return path;
        }

        /// <summary>Saves the receipts in the app's database, each with a photo under its ImageName.</summary>
        public static void Seed(string connectionString, params ReceiptDetail[] receipts)
        {
            // Calls CreateDatabase first, then stores each row's photo under its ImageName before
            // queuing the row. One SubmitChanges saves all rows.
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var db = new ReceiptContext(connectionString))
            {
                db.CreateDatabase();
                foreach (ReceiptDetail receipt in receipts)
                {
                    using (var file = store.CreateFile(receipt.ImageName))
                    {
                        file.Write(Photo(300, 400));
                    }
                    db.ReceiptDetails.InsertOnSubmit(receipt);
                }
                db.SubmitChanges();
            }
        }
    }
}
