/*
 * Opens a compiled HTML help file from WPF by giving Help.ShowHelp a Windows Forms form, created
 * once and never shown, as its parent.
 */
using System.Windows;

namespace Aid4Mail5.View
{
    public static class AppHelp
    {
        public static void ShowChm(string helpFileName)
        {
            System.Windows.Forms.Help.ShowHelp(frmDummyHost, helpFileName);
        }
        
        private static readonly System.Windows.Forms.Form frmDummyHost = new System.Windows.Forms.Form();
    }

}
