/*
 * A small half-transparent white box that serves as one page indicator; DotLayout gives it an
 * Index and raises its opacity to 1 when that Index is selected.
 */
using Xamarin.Forms;

namespace Lanterex.Forms.Controls
{
    public class Dot : BoxView
    {
        public Dot()
        {
            Opacity = 0.5;
            BackgroundColor = Color.White;
        }
        
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create
        (
          nameof(CornerRadius),
          typeof(double),
          typeof(Dot),
          12.0,
          BindingMode.OneWay
        );

        public double CornerRadius
        {
          get { return (double)GetValue(CornerRadiusProperty); }
          set { SetValue(CornerRadiusProperty, value); }
        }
        
        public static readonly BindableProperty IndexProperty = BindableProperty.Create
        (
          nameof(Index),
          typeof(int),
          typeof(Dot),
          0,
          BindingMode.OneWay
        );

        /// <summary>
        /// Zero-based slot set by DotLayout when the dot is created, and compared with
        /// SelectedPosition to choose the highlighted dot.
        /// </summary>
        public int Index
        {
          get { return (int)GetValue(IndexProperty); }
          set { SetValue(IndexProperty, value); }
        }
    }
}
