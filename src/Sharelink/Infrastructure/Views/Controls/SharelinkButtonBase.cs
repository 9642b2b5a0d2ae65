using System;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views.Controls
{
    /// <summary>
    /// Class SharelinkButtonBase.
    /// </summary>
    /// <seealso cref="Xamarin.Forms.Button" />
    public abstract class SharelinkButtonBase : Button
    {
        /// <summary>
        /// Defines the LongPressed event handler
        /// </summary>
        private EventHandler longPressedEventHandler;
        /// <summary>
        /// Defines the Down event handler
        /// </summary>
        private EventHandler downEventHandler;
        /// <summary>
        /// Defines the Up event handler
        /// </summary>
        private EventHandler upEventHandler;
        /// <summary>
        /// Defines the BackupBackgroundColor
        /// </summary>
        private string BackupBackgroundColor = string.Empty;

        /// <summary>
        /// Defines the IsUpperCaseProperty
        /// </summary>
        public static readonly BindableProperty IsUpperCaseProperty =
            BindableProperty.Create("IsUpperCase",
            typeof(bool),
            typeof(SharelinkButtonBase),
            default(bool),
            defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Defines the IsToggledProperty
        /// </summary>
        public static readonly BindableProperty IsToggledProperty =
                               BindableProperty.Create("IsToggled",
                                                       typeof(bool),
                                                       typeof(SharelinkButtonBase),
                                                       default(bool),
                                                       defaultBindingMode: BindingMode.TwoWay,
                                                       propertyChanged: (bindable, oldValue, newValue) =>
                                                       {
                                                           // The pattern match doubles as the cast; a bool
                                                           // change never arrives as null, so in practice this
                                                           // only filters non-button bindables.
                                                           if (!(bindable is SharelinkButtonBase SharelinkButtonBase && newValue != null)) return;

                                                           // Writing the same value back through the property
                                                           // raises no further change, so this does not
                                                           // recurse.
                                                           SharelinkButtonBase.IsToggled = (bool)newValue;
                                                           // The first toggle change captures the untoggled
                                                           // colour once, so later toggles cannot overwrite it
                                                           // with the toggled colour.
                                                           if (string.IsNullOrEmpty(SharelinkButtonBase.BackupBackgroundColor))
                                                           {
                                                               // Stored as hex text so that an empty string can
                                                               // mean "not yet captured"; a later change to
                                                               // BackgroundColor while untoggled is not picked up.
                                                               SharelinkButtonBase.BackupBackgroundColor = SharelinkButtonBase.BackgroundColor.ToHex();
                                                           }

                                                           if (SharelinkButtonBase.IsToggled)
                                                           {
                                                               SharelinkButtonBase.BackgroundColor = SharelinkButtonBase.ToggledColor;
                                                           }
                                                           else
                                                           {
                                                               // Restores the colour captured at the first toggle
                                                               // change, not whatever BackgroundColor was last set
                                                               // to.
                                                               SharelinkButtonBase.BackgroundColor = Color.FromHex(SharelinkButtonBase.BackupBackgroundColor);
                                                           }
                                                       });

        /// <summary>
        /// Defines the ToggledColorProperty
        /// </summary>
        public static readonly BindableProperty ToggledColorProperty =
            BindableProperty.Create("ToggledColor",
                typeof(Color),
                typeof(SharelinkButtonBase),
                SharelinkApp.GetColor("PressedButtonEndColor"),
                defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Defines the LongClickableProperty
        /// </summary>
        public static readonly BindableProperty LongClickableProperty =
                               BindableProperty.Create("LongClickable",
                                                       typeof(bool),
                                                       typeof(SharelinkButtonBase),
                                                       default(bool),
                                                       defaultBindingMode: BindingMode.TwoWay,
                                                       propertyChanged: (bindable, oldValue, newValue) =>
                                                       {
                                                           // The handler only checks the type and does nothing
                                                           // else; LongClickable is read elsewhere as a plain
                                                           // flag.
                                                           if (!(bindable is SharelinkButtonBase SharelinkButtonBase && newValue != null)) return;
                                                       });

        /// <summary>
        /// Defines the <see cref="SharelinkButtonBase"/>
        /// </summary>
        public SharelinkButtonBase()
        {
            // Micro on phones and Small otherwise, as chosen by the app font helper's two size
            // arguments.
            FontSize = SharelinkApp.Font.GetNamedSize(typeof(Button), NamedSize.Micro, NamedSize.Small);
            FontFamily = "OpenSans-Regular";
        }

        /// <summary>
        /// Defines the Up event
        /// </summary>
        public new event EventHandler Up { add => upEventHandler += value; remove => upEventHandler -= value; }

        /// <summary>
        /// Defines the Down event
        /// </summary>
        public new event EventHandler Down { add => downEventHandler += value; remove => downEventHandler -= value; }

        /// <summary>
        /// Defines the LongPressed event
        /// </summary>
        public new event EventHandler LongPressed { add => longPressedEventHandler += value; remove => longPressedEventHandler -= value; }

        /// <summary>
        /// The OnUp
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="e">The e<see cref="EventArgs"/></param>
        void OnUp(object sender, EventArgs e) => upEventHandler?.Invoke(this, e);

        /// <summary>
        /// The OnDown
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="e">The e<see cref="EventArgs"/></param>
        void OnDown(object sender, EventArgs e) => downEventHandler?.Invoke(this, e);

        /// <summary>
        /// The OnLongPressed
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="e">The e<see cref="EventArgs"/></param>
        void OnLongPressed(object sender, EventArgs e) => longPressedEventHandler?.Invoke(this, e);

        /// <summary>
        /// Gets or sets a value indicating whether IsUpperCase
        /// </summary>
        public bool IsUpperCase { get => (bool)base.GetValue(IsUpperCaseProperty); set => base.SetValue(IsUpperCaseProperty, value); }

        /// <summary>
        /// Gets or sets a value indicating whether IsToggled
        /// </summary>
        public bool IsToggled { get => (bool)base.GetValue(IsToggledProperty); set => base.SetValue(IsToggledProperty, value); }

        /// <summary>
        /// Gets or sets the ToggledColor
        /// </summary>
        public Color ToggledColor { get => (Color)base.GetValue(ToggledColorProperty); set => base.SetValue(ToggledColorProperty, value); }

        /// <summary>
        /// Gets or sets a value indicating whether LongClickable
        /// </summary>
        public bool LongClickable { get => (bool)base.GetValue(LongClickableProperty); set => base.SetValue(LongClickableProperty, value); }

        /// <summary>
        /// The OnLongPressed
        /// </summary>
        public virtual void OnLongPressed() => OnLongPressed(this, EventArgs.Empty);

        /// <summary>
        /// The OnDown
        /// </summary>
        public virtual void OnDown() => OnDown(this, EventArgs.Empty);

        /// <summary>
        /// The OnUp
        /// </summary>
        public virtual void OnUp() => OnUp(this, EventArgs.Empty);
    }
}
