/*
 * Builds the list item shown for an HDMI fullscreen entry by overriding three members of
 * ManageContentItemTemplate: a fixed bottom padding, an italic "Fullscreen" label and a bordered
 * "STOP" button. Both controls are created on first access and cached in private fields, so every
 * later read returns the same instance. The button's command comes from binding to
 * StopHDMIFullScreenCommand on whatever binding context the button inherits.
 */
using System.Collections.Generic;
using Sharelink.Infrastructure.Views.Controls;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views
{
    public class HdmiFullscreenItemTemplate : ManageContentItemTemplate
    {

        #region Private Fileds
        /// <summary>
        /// Backing fields for the two lazily built controls; each stays null until its property
        /// getter first runs.
        /// </summary>
        SharelinkLabel _positionStringLabel;
        HyperlinkButton _stopButton;
        #endregion

        public HdmiFullscreenItemTemplate() : base()
        {
        }

        #region Protected Properties
        /// <summary>
        /// Fixed value of 8 replaces whatever bottom padding the base template would otherwise use.
        /// </summary>
        protected override double BottomPadding => 8;

        protected override SharelinkLabel PositionStringLabel
        {
            get
            {
                // The first read builds and caches the label; building a new one on each read
                // would hand out separate controls with separate state.
                if (_positionStringLabel is null)
                {
                    _positionStringLabel = new SharelinkLabel()
                    {
                        Text = "Fullscreen",
                        TextColor = Color.Black,
                        FontAttributes = FontAttributes.Italic,
                        FontSize = SharelinkApp.Font.GetNamedSize(typeof(Label), NamedSize.Micro, NamedSize.Small)
                    };

                    // GetSize picks one of the four Thickness entries: the first two give a margin
                    // of 20 on every side, the last two give 5.
                    _positionStringLabel.Margin = SharelinkApp.Size.GetSize(new List<Thickness>
                    {
                        new Thickness(20, 20, 20, 20),
                        new Thickness(20, 20, 20, 20),
                        new Thickness(5, 5, 5, 5),
                        new Thickness(5, 5, 5, 5),
                    });
                    _positionStringLabel.HorizontalOptions = LayoutOptions.Start;
                    _positionStringLabel.VerticalOptions = LayoutOptions.CenterAndExpand;

                }
                return _positionStringLabel;
            }
        }

        protected override HyperlinkButton StopButton
        {
            get
            {
                // Same lazy, build-once pattern as the label, so the binding below is set only
                // once.
                if (_stopButton is null)
                {
                    // The font size is chosen by idiom: 10 on phones, 14 on every other idiom.
                    _stopButton = new HyperlinkButton()
                    {
                        Text = "STOP",
                        TextColor = SharelinkApp.GetColor("Accent"),
                        BackgroundColor = Color.White,
                        FontAttributes = FontAttributes.Bold,
                        FontSize = Device.Idiom == TargetIdiom.Phone ? 10 : 14,
                        BorderWidth = 1,
                        Margin = SharelinkApp.Size.GetSize(new List<Thickness>
                        {
                            new Thickness(0, 0, 20, 0),
                            new Thickness(0, 0, 20, 0),
                            new Thickness(0, 0, 10, 0),
                            new Thickness(0, 0, 10, 0),
                        }),
                        BorderColor = SharelinkApp.GetColor("Accent"),
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand
                    };

                    // The binding is by path only, so Command resolves against the inherited
                    // BindingContext; if that context has no StopHDMIFullScreenCommand, the button
                    // gets no command.
                    _stopButton.SetBinding(Button.CommandProperty, "StopHDMIFullScreenCommand");
                }
                return _stopButton;
            }
        }
        #endregion
    }
}
