namespace Zensania.SOLVETRA.PCS
{
    /// <summary>
    /// Represents the view running context.
    /// </summary>
    internal enum ViewRunningContext
    {
        /// <summary>
        /// Undefined
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// POS
        /// </summary>
        POS = 1,

        /// <summary>
        /// Switch Item
        /// </summary>
        SwitchItem = 2,

        /// <summary>
        /// Product Configuration
        /// </summary>
        ProductConfiguration = 3,

        /// <summary>
        /// Login
        /// </summary>
        Login = 4,

        /// <summary>
        /// Viewer
        /// </summary>
        Viewer = 5,

        /// <summary>
        /// Web application
        /// </summary>
        Web = 6
    }

    /// <summary>
    /// PlayerView is the user control that hosts the document viewer. A host places it on a form
    /// and then calls BrowseViewer to load content into it.
    /// </summary>
    public interface IViewer
    {
        /// <summary>
        /// Gets the view object that will contain the viewer.
        /// </summary>
        /// <value>The player view.</value>
        PCSUserControl PlayerView { get; }

        /// <summary>
        /// Browses the viewer view.
        /// </summary>
        void BrowseViewer();
    }
}
