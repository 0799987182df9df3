/*
 * Bundles the six arguments of a Windows Forms message box (text, caption, buttons, icon, default
 * button and options) into one object that can be built in one place and read elsewhere.
 */
using System.Windows.Forms;

namespace SELVILOR.Printer
{
    public class MessageBoxDesc
    {
        public string text { get; set; } = "";
        public string caption { get; set; } = "";
        public MessageBoxButtons buttons { get; set; } = MessageBoxButtons.OK;
        public MessageBoxIcon icon { get; set; } = MessageBoxIcon.None;
        public MessageBoxDefaultButton defaultButton { get; set; } = MessageBoxDefaultButton.Button1;
        public MessageBoxOptions options { get; set; } = MessageBoxOptions.DefaultDesktopOnly;
        /// <summary>
        /// Every parameter is optional and matches its property's default, so new MessageBoxDesc()
        /// gives the same OK-only, no-icon box with DefaultDesktopOnly options as the property
        /// initializers do.
        /// </summary>
        public MessageBoxDesc(string text = "",
                string caption = "",
                MessageBoxButtons buttons = MessageBoxButtons.OK,
                MessageBoxIcon icon = MessageBoxIcon.None,
                MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1,
                MessageBoxOptions options = MessageBoxOptions.DefaultDesktopOnly)
        {
            this.text = text;
            this.caption = caption;
            this.buttons = buttons;
            this.icon = icon;
            this.defaultButton = defaultButton;
            this.options = options;
        }//end-ctor

    }//end-class MessageBoxDesc
}//end-namespace WF.Printer
