namespace TORRARIO_PCServiceTool.DataTypes
{
    /// <summary>
    /// MenuItem
    /// </summary>
    public class HamburgerMenuItemModel
    {
        /// <summary>
        /// Label
        /// </summary>
        public string Caption { get; set; }

        /// <summary>
        /// Page Name the Menu points to
        /// </summary>
        public string PageName { get; set; }

        /// <summary>
        /// Pairs a menu label with the name of the page it opens.
        /// </summary>
        public HamburgerMenuItemModel(string caption, string pageName)
        {
            Caption = caption;
            PageName = pageName;
        }
    }
}
