/*
 * Tests the Lanterex Forms controls and the carousel, running each check on the main thread of a
 * test platform that TestPlatformServices.Use sets to a platform and an idiom. Each test builds a
 * control, changes one or two properties, and reads the resulting colours, opacities, bindings,
 * children or layout bounds. The ImageButton tests reach its parts by child index: 0 is the
 * visible button, 1 the content layout, 2 the badge and 3 the facade. Several tests give the
 * button a ContentView parent before they read its children.
 */
using System.Linq;
using CarouselView.FormsPlugin.Abstractions;
using Lanterex.Forms.Controls;
using Xamarin.Forms;
using Xunit;
using ImageButton = Lanterex.Forms.Controls.ImageButton;

namespace Sharelink.Tests
{
    /// <summary>
    /// xUnit runs tests in one collection one after another, so these never overlap with other
    /// classes that share the "Forms host" collection.
    /// </summary>
    [Collection("Forms host")]
    public class FormsControlsTests
    {
        [Fact]
        public void Border_opacity_rewrites_the_alpha_of_the_border_colour()
        {
            TestPlatformServices.Use(Device.Android, TargetIdiom.Phone);
            TestPlatformServices.OnMainThread(() =>
            {
                var button = new ExtendedButton { BorderColor = Color.FromHex("#FF418DDB") };

                button.BorderOpacity = 0.5;

                // 0.5 of 255 is 127.5, which becomes 0x80, so only the alpha byte changes from FF
                // to 80 while the RGB part 418DDB stays.
                Assert.Equal("#80418DDB", button.BorderColor.ToHex());
            });
        }

        [Fact]
        public void An_actively_selected_button_takes_the_selected_colour_and_gives_it_back_when_deselected()
        {
            TestPlatformServices.Use(Device.Android, TargetIdiom.Phone);
            TestPlatformServices.OnMainThread(() =>
            {
                var button = new ExtendedButton();

                button.IsActivelySelected = true;
                // The selected colour is the border blue at alpha 0x80; after deselection the test
                // expects Transparent.
                Assert.Equal(Color.FromHex("#80418DDB"), button.BackgroundColor);
                button.IsActivelySelected = false;
                Assert.Equal(Color.Transparent, button.BackgroundColor);
            });
        }

        /// <summary>
        /// The theory runs twice: on Android the command and touches go to the visible button, and
        /// on iOS the command goes to the facade, which is not input-transparent.
        /// </summary>
        [Theory]
        [InlineData(Device.Android, true)]
        [InlineData(Device.iOS, false)]
        public void The_command_goes_to_the_visible_button_on_Android_and_to_the_facade_elsewhere(string platform, bool android)
        {
            TestPlatformServices.Use(platform, TargetIdiom.Phone);
            TestPlatformServices.OnMainThread(() =>
            {
                var command = new Command(() => { });
                var button = new ImageButton { Text = "MIRROR", Command = command };
                new ContentView { Content = button };
                var visible = (Button)button.Children[0];
                var facade = (Button)button.Children[3];

                Assert.Equal(android, visible.Command == command);
                Assert.Equal(!android, facade.Command == command);
                // On Android the facade lets touches through to the visible button.
                Assert.Equal(android, facade.InputTransparent);
            });
        }

        [Fact]
        public void The_badge_shows_only_while_it_has_text_and_makes_room_by_shrinking_the_button()
        {
            TestPlatformServices.Use(Device.Android, TargetIdiom.Phone);
            TestPlatformServices.OnMainThread(() =>
            {
                var button = new ImageButton { Text = "PHOTOS" };
                new ContentView { Content = button };
                // Without a badge text the badge starts hidden.
                var badge = (Badge)button.Children[2];
                Assert.False(badge.IsVisible);

                button.WillUseBadge = true;
                button.BadgeText = "3";

                Assert.True(badge.IsVisible);
                Assert.Equal("3", badge.Text);
                // With a badge shown, the visible button's bounds become 0.85 by 0.85 at position
                // 0.5, 0.5.
                Assert.Equal(new Rectangle(0.5, 0.5, 0.85, 0.85), AbsoluteLayout.GetLayoutBounds(button.Children[0]));
            });
        }

        [Fact]
        public void An_image_set_after_the_image_was_cleared_is_shown_again_beside_the_text()
        {
            TestPlatformServices.Use(Device.Android, TargetIdiom.Phone);
            TestPlatformServices.OnMainThread(() =>
            {
                var button = new ImageButton { Text = "PHOTOS", Image = "icn_photos.png" };
                new ContentView { Content = button };
                var content = (Layout<View>)button.Children[1];

                button.Image = null;
                // With the image cleared, the content holds only the text.
                Assert.Single(content.Children);
                button.Image = "icn_photos.png";
                Assert.Equal(2, content.Children.Count);
                // The image comes back at index 0, ahead of the text.
                Assert.IsAssignableFrom<Image>(content.Children[0]);
            });
        }

        [Fact]
        public void A_disabled_image_button_dims_its_button_and_content_but_not_its_badge()
        {
            TestPlatformServices.Use(Device.Android, TargetIdiom.Phone);
            TestPlatformServices.OnMainThread(() =>
            {
                var button = new ImageButton { Text = "STOP", BadgeText = "1" };
                new ContentView { Content = button };

                button.IsEnabled = false;

                // Button and content drop to half opacity while the badge at index 2 keeps full
                // opacity.
                Assert.Equal(0.5, button.Children[0].Opacity);
                Assert.Equal(0.5, button.Children[1].Opacity);
                Assert.Equal(1, button.Children[2].Opacity);
            });
        }

        [Fact]
        public void The_carousel_position_and_the_selected_position_follow_each_other_and_light_one_dot()
        {
            TestPlatformServices.Use(Device.Android, TargetIdiom.Phone);
            TestPlatformServices.OnMainThread(() =>
            {
                // Four items, so positions 1 and 2 are both in range.
                var carousel = new Carousel { ItemsSource = new[] { "welcome", "discover", "share", "profile" } };
                var pages = (CarouselViewControl)carousel.Children[0];
                var dots = (DotLayout)carousel.Children[1];

                // Setting SelectedPosition moves the underlying CarouselViewControl.
                carousel.SelectedPosition = 2;
                Assert.Equal(2, pages.Position);

                // A swipe moves the carousel; the selected position and the dots follow it.
                pages.Position = 1;
                Assert.Equal(1, carousel.SelectedPosition);
                // Exactly one dot is at full opacity, and its Index is 1, the new position.
                Assert.Equal(new[] { 1 }, dots.Children.Cast<Dot>().Where(d => d.Opacity == 1).Select(d => d.Index));
            });
        }
    }
}
