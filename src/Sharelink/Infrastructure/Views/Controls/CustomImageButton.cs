/*
 * Composite image-over-text button built on a one-column, two-row grid: an image in the top row, a
 * label in the bottom row, and a transparent bordered HyperlinkButton stretched over both rows
 * that takes the taps. The three children are created lazily by private properties, which the
 * constructor triggers when it adds them. The grid's bindable properties drive the children in two
 * ways: through one-way bindings whose source is the control itself (label text, colour, font
 * size, alignments and image source), or through property-changed callbacks that push values into
 * the image or the button. Taps on the overlay button are re-raised as this control's Clicked
 * event.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Sharelink.Infrastructure.Views.Controls
{
    public class CustomImageButton : Grid
    {
        #region Private Fields

        NoFlickerImageView _image;
        HyperlinkButton _button;
        SharelinkLabel _textLabel;

        #endregion
        #region Constructor

        public CustomImageButton()
        {
            Padding = 0;

            // The gap between the image row and the text row comes from the four-entry list
            // resolved by SharelinkApp.Size.GetSize. Columns need no spacing because there is only
            // one column.
            RowSpacing = SharelinkApp.Size.GetSize(new List<double> { 15, 15, 5, 5 });
            ColumnSpacing = 0;
            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition
           {
               Width = GridLength.Star
           }
            };

            // Two equal star rows, so each gets half of the height left after RowSpacing.
            RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition
                {
                   Height = GridLength.Star
                },
                new RowDefinition
                {
                    Height = GridLength.Star
                }
            };

            // Reading Image, TextLabel and Button here creates them. The button is added last so
            // it sits on top and receives taps instead of the image and label.
            Children.Add(Image, 0, 0);
            Children.Add(TextLabel, 0, 1);
            // Spans columns 0 to 1 and rows 0 to 2, which covers both rows, so the whole control
            // is clickable.
            Children.Add(Button, 0, 1, 0, 2);

        }

        #endregion
        #region Public Events

        /// <summary>
        /// Raised with this control as sender each time the overlay button is clicked.
        /// </summary>
        public event EventHandler Clicked;

        #endregion
        #region Protected Methods

        /// <summary>
        /// Returns a new BoxView in colour c that fills its cell; each call builds a separate view.
        /// </summary>
        protected BoxView GetBoxMarker(Color c)
        {
            BoxView b = new BoxView();
            b.BackgroundColor = c;
            b.VerticalOptions = LayoutOptions.FillAndExpand;
            b.HorizontalOptions = LayoutOptions.FillAndExpand;
            return b;
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// Forwards the overlay button's click with this control as sender and new EventArgs;
        /// nothing happens when no handler is attached.
        /// </summary>
        private void OnButtonClicked(object sender, EventArgs e)
        {
            if (Clicked != null)
            {
                Clicked(this, new EventArgs());
            }
        }

        #endregion
        #region Retrieve Properties

        /// <summary>
        /// Built once, on first access, from SharelinkApp.Labels.GetLabel with grey text and a
        /// four-entry named size list. The bindings added afterwards override text, colour, font
        /// size and both alignments with this control's properties, so the label ends up black and
        /// sized by DefaultFontSize unless those properties are set.
        /// </summary>
        protected SharelinkLabel TextLabel
        {
            get
            {
                if (_textLabel == null)
                {
                    var namedSizes = new List<NamedSize> { NamedSize.Medium, NamedSize.Medium, NamedSize.Small, NamedSize.Small };
                    _textLabel = SharelinkApp.Labels.GetLabel(null, Color.Gray, FontAttributes.None, namedSizes);
                    _textLabel.SetBinding(Label.TextProperty, new Binding(nameof(Text), BindingMode.OneWay, null, null, null, this));
                    _textLabel.SetBinding(Label.TextColorProperty, new Binding(nameof(TextColor), BindingMode.OneWay, null, null, null, this));
                    _textLabel.SetBinding(Label.FontSizeProperty, new Binding(nameof(FontSize), BindingMode.OneWay, null, null, null, this));
                    _textLabel.SetBinding(Label.HorizontalTextAlignmentProperty, new Binding(nameof(HorizontalTextAlignment), BindingMode.OneWay, null, null, null, this));
                    _textLabel.SetBinding(Label.VerticalTextAlignmentProperty, new Binding(nameof(VerticalTextAlignment), BindingMode.OneWay, null, null, null, this));
                }

                return _textLabel;
            }
        }

        /// <summary>
        /// Created once, with empty text and no image, so only its 2-wide border in the Primary
        /// colour shows. Its Clicked is hooked to OnButtonClicked only at creation, so handlers are
        /// not attached twice.
        /// </summary>
        HyperlinkButton Button
        {
            get
            {
                if (_button == null)
                {
                    _button = new HyperlinkButton
                    {
                        Text = string.Empty,
                        Image = null,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        BackgroundColor = Color.Transparent,
                        BorderWidth = 2,
                        CornerRadius = 3,
                        BorderColor = SharelinkApp.GetColor("Primary")
                    };
                    _button.Clicked += OnButtonClicked;
                }

                return _button;
            }
        }

        /// <summary>
        /// Width and height are taken from ImageWidthRequest and ImageHeightRequest as they stand
        /// at creation, which is DefaultImageSize unless set earlier. Later changes arrive through
        /// those properties' callbacks.
        /// </summary>
        NoFlickerImageView Image
        {
            get
            {
                if (_image == null)
                {
                    // Centred horizontally and pushed to the bottom of the top row, so the image
                    // sits directly above the text.
                    _image = new NoFlickerImageView
                    {
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.End,
                        WidthRequest = ImageWidthRequest,
                        HeightRequest = ImageHeightRequest
                    };
                    _image.SetBinding(Xamarin.Forms.Image.SourceProperty, new Binding(nameof(Source), BindingMode.OneWay, null, null, null, this));
                }

                return _image;
            }
        }

        #endregion
        #region ViewModel Properties

        /// <summary>
        /// The callback of IsToggledProperty forwards this value to the overlay button's IsToggled.
        /// </summary>
        public bool IsToggled
        {
            get { return (bool)GetValue(IsToggledProperty); }
            set { SetValue(IsToggledProperty, value); }
        }

        public Color ToggledColor
        {
            get { return (Color)GetValue(ToggledColorProperty); }
            set { SetValue(ToggledColorProperty, value); }
        }

        /// <summary>
        /// Applied to the image's HeightRequest by the property callback.
        /// </summary>
        public double ImageHeightRequest
        {
            get { return (double)GetValue(ImageHeightRequestProperty); }
            set { SetValue(ImageHeightRequestProperty, value); }
        }

        public double ImageWidthRequest
        {
            get { return (double)GetValue(ImageWidthRequestProperty); }
            set { SetValue(ImageWidthRequestProperty, value); }
        }

        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public TextAlignment HorizontalTextAlignment
        {
            get { return (TextAlignment)GetValue(HorizontalTextAlignmentProperty); }
            set { SetValue(HorizontalTextAlignmentProperty, value); }
        }

        public TextAlignment VerticalTextAlignment
        {
            get { return (TextAlignment)GetValue(VerticalTextAlignmentProperty); }
            set { SetValue(VerticalTextAlignmentProperty, value); }
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }
        #endregion
        #region Property Defaults
        /// <summary>
        /// Read only when the static FontSizeProperty is created, using a four-entry named size
        /// list for Label.
        /// </summary>
        static double DefaultFontSize
        {
            get
            {
                var namedSizes = new List<NamedSize> { NamedSize.Large, NamedSize.Large, NamedSize.Micro, NamedSize.Micro };
                return SharelinkApp.Font.GetNamedSize(typeof(Label), namedSizes);
            }
        }

        /// <summary>
        /// Shared default for image width and height, read when the two static image-size
        /// properties are created.
        /// </summary>
        static double DefaultImageSize
        {
            get
            {
                return SharelinkApp.Size.GetSize(new List<double> { 40, 40, 24, 24 });
            }
        }
        #endregion
        #region Bindable Properties

        /// <summary>
        /// Every property below defaults to TwoWay binding mode. Each callback returns early when
        /// the new value is null or the bindable is not a CustomImageButton.
        /// </summary>
        public static readonly BindableProperty IsToggledProperty =
                    BindableProperty.Create(nameof(IsToggled), typeof(bool), typeof(CustomImageButton), false, BindingMode.TwoWay, null, (bindable, oldValue, newValue) =>
                    {
                        var view = bindable as CustomImageButton;
                        if (newValue == null || view == null)
                        {
                            return;
                        }
                        var val = (bool)newValue;
                        // Only the overlay button receives the toggle state; the image and label
                        // get nothing from this callback.
                        view.Button.IsToggled = val;
                    });

        /// <summary>
        /// The default colour is looked up with SharelinkApp.GetColor while the type's static
        /// fields initialise, so that lookup must work before the first CustomImageButton is used.
        /// </summary>
        public static readonly BindableProperty ToggledColorProperty =
                    BindableProperty.Create(nameof(ToggledColor), typeof(Color), typeof(CustomImageButton), SharelinkApp.GetColor("PressedButtonEndColor"), BindingMode.TwoWay, null, (bindable, oldValue, newValue) =>
                    {
                        var view = bindable as CustomImageButton;
                        if (newValue == null || view == null)
                        {
                            return;
                        }
                        var val = (Color)newValue;
                        view.Button.ToggledColor = val;
                    });

        public static readonly BindableProperty ImageHeightRequestProperty =
                    BindableProperty.Create(nameof(ImageHeightRequest), typeof(double), typeof(CustomImageButton), DefaultImageSize, BindingMode.TwoWay, null, (bindable, oldValue, newValue) =>
                    {
                        var view = bindable as CustomImageButton;
                        if (newValue == null || view == null)
                        {
                            return;
                        }
                        var val = (double)newValue;
                        // Reading Image here creates it if needed, and the lazy getter then picks
                        // up the current request values.
                        view.Image.HeightRequest = val;
                    });

        public static readonly BindableProperty ImageWidthRequestProperty =
                    BindableProperty.Create(nameof(ImageWidthRequest), typeof(double), typeof(CustomImageButton), DefaultImageSize, BindingMode.TwoWay, null, (bindable, oldValue, newValue) =>
                    {
                        var view = bindable as CustomImageButton;
                        if (newValue == null || view == null)
                        {
                            return;
                        }
                        var val = (double)newValue;
                        view.Image.WidthRequest = val;
                    });

        public static readonly BindableProperty SourceProperty =
                    BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(CustomImageButton), null, BindingMode.TwoWay, null, (bindable, oldValue, newValue) =>
                    {
                        var view = bindable as CustomImageButton;
                        if (newValue == null || view == null)
                        {
                            return;
                        }
                        // The image also has a one-way binding to Source, so a new value reaches
                        // it through that binding even when this callback returns early on null.
                        view.Image.Source = (ImageSource)newValue;
                    });

        /// <summary>
        /// This property and the text, colour and font-size properties below reach the label
        /// through the bindings set in TextLabel; their callbacks write the incoming value back to
        /// the same property.
        /// </summary>
        public static readonly BindableProperty HorizontalTextAlignmentProperty =
                    BindableProperty.Create(nameof(HorizontalTextAlignment), typeof(TextAlignment), typeof(CustomImageButton), TextAlignment.Center, BindingMode.TwoWay, null, (bindable, oldValue, newValue) =>
                    {
                        var view = bindable as CustomImageButton;
                        if (newValue == null || view == null)
                        {
                            return;
                        }
                        view.HorizontalTextAlignment = (TextAlignment)newValue;
                    });

        public static readonly BindableProperty VerticalTextAlignmentProperty =
                    BindableProperty.Create(nameof(VerticalTextAlignment), typeof(TextAlignment), typeof(CustomImageButton), TextAlignment.Center, BindingMode.TwoWay, null, (bindable, oldValue, newValue) =>
                    {
                        var view = bindable as CustomImageButton;
                        if (newValue == null || view == null)
                        {
                            return;
                        }
                        view.VerticalTextAlignment = (TextAlignment)newValue;
                    });

        /// <summary>
        /// Defaults to an empty string, so a new control shows no text.
        /// </summary>
        public static readonly BindableProperty TextProperty =
                    BindableProperty.Create(nameof(Text), typeof(string), typeof(CustomImageButton), string.Empty, BindingMode.TwoWay, null, (bindable, oldValue, newValue) =>
                    {
                        var view = bindable as CustomImageButton;
                        if (newValue == null || view == null)
                        {
                            return;
                        }
                        view.Text = (string)newValue;
                    });

        /// <summary>
        /// Defaults to black, which the label binding applies over the grey passed to GetLabel.
        /// </summary>
        public static readonly BindableProperty TextColorProperty =
                    BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(CustomImageButton), Color.Black, BindingMode.TwoWay, null, (bindable, oldValue, newValue) =>
                    {
                        var view = bindable as CustomImageButton;
                        if (newValue == null || view == null)
                        {
                            return;
                        }
                        view.TextColor = (Color)newValue;
                    });

        public static readonly BindableProperty FontSizeProperty =
                    BindableProperty.Create(nameof(FontSize), typeof(double), typeof(CustomImageButton), DefaultFontSize, BindingMode.TwoWay, null, (bindable, oldValue, newValue) =>
                    {
                        var view = bindable as CustomImageButton;
                        if (newValue == null || view == null)
                        {
                            return;
                        }
                        view.FontSize = (double)newValue;
                    });

        #endregion
    }
}
