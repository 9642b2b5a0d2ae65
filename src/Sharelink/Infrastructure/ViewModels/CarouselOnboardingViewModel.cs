/*
 * Drives an onboarding carousel. The page list is built once, and its size depends on the platform
 * and on whether this is the first run. Setting SelectedPosition is the one place where
 * skip-button visibility, dot visibility and background colour are recomputed from Pages, so every
 * command only assigns a new index. SkipSelectedPosition remembers where a mobile skip started, so
 * a second skip can return there. IsFirstRun is read from settings in the constructor before
 * anything touches Pages, because the page count depends on it and is cached on first access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Lanterex;
using Lanterex.Platform;
using Lanterex.Platform.Abstractions;
using Sharelink.Data.Abstractions;
using Sharelink.Plugin.Abstractions;

namespace Sharelink.Infrastructure.ViewModels
{
    public class CarouselOnboardingViewModel : ViewModelBase
    {
        private int selectedPosition;
        private IList<CarouselPageItemViewModel> pages;
        private string dotColorHex = "#0062CC";
        private string backGroundColor = "#FAFAFB";
        private bool isSkipButtonVisible = true;
        private bool isDotLayoutVisible = true;
        /// <summary>
        /// -1 means no skip origin is saved; any other value is the index the mobile skip left
        /// from.
        /// </summary>
        private int skipSelectedPosition = -1;
        private bool isFirstRun = true;

        public CarouselOnboardingViewModel()
        {
            this.IsFirstRun = Settings.Current.FirstRun;

            this.SkipCommand = new RelayCommand(() =>
             {
                 // On desktop, skip always lands on the second-to-last page, e.g. index 4 of a
                 // six-page first-run list.
                 if (this.IsDesktop)
                 {
                     this.SelectedPosition = this.Pages.Count - 2;                   
                 }
                 else
                 {
                     // Mobile skip toggles. From index 6 it returns to the saved origin, or to
                     // index 5 when none was saved, and clears the origin. From any other index it
                     // saves the current index and jumps to the last page. Example with seven
                     // first-run pages: at 2, skip goes to 6 and saves 2; skipping again goes back
                     // to 2 and resets the saved value to -1.
                     if (this.SelectedPosition == 6)
                     {
                         if (this.SkipSelectedPosition == -1)
                         {
                             this.SelectedPosition = 5;
                         }
                         else
                         {
                             this.SelectedPosition = this.SkipSelectedPosition;
                             this.SkipSelectedPosition = -1;                        
                         }
                     }
                     else
                     {
                         this.SkipSelectedPosition = this.SelectedPosition;
                         this.SelectedPosition = this.Pages.Count - 1;
                     }
                 }
             }, false);

            // Back and get-started both set an index counted from the end of Pages, so they follow
            // the list length chosen when the pages were built.
            this.BackCommand = new RelayCommand(() =>
             {
                 this.SelectedPosition = this.Pages.Count - 2;
             }, false);

            this.GetStartedCommand = new RelayCommand(() =>
             {
                 this.SelectedPosition = this.Pages.Count - 1;
             }, false);
        }

        private bool IsDesktop
        {
            // Desktop means either of the two Windows platform values; every other platform takes
            // the mobile paths in the skip command and the page count.
            get { return CrossDevice.Current.Info.Platform == Platform.WPFxUWP || CrossDevice.Current.Info.Platform == Platform.WindowsClassic; }
        }

        public string GetStartedButtonText => "GET STARTED";

        public ICommand SkipCommand { get; private set; }

        public ICommand BackCommand { get; private set; }

        public ICommand GetStartedCommand { get; private set; }

        public bool IsFirstRun
        {
            get { return this.isFirstRun; }

            private set { this.SetProperty(ref this.isFirstRun, value, () => this.IsFirstRun); }
        }

        public string DotColorHex
        {
            get { return this.dotColorHex; }

            set { this.SetProperty(ref this.dotColorHex, value, () => this.DotColorHex); }
        }

        public bool IsDotLayoutVisible
        {
            get { return this.isDotLayoutVisible; }

            private set { this.SetProperty(ref this.isDotLayoutVisible, value, () => this.IsDotLayoutVisible); }
        }

        public bool IsSkipButtonVisible
        {
            get { return this.isSkipButtonVisible; }

            private set { this.SetProperty(ref this.isSkipButtonVisible, value, () => this.IsSkipButtonVisible); }
        }

        public int SelectedPosition
        {
            get
            {
                return this.selectedPosition;
            }

            set
            {
                this.SetProperty(ref this.selectedPosition, value, () => this.SelectedPosition);
                // The skip button stays visible on the last two pages only when this is not the
                // first run; with six first-run pages it hides at indexes 4 and 5.
                this.IsSkipButtonVisible = this.SelectedPosition < this.Pages.Count - 2 || !this.IsFirstRun;
                // The dot indicator changes only during the first run, where it hides on the last
                // page; otherwise it keeps its previous value, which starts as visible.
                if (this.IsFirstRun)
                {
                    this.IsDotLayoutVisible = this.SelectedPosition != this.Pages.Count - 1;
                }
                // ElementAt uses the index directly, so the position must lie between 0 and
                // Count-1; a null page yields an empty colour string.
                this.BackgroundColor = this.Pages.ElementAt(this.SelectedPosition)?.BackgroundColor ?? string.Empty;
            }
        }

        public int SkipSelectedPosition
        {
            get { return this.skipSelectedPosition; }
            set { this.SetProperty(ref this.skipSelectedPosition, value, () => this.SkipSelectedPosition); }
        }

        public string BackgroundColor
        {
            get { return this.backGroundColor; }
            set { this.SetProperty(ref this.backGroundColor, value, () => this.BackgroundColor); }
        }

        public IList<CarouselPageItemViewModel> Pages
        {
            get
            {
                // Built lazily on first read and then kept, so the page count is fixed by
                // IsFirstRun and the platform at that moment.
                if (this.pages == null)
                {
                    this.pages = this.GetPages(this);
                }

                return this.pages;
            }
        }

        /// <summary>
        /// Builds an image file name from a page number, e.g. 3 gives "ob_page3.png".
        /// </summary>
        private static string GetImageSourceFileName(int i)
        {
            return $"ob_page{i}.png";
        }

        private IList<CarouselPageItemViewModel> GetPages(CarouselOnboardingViewModel vm)
        {
            // The first run adds one page on each platform: desktop gets 6 pages instead of 5,
            // mobile 7 instead of 6.
            int count = 0;
            if (this.IsFirstRun)
            {
                count = this.IsDesktop ? 6 : 7;
            }
            else
            {
                count = this.IsDesktop ? 5 : 6;
            }
            IList<CarouselPageItemViewModel> pageItems = new List<CarouselPageItemViewModel>();
            // Page indexes are 1-based, while SelectedPosition is a 0-based index into this list.
            for (int i = 1; i <= count; i++)
            {
                // Each page gets the owning view model passed as vm; the only caller passes this.
                var item = new CarouselPageItemViewModel(vm)
                {
                    Index = i,
                };
                pageItems.Add(item);
            }

            return pageItems;
        }
    }
}
