using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views
{
    /// <summary>
    /// Class ManageContentCardGrid.
    /// </summary>
    /// <seealso cref="Xamarin.Forms.Grid" />
    internal class ManageContentCardGrid : Grid
    {
        /// <summary>
        /// Defines the _containerGrid
        /// </summary>
        private Grid _containerGrid;

        /// <summary>
        /// Initializes a new instance of the <see cref="ManageContentCardGrid"/> class.
        /// </summary>
        /// <param name="view">The view<see cref="View"/>.</param>
        public ManageContentCardGrid(View view)
        {
            BackgroundColor = Color.White;
            Padding = new Thickness(8);
            // Reading ContainerGrid here creates the inner grid, so the card and the grid always
            // exist together.
            ContainerGrid.Children.Add(new CardView { Content = view });
            Children.Add(ContainerGrid);
        }

        /// <summary>
        /// Gets the ContainerGrid
        /// </summary>
        public Grid ContainerGrid { get {
                // Created once on first read and reused by every later read.
                if (_containerGrid == null)
                {
                    _containerGrid = new Grid
                    {
                        BackgroundColor = Color.FromHex("#EBEDEE"),
                        Padding = new Thickness(5, 0)
                    };
                }

                return _containerGrid;
            } }
    }
}
