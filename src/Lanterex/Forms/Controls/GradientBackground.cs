/*
 * Pairs two Gradient objects, one for the normal state and one for the pressed state, as bindable
 * properties. Create forwards to a protected constructor that rejects a null for either state.
 * When a state is not set, its property returns a default Gradient built from fixed hex colours.
 */
using System;
using Xamarin.Forms;

namespace Lanterex.Forms.Controls
{
	public class GradientBackground : BindableObject
	{
		public static readonly BindableProperty DefaultProperty =
			BindableProperty.Create(propertyName: nameof(Default),
									returnType: typeof(Gradient),
									declaringType: typeof(GradientBackground),
									defaultValue: DefaultGradientBackground,
									defaultBindingMode: BindingMode.TwoWay,
									propertyChanged: (bindable, oldValue, newValue) =>
                                    {
										var backgroundGradient = bindable as GradientBackground;
                                        if (newValue is null)
                                            return;
                                    });

        public static readonly BindableProperty PressedProperty =
            BindableProperty.Create(propertyName: nameof(Pressed),
                                    returnType: typeof(Gradient),
									declaringType: typeof(GradientBackground),
                                    defaultValue: PressedGradientBackground,
                                    defaultBindingMode: BindingMode.TwoWay,
									propertyChanged: (bindable, oldValue, newValue) =>
                                    {
										var backgroundGradient = bindable as GradientBackground;
                                        if (newValue is null)
                                            return;
                                    });

        /// <summary>
        /// Builds a new Gradient on each read. Its three colours match the Gradient class's own
        /// property defaults, so the default state looks like an unset Gradient.
        /// </summary>
        static Gradient DefaultGradientBackground
        {
            get
            {
				return Gradient.Create(Color.FromHex("#3381D6"), Color.FromHex("#0062CC"), Color.FromHex("#0058B8"));
            }
        }

        static Gradient PressedGradientBackground
        {
            get
            {
				return Gradient.Create(Color.FromHex("#0058B8"), Color.FromHex("#80418DDB"), Color.FromHex("#0058B8"));
            }
        }

		public static GradientBackground Create(Gradient defaultState, Gradient pressedState)
		{
			return new GradientBackground(defaultState, pressedState);

		}

		protected GradientBackground()
        {
			
        }

		protected GradientBackground(Gradient defaultState, Gradient pressedState)
		{
			// Both states must be supplied together. A null for either throws before either
			// property is set.
			if (defaultState is null || pressedState is null)
			{
				throw new ArgumentNullException();
			}
			Default = defaultState;
			Pressed = pressedState;
		}

		public Gradient Default
        {
            get { return (Gradient)GetValue(DefaultProperty); }
            set { SetValue(DefaultProperty, value); }
        }

        public Gradient Pressed
        {
            get { return (Gradient)GetValue(PressedProperty); }
            set { SetValue(PressedProperty, value); }
        }
    }
}
