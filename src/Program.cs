/*
 * Entry point that sets the thread's culture and UI culture to LCID_DEFAULT, switches the input
 * language to match that culture, then runs the main form. Any exception during startup or the
 * form's run is caught and shown in a message box.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Globalization;

namespace testDocX2Html
{
    static class Program
    {
        public const int LCID_DEFAULT = 1049;

        [STAThread]
        static void Main()
        {
            try
            {
                if (Thread.CurrentThread.CurrentCulture.LCID != LCID_DEFAULT)
                {
                    CultureInfo myCulture = new CultureInfo(LCID_DEFAULT);
                    Thread.CurrentThread.CurrentCulture = myCulture;

                }
                if (Thread.CurrentThread.CurrentUICulture.LCID != LCID_DEFAULT)
                {
                    CultureInfo myCulture = new CultureInfo(LCID_DEFAULT);
                    Thread.CurrentThread.CurrentUICulture = myCulture;
                }
                // Both names are lowercased, and the input language changes only when its layout
                // name does not appear anywhere in the culture's display name.
                if (Thread.CurrentThread.CurrentCulture.DisplayName.ToLower().IndexOf(InputLanguage.CurrentInputLanguage.LayoutName.ToLower()) == -1)
                {
                    InputLanguage.CurrentInputLanguage = InputLanguage.FromCulture(Thread.CurrentThread.CurrentCulture);
                }

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new FrmUseDocX2Html());
            }
            catch(Exception _ee)
            {
                MessageBox.Show(null, _ee.ToString(), Properties.Resources.errorCaption, MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }
    }
}
