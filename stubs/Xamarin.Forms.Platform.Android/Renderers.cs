// Stand-in for Xamarin.Forms.Platform.Android: the renderer base classes that the app's
// renderers derive from. A renderer is a native view group for one element: SetElement raises
// OnElementChanged and forwards the element's property changes to OnElementPropertyChanged. A host
// makes the renderer registered for an element (IVisualElementRenderer) with the activity as context.
using System;
using System.ComponentModel;
using AButton = Android.Widget.Button;
using AContext = Android.Content.Context;
using AImageView = Android.Widget.ImageView;
using ATextView = Android.Widget.TextView;
using AView = Android.Views.View;
using AViewGroup = Android.Views.ViewGroup;

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    public interface IVisualElementRenderer : IRegisterable
    {
        void SetElement(VisualElement element);
    }

    public class VisualElementRenderer<TElement> : AViewGroup, IVisualElementRenderer where TElement : VisualElement
    {
        public VisualElementRenderer(AContext context) : base(context)
        {
        }

        public TElement Element { get; private set; }

        /// <summary>
        /// In Forms, SetElement also builds renderers for the element's children. Here it only
        /// moves the property-change subscription and raises OnElementChanged.
        /// </summary>
        public void SetElement(VisualElement element)
        {
            var oldElement = Element;
            if (oldElement != null)
            {
                oldElement.PropertyChanged -= OnElementPropertyChanged;
            }
            Element = (TElement)element;
            if (Element != null)
            {
                Element.PropertyChanged += OnElementPropertyChanged;
            }
            OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
    }

    public class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
    {
        public ViewRenderer(AContext context) : base(context)
        {
        }

        public TNativeView Control { get; private set; }

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
            AddView(control);
        }
    }

    /// <summary>Shows the label's text in a native TextView.</summary>
    public class LabelRenderer : ViewRenderer<Label, ATextView>
    {
        public LabelRenderer(AContext context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null)
            {
                if (Control == null)
                {
                    SetNativeControl(new ATextView(Context));
                }
                Control.Text = e.NewElement.Text;
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Label.TextProperty.PropertyName && Control != null)
            {
                Control.Text = Element.Text;
            }
        }
    }

    /// <summary>Shows the button's text in a native Button.</summary>
    public class ButtonRenderer : ViewRenderer<Button, AButton>
    {
        public ButtonRenderer(AContext context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null)
            {
                if (Control == null)
                {
                    SetNativeControl(new AButton(Context));
                }
                // Only the text is copied. The Forms button renderer also applies font and colours
                // and sends the element's Clicked on a native click, which this stub never does.
                Control.Text = e.NewElement.Text;
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Button.TextProperty.PropertyName && Control != null)
            {
                Control.Text = Element.Text;
            }
        }
    }

    /// <summary>Holds a native ImageView for the image.</summary>
    public class ImageRenderer : ViewRenderer<Image, AImageView>
    {
        public ImageRenderer(AContext context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Image> e)
        {
            base.OnElementChanged(e);
            // No image is loaded into the ImageView here, unlike Forms, whose image renderer loads
            // the element's Source into it.
            if (e.NewElement != null && Control == null)
            {
                SetNativeControl(new AImageView(Context));
            }
        }
    }

    public class BoxRenderer : VisualElementRenderer<BoxView>
    {
        public BoxRenderer(AContext context) : base(context)
        {
        }
    }

    public class PageRenderer : VisualElementRenderer<Page>
    {
        public PageRenderer(AContext context) : base(context)
        {
        }
    }
}
