/*
 * Fills in the localized captions of the support page and, when its buttons are clicked, opens the
 * matching web pages or documents through Url.Launch. The page keeps no state of its own.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Saitek.Internet;

using Pr0fileEditorForms;

namespace RATm
{
    /// <summary>
    /// Interaction logic for Support.xaml
    /// </summary>
    public partial class Support : UserControl
    {
        #region Public Methods

        public Support()
        {
            InitializeComponent();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            ApplyLocalizationStrings();
        }

        /// <summary>
        /// Button captions are upper-cased; the text blocks keep the casing of the resource
        /// strings.
        /// </summary>
        public void ApplyLocalizationStrings()
        {
            w_contactUsButton.Content = Localize.ContactUs.ToUpper();
            w_driversAndSoftwareButton.Content = Localize.DownloadDriversAndSoftware.ToUpper();
            w_downloadCommandPacksButton.Content = Localize.DownloadProfiles.ToUpper();
            w_knowledgeBaseButton.Content = Localize.Knowledgebase.ToUpper();
            w_submitTicketButton.Content = Localize.SubmitATicket.ToUpper();

            w_tutorialVideoTextBlock.Text = Localize.TutorialVideo;
            w_programmingManualTextBlock.Text = Localize.ReadProgrammingManual;
            w_quickStartTextBlock.Text = Localize.QuickStartGuide;
        }

        /// <summary>
        /// Initialize and Uninitialize do nothing; there is nothing to set up or release.
        /// </summary>
        public void Initialize()
        {

        }

        public void Uninitialize()
        {

        }
        #endregion

        #region Event Handlers

        private void Event_DownloadCommandPacksButton_Click(object sender, RoutedEventArgs e)
        {
            Url.Launch("http://www.vendor.example/downloads/");
        }

        private void Event_KnowledgeBaseButton_Click(object sender, RoutedEventArgs e)
        {
            Url.Launch("http://support.vendor.example/Knowledgebase/List/Index/148/rat-m");
        }

        private void Event_SubmitTicketButton_Click(object sender, RoutedEventArgs e)
        {
            Url.Launch("http://support.vendor.example/Tickets/Submit");
        }

        private void Event_ContactUsButton_Click(object sender, RoutedEventArgs e)
        {
            Url.Launch("http://corp.vendor.example/contact-us");
        }

        /// <summary>
        /// Opens the same page as Event_DownloadCommandPacksButton_Click.
        /// </summary>
        private void Event_DriversAndSoftwareButton_Click(object sender, RoutedEventArgs e)
        {
            Url.Launch("http://www.vendor.example/downloads/");
        }

        #endregion

        private void Event_TutorialVideoButton_Click(object sender, RoutedEventArgs e)
        {
            Url.Launch("http://youtu.be/zMmZ3hkpveo");
        }

        private void Event_ProgrammingManualButton_Click(object sender, RoutedEventArgs e)
        {
            // The manual address is read from Localize like the captions, instead of being written
            // here.
            Url.Launch(Localize.RatmManualUrl);
        }

        private void Event_QuickStartGuideButton_Click(object sender, RoutedEventArgs e)
        {
            Url.Launch("ftp://ftp.vendor.example/pub/support/vendor/manuals/2013/2013_02_20_R.A.T.M_QSG.pdf");
        }

    }
}
