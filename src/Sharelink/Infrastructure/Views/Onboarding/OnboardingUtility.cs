/*
 * Picks the onboarding title and subtitle font sizes from the smaller screen side in
 * device-independent pixels. It steps down through fixed bands from 1000 and above to below 300.
 * Every band sets both sizes, so the zeroed values of a no-argument struct are never returned.
 */
using Sharelink.Plugin;

namespace Sharelink.Infrastructure.Views.Onboarding
{
	public class OnboardingUtility
	{
		public static OnboardingUiParams GetOnboardingUiParams()
		{
			OnboardingUiParams result = new OnboardingUiParams();

			int smallScreenDimension = CrossDisplay.Current.SmallerScreenDimensionInDip;

			// Bands are tested top-down with inclusive lower bounds. For example, 834 gives 42/30,
			// while 833 falls into the 684–833 band and gives 30/22.
			if (smallScreenDimension >= 1000)
			{
				result.TitleFontSize = 44;
				result.SubtitleFontSize = 32;
			}
			else if (smallScreenDimension >= 834
				&& smallScreenDimension < 1000)
			{
				result.TitleFontSize = 42;
				result.SubtitleFontSize = 30;
			}
			else if (smallScreenDimension >= 684
				&& smallScreenDimension < 834)
			{
				result.TitleFontSize = 30;
				result.SubtitleFontSize = 22;
			}
			else if (smallScreenDimension >= 480
				&& smallScreenDimension < 684)
			{
				result.TitleFontSize = 26;
				result.SubtitleFontSize = 20;
			}
			else if (smallScreenDimension >= 400
				&& smallScreenDimension < 480)
			{
				result.TitleFontSize = 24;
				result.SubtitleFontSize = 18;
			}
			else if (smallScreenDimension >= 340
				&& smallScreenDimension < 400)
			{
				result.TitleFontSize = 22;
				result.SubtitleFontSize = 16;
			}
			else if (smallScreenDimension >= 300
				&& smallScreenDimension < 340)
			{
				// The 300–339 band uses the same 22/16 as the 340–399 band.
				result.TitleFontSize = 22;
				result.SubtitleFontSize = 16;
			}
			else
			{
				// Anything below 300, including zero or a negative value, gets the smallest sizes,
				// 18/12.
				result.TitleFontSize = 18;
				result.SubtitleFontSize = 12;
			}

			return result;
		}
	}
}
