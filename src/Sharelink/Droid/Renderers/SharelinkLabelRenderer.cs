/*
 * Applies a custom typeface and a density-based text size to SharelinkLabel on Android. When a
 * SharelinkLabel is attached, a non-empty font family is loaded as an asset named after it plus
 * .ttf. If that fails, it falls back to a file path of the same name, then to the default
 * typeface. After that, and after every text or font property change, the text size is set again
 * in dip units once the base renderer has handled the change.
 */
using Android.Content;
using Android.Support.Design.Internal;
using Android.Widget;
using Sharelink.Infrastructure.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using System;
using Android.Runtime;
using System.ComponentModel;
using Android.Util;
using Android.Text;

using Android.Graphics;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Sharelink.Infrastructure.Views.Controls.SharelinkLabel), typeof(Sharelink.Droid.Renderers.SharelinkLabelRenderer))]

namespace Sharelink.Droid.Renderers
{
    [Preserve(AllMembers = true)]
    public class SharelinkLabelRenderer : LabelRenderer
    {
        public SharelinkLabelRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            if (Control == null || e.NewElement == null)
            {
                return;
            }
            // NewElement is known to be non-null here, so this is its cast. Any other Label type
            // leaves XF_Label null and stops setup.
            this.XF_Label = e.NewElement != null ? e.NewElement as SharelinkLabel : e.OldElement as SharelinkLabel;

            if (this.XF_Label == null)
            {
                return;
            }
            Droid_TextView = Control;

            if (Droid_TextView == null)
            {
                return;
            }

            if (!string.IsNullOrEmpty(this.XF_Label.FontFamily))
            {
                try
                {
                    // Example: family Name loads the asset Name.ttf. If that throws, Name.ttf is
                    // tried as a file path, and if that also throws, the default typeface is used.
                    Droid_TextView.Typeface = Typeface.CreateFromAsset(this.Context.Assets, this.XF_Label.FontFamily + ".ttf");
                }
                catch (Exception e1)
                {
                    try
                    {
                        Droid_TextView.Typeface = Typeface.CreateFromFile(this.XF_Label.FontFamily + ".ttf");
                    }
                    catch (Exception e2)
                    {
                        Droid_TextView.Typeface = Typeface.Default;
                    }
                }
            }
            SetFontSizeAgain();
        }

        /// <summary>
        /// Bold takes precedence over italic. Name with Bold and Italic gives Name-SemiBold.ttf,
        /// Italic alone gives Name-Italic.ttf, and anything else gives Name-Regular.ttf.
        /// </summary>
        private static String GetFontName(string fontFamily, FontAttributes fontAttributes)
        {
            string fontType = "Regular";
            bool isBold = fontAttributes.HasFlag(FontAttributes.Bold);
            bool isItalic = fontAttributes.HasFlag(FontAttributes.Italic);
            if (isBold)
            {
                fontType = "SemiBold";
            }
            else if (isItalic)
            {
                fontType = "Italic";
            }
            return fontFamily + "-" + fontType + ".ttf";
        }

        /// <summary>
        /// Native view and element are cached in OnElementChanged. SetFontSizeAgain does nothing
        /// until both are set.
        /// </summary>
        protected TextView Droid_TextView { set; get; }
        protected SharelinkLabel XF_Label { set; get; }
        
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Base handling runs first, so the dip size set below is the last one applied for
            // these properties.
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Label.FormattedTextProperty.PropertyName
                || e.PropertyName == Label.TextProperty.PropertyName
                || e.PropertyName == Label.FontAttributesProperty.PropertyName
                || e.PropertyName == Label.FontProperty.PropertyName
                || e.PropertyName == Label.FontSizeProperty.PropertyName
                || e.PropertyName == Label.FontFamilyProperty.PropertyName
                || e.PropertyName == Label.TextColorProperty.PropertyName)
            {
                this.SetFontSizeAgain();
            }
        }

        protected void SetFontSizeAgain()
        {
            if (this.XF_Label == null)
            {
                return;
            }
            if (Droid_TextView == null)
            {
                return;
            }
            // Dip units scale with screen density only, not with the system font-scale setting
            // that sp units follow.
            Droid_TextView.SetTextSize(ComplexUnitType.Dip, (float)this.XF_Label.FontSize);
            
        }


        
      

    }
}
