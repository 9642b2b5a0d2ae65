/*
 * Tappable image-plus-label layout whose sizes are derived from a given label height and width.
 * The constructor computes the image size, the margin and the overall size request, then lazily
 * builds an image and a label, adds them in that order, and attaches a tap recogniser that raises
 * Clicked. With IsImageOnLeft the stack is horizontal (image, then label); otherwise it is
 * vertical, with the image above the label. GetSizeRequest repeats the same arithmetic without
 * building a view, so callers can know the resulting size first.
 */
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views.Controls
{
    public class ImageButtonStackLayout : StackLayout
    {
        #region Public Properties

        /// <summary>
        /// Read only while constructing; changing it later does not alter orientation or margins
        /// already applied.
        /// </summary>
        public bool IsImageOnLeft { get; set; } = true;

        #endregion

        #region Private Fields

        Label _label;
        Image _image;
        double _netImageSize;
        double _imageMargin;
        /// <summary>
        /// These stay at -1 until the public constructor stores the caller's values.
        /// </summary>
        double _labelWidth = -1;
        double _labelHeight = -1;
        double _fontSize = -1;
        double _imageSizeFactor;
        double _imageMarginFactor;
        #endregion

        #region Constructors

        /// <summary>
        /// Leaves the size fields at their initial values and adds no children.
        /// </summary>
        ImageButtonStackLayout() : base()
        {

        }
        public ImageButtonStackLayout(double labelHeight, double labelWidth, double fontSize, bool isImageOnLeft) : base()
        {
            _labelHeight = labelHeight;
            _labelWidth = labelWidth;
            _fontSize = fontSize;
            IsImageOnLeft = isImageOnLeft;
            // Image-on-left uses an image twice the label height with a margin of a quarter of
            // that size; the vertical form keeps the double size but has no margin.
            if (IsImageOnLeft)
            {
                _imageSizeFactor = 2.0;
                _imageMarginFactor = 0.25;
            }
            else
            {
                _imageSizeFactor = 2.0;
                _imageMarginFactor = 0;
            }

            // Example: labelHeight 20, labelWidth 100, image on left gives net image 40, margin
            // 10, minimum size 40 + 2 × 10 = 60, height 60 and width 60 + 100 + 10 = 170. The
            // vertical form with the same label gives net 40, margin 0, width max(100, 40) = 100
            // and height 20 + 40 = 60.
            _netImageSize = ImageSizeFactor * _labelHeight;
            _imageMargin = ImageMarginFactor * _netImageSize;

            double widthRequest, heightRequest;

            // The image plus its margin on both sides. A horizontal stack uses this as its height;
            // a vertical one uses it as its minimum width.
            double minimumSize = (1 + 2 * ImageMarginFactor) * _netImageSize;

            if (IsImageOnLeft)
            {
                heightRequest = minimumSize;

                widthRequest = heightRequest + labelWidth + _imageMargin;
            }
            else
            {
                if (_labelWidth > minimumSize)
                    widthRequest = _labelWidth;
                else
                    widthRequest = minimumSize;

                heightRequest = labelHeight + ((1 + 2 * ImageMarginFactor) * _netImageSize);
            }

            Orientation = IsImageOnLeft ? StackOrientation.Horizontal : StackOrientation.Vertical;
            HorizontalOptions = LayoutOptions.Center;
            VerticalOptions = LayoutOptions.Center;
            WidthRequest = widthRequest;
            HeightRequest = heightRequest;
            Spacing = 0;

            // All fields must be set before this point, because the lazy getters read them on this
            // first access.
            Children.Add(ButtonImage);
            Children.Add(ButtonLabel);

            // Image and label are input-transparent, so a tap anywhere reaches this recogniser on
            // the layout.
            TapGestureRecognizer tapGesture = new TapGestureRecognizer();

            tapGesture.Tapped += (s, ev) =>
            {
                OnClicked();
            };

            GestureRecognizers.Add(tapGesture);
        }
        #endregion
        #region Constructor Extension
        /// <summary>
        /// Returns (width request, height request, net image size) using the same factors and
        /// formulas as the constructor.
        /// </summary>
        public static System.Tuple<double, double, double> GetSizeRequest(double labelHeight, double labelWidth, double fontSize, bool isImageOnLeft)
        {
            double imageSizeFactor, imageMarginFactor;

            if (isImageOnLeft)
            {
                imageSizeFactor = 2.0;
                imageMarginFactor = 0.25;
            }
            else
            {
                imageSizeFactor = 2.0;
                imageMarginFactor = 0;
            }

            double netImageSize = imageSizeFactor * labelHeight;
            double imageMargin = imageMarginFactor * netImageSize;

            double widthRequest, heightRequest;

            double minimumSize = (1 + 2 * imageMarginFactor) * netImageSize;

            if (isImageOnLeft)
            {
                heightRequest = minimumSize;

                widthRequest = heightRequest + labelWidth + imageMargin;
            }
            else
            {
                if (labelWidth > minimumSize)
                    widthRequest = labelWidth;
                else
                    widthRequest = minimumSize;

                heightRequest = labelHeight + ((1 + 2 * imageMarginFactor) * netImageSize);
            }

            return new System.Tuple<double, double, double>(widthRequest, heightRequest, netImageSize);
        }
        #endregion
        #region Computed Properties

        /// <summary>
        /// Setting this after construction does not recompute the stored sizes or resize the
        /// children.
        /// </summary>
        public double ImageSizeFactor
        {
            get { return _imageSizeFactor; }
            set { _imageSizeFactor = value; }
        }

        public double ImageMarginFactor
        {
            get { return _imageMarginFactor; }
            set { _imageMarginFactor = value; }
        }

        public double NetImageSize
        {
            get { return _netImageSize; }
        }

        public double ImageMargin
        {
            get { return _imageMargin; }
        }

        public Label ButtonLabel
        {
            get
            {
                if (_label == null)
                {
                    // The margin goes on the right in the horizontal form and at the bottom in the
                    // vertical one. With the vertical factor of 0, that margin is 0.
                    _label = new Label
                    {
                        HeightRequest = _labelHeight,
                        WidthRequest = _labelWidth,
                        FontSize = _fontSize,
                        InputTransparent = true,
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalTextAlignment = TextAlignment.Center,
                        Margin = IsImageOnLeft ? new Thickness(0, 0, _imageMargin, 0) : new Thickness(0, 0, 0, _imageMargin)
                    };
                }

                return _label;
            }
        }

        public Image ButtonImage
        {
            get
            {
                if (_image == null)
                {
                    // Square at the net image size, with the same margin on every side. AspectFit
                    // keeps the picture's proportions inside that square.
                    _image = new Image
                    {
                        InputTransparent = true,
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.Center,
                        WidthRequest = _netImageSize,
                        HeightRequest = _netImageSize,
                        Aspect = Aspect.AspectFit,
                        Margin = new Thickness(_imageMargin)
                    };
                }

                return _image;
            }
        }
        #endregion
        #region Events

        public event System.EventHandler Clicked;
        /// <summary>
        /// Raises Clicked with this layout as sender; does nothing without subscribers.
        /// </summary>
        void OnClicked()
        {
            if (Clicked != null)
                Clicked(this, System.EventArgs.Empty);
        }
        #endregion
    }
}
