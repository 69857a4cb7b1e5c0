/*
 * The About window. Its text is built on demand from the resource application name, the version
 * from Utils.AppVersion and the current year. The email and website buttons hand a mailto link and
 * the manufacturer URL to the shell.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;


namespace PELVAVAN
{
    /// <summary>
    /// Interaction logic for about.xaml
    /// </summary>
    public partial class About : Window
    {
        public About()
        {
            InitializeComponent();
        }

        #region Properties

        public string AboutString
        {
            get
            { 
                // The year is read on every get, so the range ends with the current year; for
                // example, a machine clock in 2025 gives "2010-2025".
                return ApplicationNameWithVersion + "\n" +
                    "© 2010-" + DateTime.Now.Year.ToString() + " Contoso Software. All rights reserved.\n" +
                    "This software uses the FreeImage open source image library.\n" +
                    "See http://freeimage.sourceforge.net for details.\n" +
                    "FreeImage is used under the FIPL, version 1.0.";

            }
        }

        private string ApplicationNameWithVersion
        {
            get
            {
                return Properties.Resources.ApplicationName + " v." + Version;
            }
        }

        private string Version
        {
            get
            {
                return HelpClasses.Utils.AppVersion;
            }
        }

        #endregion

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void emailButton_Click(object sender, RoutedEventArgs e)
        {
            // The subject is appended without escaping, so spaces or '&' in the name or version go
            // into the link as they are.
            Process.Start("mailto:support@contoso-software.example?subject=" + ApplicationNameWithVersion);
        }

        private void websiteButton_Click(object sender, RoutedEventArgs e)
        {
            // Process.Start opens the URL with whatever the shell has registered for it.
            Process.Start(Properties.Resources.ManufacturerURL);
        }
    }
}
