/*
 * A single page-indicator dot: a BoxView that starts in the same colour DotLayout uses for
 * inactive dots, with an Index that DotLayout sets to its position and compares against
 * SelectedPosition to pick the highlighted dot.
 */
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views.Onboarding
{
	public class Dot : BoxView
	{
		public Dot()
		{
			BackgroundColor = Color.FromHex("#400062CC");
		}

		public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(
	   nameof(CornerRadius),
	   typeof(double),
	   typeof(Dot),
	   12d,
	   BindingMode.OneWay);

		public double CornerRadius
		{
			get { return (double)GetValue(CornerRadiusProperty); }
			set { SetValue(CornerRadiusProperty, value); }
		}

		public static readonly BindableProperty IndexProperty = BindableProperty.Create(
	   nameof(Index),
	   typeof(int),
	   typeof(Dot),
	   0,
	   BindingMode.OneWay);

		public int Index
		{
			get { return (int)GetValue(IndexProperty); }
			set { SetValue(IndexProperty, value); }
		}
	}
}
