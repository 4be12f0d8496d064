/*
 * Runs the launcher's splash screen: a timed chain of WPF storyboard animations, then a key check
 * against the server named by the LauncherServer app setting, then either the list window or an
 * entry form for a key. Window_Loaded plays the intro and ends by calling get, which reads the
 * saved key from premium.txt and asks the server about both that key and the registry value from
 * ReadRegistryValue. If either check passes, a ListWindow replaces this window. Otherwise
 * checkintro reveals the entry form, and ToBtn_Click registers the typed name and saves it to
 * premium.txt for the next start. Every animation helper shares the same durations and easing
 * fields.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Threading.Tasks;
using System.Diagnostics;
using Microsoft.Win32;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace App.Launcher
{
    public sealed partial class SplashWindow : Window
    {
        /// <summary>
        /// One-second animations line up with the Task.Delay(1000) pauses in the sequences below,
        /// so each step starts as the previous animation ends.
        /// </summary>
        TimeSpan shortDuration = TimeSpan.FromSeconds(1);
        TimeSpan longDuration = TimeSpan.FromSeconds(3);
        /// <summary>
        /// Read once when the window is created and placed directly in front of each script name,
        /// so the setting must already end with its path separator.
        /// </summary>
        string launcherServer = ConfigurationManager.AppSettings["LauncherServer"];
        /// <summary>
        /// One easing instance shared by every animation this window starts.
        /// </summary>
        IEasingFunction quarticEase = new QuarticEase
        {
            EasingMode = EasingMode.EaseInOut,
        };

        public SplashWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns the Version value under the Internet Explorer key of HKLM. It is sent to the
        /// server as the key in get and shown as the HWID in Hwid_Click. Throws when the subkey or
        /// value is absent.
        /// </summary>
        public string ReadRegistryValue()
        {
            string subkeyPath1 = @"SOFTWARE\Microsoft\Internet Explorer";
            string key1 = @"Version";
            
            // Opens the 64-bit registry view explicitly, so a 32-bit process reads the same key as
            // a 64-bit one.
            using (var localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            {
                using (var key = localKey.OpenSubKey(subkeyPath1))
                {
                    if (key == null)
                    {
                        throw new KeyNotFoundException(
                            string.Format("Subkey not found [{0}]", subkeyPath1));
                    }
                    var result = key.GetValue(key1);
                    if (result == null)
                    {
                        throw new IndexOutOfRangeException(
                            string.Format("Index not found [{0}]", key1));
                    }
                    return result.ToString();
                }
            }
        }

        /// <summary>
        /// Each FadeIn and Resize call returns at once, so the awaited delays alone set the pacing:
        /// about four and a half seconds of intro before get runs.
        /// </summary>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            foreach (FrameworkElement item in RootGrid.Children)
            {
                FadeIn(item);
            }
            await Task.Delay(1000);
            // Both sizes animate from the ellipse's current rendered size, e.g. from its layout
            // size to 180 by 180.
            ResizeWithShortDuration(LogoEllipse, 180, 180);

            await Task.Delay(1000);
            foreach (FrameworkElement item in LowerGrid.Children)
            {
                FadeIn(item);
            }

            await Task.Delay(1000);
            ResizeWithShortDuration(LogoEllipse, 200, 200);
            ResizeWithShortDuration(LogoImage, 112, 112);
            // Margins are left, top, right, bottom, and the animation starts from the image's
            // current margin.
            MoveMargin(LogoImage, LogoImage.Margin, new Thickness(264, 72, 253, 133));

            await Task.Delay(1000);
            foreach (FrameworkElement item in StatusGrid.Children)
            {
                FadeIn(item);
            }
            ProgressLabel.Content = "Checking your key...";

            await Task.Delay(500);

            get();
        }

        /// <summary>
        /// Each call builds and starts its own storyboard. Because From is 0, an element that is
        /// already visible drops to transparent and fades in again.
        /// </summary>
        public void FadeIn(DependencyObject item)
        {
            DoubleAnimation opacityAnimation = new DoubleAnimation()
            {
                From = 0,
                To = 1,
                Duration = shortDuration,
                EasingFunction = quarticEase,
            };

            Storyboard.SetTarget(opacityAnimation, item);
            Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath(OpacityProperty));

            Storyboard storyboard = new Storyboard();
            storyboard.Children.Add(opacityAnimation);

            storyboard.Begin();
        }

        /// <summary>
        /// Mirror of FadeIn: always starts from full opacity, so a hidden element flashes visible
        /// before fading.
        /// </summary>
        public void FadeOut(DependencyObject item)
        {
            DoubleAnimation animation = new DoubleAnimation()
            {
                From = 1,
                To = 0,
                Duration = shortDuration,
                EasingFunction = quarticEase,
            };

            Storyboard.SetTarget(animation, item);
            Storyboard.SetTargetProperty(animation, new PropertyPath(OpacityProperty));

            Storyboard storyboard = new Storyboard();
            storyboard.Children.Add(animation);

            storyboard.Begin();
        }

        /// <summary>
        /// Animates the Margin property between two explicit thicknesses over the short duration.
        /// </summary>
        public void MoveMargin(DependencyObject item, Thickness From, Thickness To)
        {
            ThicknessAnimation thicknessAnimation = new ThicknessAnimation()
            {
                From = From,
                To = To,
                Duration = shortDuration,
                EasingFunction = quarticEase,
            };

            Storyboard.SetTarget(thicknessAnimation, item);
            Storyboard.SetTargetProperty(thicknessAnimation, new PropertyPath(MarginProperty));

            Storyboard storyboard = new Storyboard();
            storyboard.Children.Add(thicknessAnimation);

            storyboard.Begin();
        }

        /// <summary>
        /// Height and width start at ActualHeight and ActualWidth, so the animation continues from
        /// whatever size the element currently shows, even mid-animation. The arguments are height
        /// first, then width.
        /// </summary>
        public void ResizeWithShortDuration(DependencyObject item, double toHeight, double toWidth)
        {
            var heightAnim = new DoubleAnimation
            {
                From = (double)item.GetValue(ActualHeightProperty),
                To = toHeight,
                Duration = shortDuration,
                EasingFunction = quarticEase,
            };

            var widthAnim = new DoubleAnimation
            {
                From = (double)item.GetValue(ActualWidthProperty),
                To = toWidth,
                Duration = shortDuration,
                EasingFunction = quarticEase,
            };

            Storyboard.SetTarget(heightAnim, item);
            Storyboard.SetTargetProperty(heightAnim, new PropertyPath(HeightProperty));
            Storyboard.SetTarget(widthAnim, item);
            Storyboard.SetTargetProperty(widthAnim, new PropertyPath(WidthProperty));

            Storyboard storyboard = new Storyboard();
            storyboard.Children.Add(heightAnim);
            storyboard.Children.Add(widthAnim);

            storyboard.Begin();
        }
        /// <summary>
        /// Same as ResizeWithShortDuration but over three seconds. checkintro uses it for the slow
        /// expansion of the ellipse.
        /// </summary>
        public void ResizeWithLongDuration(DependencyObject item, double toHeight, double toWidth)
        {
            var heightAnim = new DoubleAnimation
            {
                From = (double)item.GetValue(ActualHeightProperty),
                To = toHeight,
                Duration = longDuration,
                EasingFunction = quarticEase,
            };

            var widthAnim = new DoubleAnimation
            {
                From = (double)item.GetValue(ActualWidthProperty),
                To = toWidth,
                Duration = longDuration,
                EasingFunction = quarticEase,
            };

            Storyboard.SetTarget(heightAnim, item);
            Storyboard.SetTargetProperty(heightAnim, new PropertyPath(HeightProperty));
            Storyboard.SetTarget(widthAnim, item);
            Storyboard.SetTargetProperty(widthAnim, new PropertyPath(WidthProperty));

            Storyboard storyboard = new Storyboard();
            storyboard.Children.Add(heightAnim);
            storyboard.Children.Add(widthAnim);

            storyboard.Begin();
        }

        /// <summary>
        /// DragMove is only valid while the left button is down, hence the button check.
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }

        private void GitHub_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://forum.example/");
        }

        /// <summary>
        /// Registers the typed name. An empty name shows a prompt, an empty response does nothing,
        /// and any response other than "200 OK" shows an invalid-key message.
        /// </summary>
        private async void ToBtn_Click(object sender, RoutedEventArgs e)
        {
            WebClient client = new WebClient();
            // The request is made before the empty-name check, so it is sent even when the box is
            // empty. The name is appended to the query string as typed.
            string result = client.DownloadString(launcherServer + "register.php?username=" + KeyTextBox.Text);

            if (KeyTextBox.Text == "")
            {
                ResultLabel.Foreground = new SolidColorBrush(Colors.Crimson);
                ResultLabel.Content = "Please enter your username.";
                return;
            }
            else if (result != "")
            {
                if (result == "200 OK")
                {
                    ResultLabel.Foreground = new SolidColorBrush(Colors.LimeGreen);
                    ResultLabel.Content = "Saved!";
                    // The saved text is what get reads back as savedKey on the next start.
                    File.WriteAllText("premium.txt", KeyTextBox.Text);

                    await Task.Delay(1000);
                    ListWindow listWindow = new ListWindow(HostWindow);
                    listWindow.Show();
                    Close();
                }
                else
                {
                    ResultLabel.Foreground = new SolidColorBrush(Colors.Tomato);
                    ResultLabel.Content = "Invalid Key";
                }
            }
        }

        /// <summary>
        /// Runs the key check after the intro. The first branch that fits decides the outcome: the
        /// registry check passing, no saved key, then the saved key's response.
        /// </summary>
        async void get()
        {
            foreach (FrameworkElement item in StatusGrid.Children)
            {
                FadeIn(item);
            }

            ProgressLabel.Content = "Checking your key...";

            // Creating an empty file guarantees the reader below succeeds. On a first start
            // savedKey is therefore empty, which routes to the "Key needed" branch unless the
            // registry check passes.
            if (!File.Exists("premium.txt"))
            {
                using (File.Create("premium.txt")) { }
            }

            string savedKey;
            using (TextReader reader = new StreamReader("premium.txt"))
            {
                savedKey = reader.ReadToEnd();
            }

            WebClient client = new WebClient();
            // Both downloads run synchronously on the UI thread before any branch is taken, even
            // when the first check alone would decide.
            string keyResult = client.DownloadString(launcherServer + "pinput.php?username=" + savedKey);
            string hwid = ReadRegistryValue();
            string hwidResult = client.DownloadString(launcherServer + "checker.php?key=" + hwid);
            // A passing registry check opens the list window whatever the saved key holds.
            if (hwidResult == "200 OK")
            {
                foreach (FrameworkElement item in StatusGrid.Children)
                {
                    FadeIn(item);
                }

                ProgressLabel.Foreground = new SolidColorBrush(Colors.White);
                ProgressLabel.Content = "Checking your username...";

                await Task.Delay(1000);
                // Growing the ellipse to 3000 lets it fill the window as a transition before this
                // window closes.
                ResizeWithShortDuration(LogoEllipse, 3000, 3000);
                await Task.Delay(1000);

                ListWindow listWindow = new ListWindow(HostWindow);
                listWindow.Show();
                Close();
            }
            else if (savedKey == "")
            {
                // Reached only when the registry check failed and premium.txt holds nothing.
                await Task.Delay(1000);
                ProgressLabel.Foreground = new SolidColorBrush(Colors.Crimson);
                ProgressLabel.Content = "ERROR ¬ Key needed.";

                foreach (FrameworkElement item in StatusGrid.Children)
                {
                    FadeOut(item);
                }
                checkintro();
            }
            else if (savedKey != "")
            {
                // Only "200 OK" and "errorUser" are handled. Any other response leaves the window
                // showing "Checking your key..." with no form.
                if (keyResult == "200 OK")
                {
                    foreach (FrameworkElement item in StatusGrid.Children)
                    {
                        FadeIn(item);
                    }

                    ProgressLabel.Foreground = new SolidColorBrush(Colors.White);
                    ProgressLabel.Content = "Checking your username...";

                    await Task.Delay(1000);
                    ResizeWithShortDuration(LogoEllipse, 3000, 3000);
                    await Task.Delay(1000);

                    ListWindow listWindow = new ListWindow(HostWindow);
                    listWindow.Show();
                    Close();
                }
                else if (keyResult == "errorUser")
                {
                    foreach (FrameworkElement item in StatusGrid.Children)
                    {
                        FadeIn(item);
                    }
                    ProgressLabel.Foreground = new SolidColorBrush(Colors.Tomato);
                    ProgressLabel.Content = "ERROR ¬ Invalid Key";
                    foreach (FrameworkElement item in StatusGrid.Children)
                    {
                        FadeOut(item);
                    }
                    checkintro();
                }
            }
        }
        /// <summary>
        /// Reveals the key entry form: it expands the ellipse, shrinks the logo and moves it up,
        /// then fades in the frame and finally the buttons. It does not wait for the earlier status
        /// fade-outs.
        /// </summary>
        async void checkintro()
        {
            ResizeWithLongDuration(LogoEllipse, 3000, 3000);

            await Task.Delay(1000);
            ResizeWithShortDuration(LogoImage, 78, 78);
            // The short pause lets the logo's resize begin before its margin starts moving.
            await Task.Delay(200);
            MoveMargin(LogoImage, LogoImage.Margin, new Thickness(277, 12, 276, 227));

            await Task.Delay(1000);

            foreach (FrameworkElement item in FrameGrid.Children)
            {
                FadeIn(item);
            }
            // FrameGrid's children begin fading in at the same moment the rectangle's margin
            // animates to its final inset.
            MoveMargin(FrameRectangle, FrameRectangle.Margin, new Thickness(95, 32, 95, 32));

            await Task.Delay(1000);

            foreach (FrameworkElement item in ButtonGrid.Children)
            {
                FadeIn(item);
            }
        }

        private void Ip_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://launcher.example/");
        }

        private void Dc_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://support.example/");
        }

        /// <summary>
        /// The registry is read twice, once for the message and once for the clipboard, and either
        /// read throws if the value is absent.
        /// </summary>
        private void Hwid_Click(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("Your HWID:  " + ReadRegistryValue());
            Clipboard.SetText(ReadRegistryValue());
        }

        private void Salir(object sender, RoutedEventArgs e)
        {
            // Ends the process at once with exit code -1, skipping normal window closing.
            Environment.Exit(-1);
        }
    }
}
