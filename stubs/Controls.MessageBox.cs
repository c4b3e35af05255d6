// Stand-in for the maker's Controls.MessageBox assembly (the tool's message box), which no registry serves:
// the message is written to standard error and nothing waits for a user.
using System;

namespace Controls.MessageBox
{
    public enum NovaMessageBoxImage { Error }

    public static class NovaMessageBox
    {
        public static void Show(string message, NovaMessageBoxImage image)
        {
            try
            {
                Console.Error.WriteLine("[{0}] {1}", image, message);
            }
            catch (Exception)
            {
            }
        }
    }
}
