/*
 * Fetches a METAR observation or TAF forecast text for a four-character station code from the NOAA
 * FTP server and shows it in the status text block. A fetch button disables both fetch buttons,
 * sets the static report flag and calls CheckWX, which starts an asynchronous read. The completion
 * callback then shows the text or an error and re-enables the buttons.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Net;
using System.Net.NetworkInformation;
using System.IO;
using System.Windows.Input;

namespace Weather {
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MainWindow : Window {
        const string metarUri = "ftp://tgftp.nws.noaa.gov/data/observations/metar/stations/";
        const string tafUri = "ftp://tgftp.nws.noaa.gov/data/forecasts/taf/stations/";

        /// <summary>
        /// Set just before each CheckWX call and read only there to pick the base URI; being
        /// static, it is shared by every window instance.
        /// </summary>
        static bool IsMETAR;

        public MainWindow() {
            InitializeComponent();
        }

        /// <summary>
        /// If no network is up on load, the input and both fetch buttons stay disabled, since
        /// nothing here enables them again.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e) {
            if (!NetworkInterface.GetIsNetworkAvailable()) {
                tbStatus.Text = "Error!! No Network is available!! Please check connection.";
                txtBoxAD.IsEnabled = false;
                btnMETAR.IsEnabled = false;
                btnTAF.IsEnabled = false;
            }
        }

        /// <summary>
        /// Clicks are dispatched by the button's Name, so renaming a button in XAML silently drops
        /// its action.
        /// </summary>
        private void AllButtonsHandler(object sender, RoutedEventArgs e) {
            Button button = e.Source as Button;
            if (button == null) return;
            switch (button.Name) {
                case "btnMETAR":
                    // Both buttons stay disabled until the callback or the validation failure
                    // enables them again, so only one fetch runs at a time.
                    btnMETAR.IsEnabled = false;
                    btnTAF.IsEnabled = false;
                    IsMETAR = true;
                    CheckWX();
                    break;
                case "btnTAF":
                    btnMETAR.IsEnabled = false;
                    btnTAF.IsEnabled = false;
                    IsMETAR = false;
                    CheckWX();
                    break;
                case "btnX":
                    Close();
                    break;
                case "btnL":
                    WindowState = WindowState.Minimized;
                    break;
            }
        }
        private void CheckWX() {
            tbStatus.Text = "Connecting ... ";
            // Only the trimmed length is checked: " KJFK " becomes KJFK and yields
            // ".../stations/KJFK.TXT".
            if (txtBoxAD.Text.Trim().Length == 4) {
                String uri;
                if (IsMETAR) uri = metarUri + txtBoxAD.Text.Trim() + ".TXT";
                else uri = tafUri + txtBoxAD.Text.Trim() + ".TXT";
                WebClient client = new WebClient();
                client.OpenReadCompleted += new OpenReadCompletedEventHandler(OpenReadCallback);
                client.OpenReadAsync(new Uri(uri));
            }
            else {
                tbStatus.Text = "Error!! Please enter ICAO 4-letter location indicator!!";
                btnMETAR.IsEnabled = true;
                btnTAF.IsEnabled = true;
            }
        }

        /// <summary>
        /// Every exit path enables the buttons again, and the finally block closes the reader and
        /// the stream whether the read succeeded or failed.
        /// </summary>
        private void OpenReadCallback(object sender, OpenReadCompletedEventArgs e) {
            Stream strm = null;
            StreamReader sr = null;
            try {
                if (e.Error != null) {
                    tbStatus.Text = "Error!! The requested data were not found!! Please check 4-letter code and Internet connection.";
                    btnMETAR.IsEnabled = true;
                    btnTAF.IsEnabled = true;
                    return;
                }

                strm = e.Result;
                sr = new StreamReader(strm);
                // The whole file is shown unparsed.
                tbStatus.Text = sr.ReadToEnd();
                btnMETAR.IsEnabled = true;
                btnTAF.IsEnabled = true;
            }
            catch (Exception ex) when (ex is IOException || ex is WebException) {
                // The connection can still drop while the body is read.
                tbStatus.Text = "Error!! The data could not be read!! Please check Internet connection.";
                btnMETAR.IsEnabled = true;
                btnTAF.IsEnabled = true;
            }
            finally {
                if (sr != null) sr.Close();
                if (strm != null) strm.Close();
            }
        }

        /// <summary>
        /// Lets the user drag the window by pressing the left button on any area that raises this
        /// event.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            DragMove();
        }
    }
}
