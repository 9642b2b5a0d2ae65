/*
 * Holds three label measurements (font size, width and height) as a mutable value type, so each
 * copy can be changed on its own; every property is a plain get and set over its backing field.
 */
namespace Sharelink.Infrastructure.Views
{
    public struct ButtonLayoutKeyParams
    {
        /// <summary>
        /// The defaults (10, 50, 15) apply only when at least one argument is passed; new
        /// ButtonLayoutKeyParams() with no arguments, or default, leaves all three at 0.
        /// </summary>
        public ButtonLayoutKeyParams(double labelFontSize = 10, double labelWidth = 50, double labelHeight = 15)
        {
            this._labelFontSize = labelFontSize;
            this._labelWidth = labelWidth;
            this._labelHeight = labelHeight;
        }

        private double _labelFontSize;
        private double _labelWidth;
        private double _labelHeight;

        public double LabelFontSize
        {
            get { return _labelFontSize; }
            set { _labelFontSize = value; }
        }

        public double LabelWidth
        {
            get { return _labelWidth; }
            set { _labelWidth = value; }
        }

        public double LabelHeight
        {
            get { return _labelHeight; }
            set { _labelHeight = value; }
        }
    }
}
