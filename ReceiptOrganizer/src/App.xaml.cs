using System;
using System.Diagnostics;
using System.Linq;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Marketplace;
using Microsoft.Phone.Shell;

using System.IO.IsolatedStorage;
using DataLibrary;


namespace ReceiptOrganizer
{
    public partial class App : Application
    {
        /// <summary>
        /// One LicenseInformation instance serves the whole app.
        /// </summary>
        private static LicenseInformation _licenseInfo = new LicenseInformation();
        /// <summary>
        /// Starts as trial until CheckLicense runs, so any check before launch completes treats the
        /// user as trial.
        /// </summary>
        private static bool _isTrial = true;


        /// <summary>
        /// Gets the root frame of this phone application.
        /// </summary>
        public PhoneApplicationFrame RootFrame { get; private set; }
        public bool IsTrial { get { return _isTrial;}}

        private void CheckLicense()
        {
            _isTrial = _licenseInfo.IsTrial();
        }


        /// <summary>
        /// Constructor for the Application object.
        /// </summary>
        public App()
        {
            // Global handler for uncaught exceptions. 
            UnhandledException += Application_UnhandledException;

            // Show graphics profiling information while debugging.
            if (Debugger.IsAttached)
            {
                // Display the current frame rate counters.
                Application.Current.Host.Settings.EnableFrameRateCounter = true;
            }

            // Standard Silverlight initialization
            InitializeComponent();

            // Phone-specific initialization
            InitializePhoneApplication();

           
         
            
        }

        // Code to execute when the application is launching (eg, from Start)
        // This code will not execute when the application is reactivated
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            // The license is read again on every launch and activation, so a purchase made while
            // the app was suspended is picked up.
            CheckLicense();
            DoDataTransfer();
        }

        // Code to execute when the application is activated (brought to foreground)
        // This code will not execute when the application is first launched
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            CheckLicense();
            DoDataTransfer();
        }

        /// <summary>
        /// Copies receipts from the old database only when it exists and the new one does not. Once
        /// the new database exists the copy never runs again, so later activations only check
        /// existence. A copy that fails removes the new database, so the next launch copies again.
        /// Only ReceiptDetails rows are copied.
        /// </summary>
        private void DoDataTransfer()
        {
            ReceiptContext oldContext = new ReceiptContext(ReceiptContext.OldDBConnectionString);
            ReceiptContext newContext = new ReceiptContext(ReceiptContext.DBConnectionString);

            try
            {
                if (oldContext.DatabaseExists() && !newContext.DatabaseExists())
                {
                    newContext.CreateDatabase();
                    // Rows read through one context are inserted through the other, and all of
                    // them are saved by a single SubmitChanges.
                    foreach(var r in oldContext.ReceiptDetails)
                    {
                        newContext.ReceiptDetails.InsertOnSubmit(r);
                    }

                    newContext.SubmitChanges();

                }
                
            }
            catch
            {
                if (newContext.DatabaseExists())
                {
                    newContext.DeleteDatabase();
                }
            }
            finally
            {
                // Both contexts are disposed even when creating or copying throws.
                newContext.Dispose();
                oldContext.Dispose();
            }
        }
        // Code to execute when the application is deactivated (sent to background)
        // This code will not execute when the application is closing
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
        }

        // Code to execute when the application is closing (eg, user hit Back)
        // This code will not execute when the application is deactivated
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
        }

        // Code to execute if a navigation fails
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                // A navigation has failed; break into the debugger
                Debugger.Break();
            }
        }

        // Code to execute on Unhandled Exceptions
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                // An unhandled exception has occurred; break into the debugger
                Debugger.Break();
            }
        }

       

        #region Phone application initialization

        // Avoid double-initialization
        private bool phoneApplicationInitialized = false;

        // Do not add any additional code to this method
        private void InitializePhoneApplication()
        {
            if (phoneApplicationInitialized)
                return;

            // Create the frame but don't set it as RootVisual yet; this allows the splash
            // screen to remain active until the application is ready to render.
            RootFrame = new PhoneApplicationFrame();
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // Handle navigation failures
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            // Ensure we don't initialize again
            phoneApplicationInitialized = true;
        }

        // Do not add any additional code to this method
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Set the root visual to allow the application to render
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // Remove this handler since it is no longer needed
            RootFrame.Navigated -= CompleteInitializePhoneApplication;

           
        }

        #endregion
    }

    public static class CommonHelper
    {
        public static String ContentIdentifier = @"00000000-0000-0000-0000-000000000000";

        /// <summary>
        /// Access is granted while no log row of the requested kind exists, or if the app is not a
        /// trial.
        /// </summary>
        public static bool ValidateAccess(EmailType ET)
        {
            bool IsAllowed = false;
            using (var dc = new ReceiptContext(ReceiptContext.DBConnectionString))
            {
                if(dc.DatabaseExists())
                {
                    // A failed query leaves IsAllowed false, so the decision falls back to the
                    // license state.
                    try
                    {
                        if(ET == EmailType.toSummary)
                        {
                            // Count() == 0 means no summary has been logged as sent yet.
                            IsAllowed = dc.EmailLogs.Where(a=> a.SummaryRecepient != null).Count() == 0;
                        }
                        else
                        {
                            IsAllowed = dc.EmailLogs.Where(a => a.ReceiptRecepient != null).Count() == 0;
                        }
                    }
                    catch (Exception){}
                   
                }
                else
                {
                    // A database not created yet holds no log rows.
                    IsAllowed = true;
                }
            }


            if (IsAllowed)
            {
                return true;
            }
            else
            {
                // Relies on Application.Current being this App, so this must run inside the app
                // process.
                return ! ((App)Application.Current).IsTrial;
            }

            
        }

    }

    public enum EmailType { toSummary, Receipt }
}
