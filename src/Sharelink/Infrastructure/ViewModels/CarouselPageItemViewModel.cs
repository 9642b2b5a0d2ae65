/*
 * Builds the content of one onboarding carousel page from its page number. The owning onboarding
 * view model is passed to the constructor and supplies the shared commands and button text. The
 * page's own state is kept in backing fields and written through the base SetProperty helper with
 * a property expression. Assigning Index first picks a platform-specific image path, then a switch
 * sets the title and subtitle and, on some pages, clears the image or hides the dot. Any value
 * other than 1 to 7 changes only the image name and leaves the texts as they were.
 */
using System.Reflection;
using System.Windows.Input;
using Lanterex.Platform;
using Lanterex.Platform.Abstractions;
using Sharelink.Plugin.Abstractions;

namespace Sharelink.Infrastructure.ViewModels
{
    /// <summary>
    /// One carousel page. Setting Index fills in its image, texts and dot visibility.
    /// </summary>
    public class CarouselPageItemViewModel : ViewModelBase
    {
        private int index;
        /// <summary>
        /// Case 1 sets this same value, and no other case touches BackgroundColor, so every other
        /// page keeps this default unless a caller sets it.
        /// </summary>
        private string backGroundColor = "#FAFAFB";
        /// <summary>
        /// Starts empty, so a page whose Index is never assigned has no image name.
        /// </summary>
        private string imageSourceFile = string.Empty;
        private string titleTextColor = "#0062CC";
        private string subtitleTextColor = "#27292A";
        /// <summary>
        /// The dot shows by default. Only case 6 on the desktop platforms and case 7 hide it, and
        /// no case turns it back on, so an instance that is given one of those indexes keeps the
        /// dot hidden.
        /// </summary>
        private bool isDotVisible = true;
        public CarouselPageItemViewModel(CarouselOnboardingViewModel p)
        {
            // The command and button text getters read through Parent with no null check, so the
            // parent passed here has to be non-null before a view binds to them.
            this.Parent = p;
        }

        public CarouselOnboardingViewModel Parent { get; private set; }

        /// <summary>
        /// Commands and button text are taken from the parent, so every page shares the same
        /// instances.
        /// </summary>
        public ICommand GetStartedCommand => this.Parent.GetStartedCommand;

        public ICommand SkipCommand => this.Parent.SkipCommand;

        public string GetStartedButtonText => this.Parent.GetStartedButtonText;

        public string ImageSourceFileName
        {
            get { return this.imageSourceFile; }

            // The setter is private, so only the Index setter changes the image name.
            private set { this.SetProperty(ref this.imageSourceFile, value, () => this.ImageSourceFileName); }
        }

        /// <summary>
        /// This is true on the desktop platforms, WindowsClassic and WPFxUWP.
        /// </summary>
        private bool IsWindowsClassic => CrossDeviceInfo.Current.Platform == Platform.WPFxUWP || CrossDeviceInfo.Current.Platform == Platform.WindowsClassic;

        public int Index
        {
            get
            {
                return this.index;
            }

            set
            {
                // The new value is stored before the image path is built and before the switch
                // reads this.index.
                this.SetProperty(ref this.index, value, () => this.Index);


                // On WPFxUWP the image is a pack resource path in the entry assembly; other
                // platforms use a plain file name.
                this.ImageSourceFileName = this.IsWindowsClassic ? $"/{Assembly.GetEntryAssembly().GetName().Name};component/Resources/Images/OB{value}win.png" : $"ob_page{value}.png";
                // The cases use the value just stored, so Index must be set after construction for
                // any text to appear.
                switch (this.index)
                {
                    // Example: with Index 3 on Android the image name becomes ob_page3.png. On a
                    // desktop platform it becomes the entry assembly's name followed by
                    // ;component/Resources/Images/OB3win.png.
                    case 1:
                        this.BackgroundColor = "#FAFAFB";
                        // The mobile strings carry \r\n breaks to force line wrapping, while the
                        // desktop strings are single lines.
                        this.Title = this.IsWindowsClassic ? "Welcome to Lanterex's ShareLink Pro " : "Welcome to \r\nLanterex's ShareLink Pro";
                        this.SubTitle = this.IsWindowsClassic ? "Begin by selecting the ShareLink Pro device that matches the IP Address and Hostname of the display in the room." : "Begin by selecting the ShareLink Pro device\r\nthat matches the IP Address and\r\nHostname of the display in the room.";
                        break;

                    case 2:
                        // Pages 2 to 7 clear the title, so only page 1 shows a heading.
                        this.Title = string.Empty;
                        this.SubTitle = this.IsWindowsClassic ? "Devices that do not appear in the list can be manually added." : "Devices that do not appear\r\nin the list can be manually added.";
                        break;

                    case 3:
                        this.Title = string.Empty;
                        this.SubTitle = this.IsWindowsClassic ? "If prompted, enter code from display to connect." : "If prompted, enter code from display\r\nto connect.";
                        break;

                    case 4:
                        this.Title = string.Empty;
                        this.SubTitle = this.IsWindowsClassic ? "Once connected, choose from several options to start sharing." : "Once connected, choose from several\r\noptions to start sharing.";
                        break;

                    case 5:
                        this.Title = string.Empty;
                        // On any other platform page 5 keeps its earlier subtitle.
                        if (CrossDeviceInfo.Current.Platform == Platform.iOS)
                        {
                            this.SubTitle = "Manage ShareLink Pro devices or\r\nlogin settings with a long press.";
                            break;
                        }
                        else if (CrossDeviceInfo.Current.Platform == Platform.Android)
                        {
                            this.SubTitle = "Manage ShareLink Pro devices or\r\nlogin settings by swiping left.";
                            break;
                        }
                        else if (this.IsWindowsClassic)
                        {
                            this.SubTitle = "Use the menu to edit your settings and view the walkthrough information.";
                            break;
                        }

                        break;

                    case 6:
                        this.Title = string.Empty;
                        // On WPFxUWP page 6 is the blank final page with no image and no dot.
                        if (this.IsWindowsClassic)
                        {
                            // This overwrites the path built before the switch. The clear wins
                            // because it comes later in the same setter call.
                            this.ImageSourceFileName = string.Empty;
                            this.IsDotVisible = false;
                            this.SubTitle = string.Empty;
                        }
                        else
                        {
                            this.SubTitle = "Use the menu to edit your settings\r\nand view the walkthrough information.";
                        }

                        break;

                    // Page 7 exists only on the first run on mobile, where it is the blank last
                    // page.
                    case 7:
                        // On every platform, this replaces the path computed above for index 7, so
                        // the page shows no image.
                        this.ImageSourceFileName = string.Empty;
                        this.Title = string.Empty;
                        this.IsDotVisible = false;
                        this.SubTitle = string.Empty;
                        break;
                }
            }
        }

        /// <summary>
        /// The setter is public, so a caller can show the dot again after Index has hidden it.
        /// </summary>
        public bool IsDotVisible
        {
            get { return this.isDotVisible; }
            set { this.SetProperty(ref this.isDotVisible, value, () => this.IsDotVisible); }
        }

        /// <summary>
        /// The title and subtitle colors keep their field defaults, because nothing in the Index
        /// setter changes them.
        /// </summary>
        public string TitleTextColor
        {
            get { return titleTextColor; }
            set { this.SetProperty(ref this.titleTextColor, value, () => this.TitleTextColor); }
        }

        public string SubtitleTextColor
        {
            get { return subtitleTextColor; }
            set { this.SetProperty(ref this.subtitleTextColor, value, () => this.SubtitleTextColor); }
        }

        public string BackgroundColor
        {
            get { return this.backGroundColor; }

            set { this.SetProperty(ref this.backGroundColor, value, () => this.BackgroundColor); }
        }
    }
}
