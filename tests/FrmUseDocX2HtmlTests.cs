using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace testDocX2Html.Tests
{
    /// <summary>
    /// The dialog's own rules, on a FrmUseDocX2Html made here; no test presses Run, since its
    /// message boxes are modal.
    /// </summary>
    public class FrmUseDocX2HtmlTests
    {
        /// <summary>
        /// Presses a key as the dialog gets it, for Esc.
        /// </summary>
        private class KeyedForm : FrmUseDocX2Html
        {
            public void Press(Keys key)
            {
                ProcessDialogKey(key);
            }
        }

        /// <summary>
        /// Runs in a domain based, as the program's own is, on the folder of the .exe with its
        /// trailing separator; the test runner's domain has none.
        /// </summary>
        [Fact]
        public void StartFillsDefaultXsltAndShowsSavedChoice()
        {
            AppDomainSetup setup = new AppDomainSetup();
            setup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            AppDomain domain = AppDomain.CreateDomain("start", null, setup);
            try
            {
                domain.DoCallBack(StartInThisDomain);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        private static void StartInThisDomain()
        {
            using (FrmUseDocX2Html form = new FrmUseDocX2Html())
            {
                Assert.Equal(AppDomain.CurrentDomain.BaseDirectory + "DocX2HtmlWithImg.xslt", form.Controls["txtFileXSLT"].Text);
                Assert.Equal(Properties.Settings.Default.extractImages, ((CheckBox)form.Controls["chkImages"]).Checked);
            }
        }

        [Fact]
        public void RunIsEnabledOnlyWithBothPaths()
        {
            using (FrmUseDocX2Html form = new FrmUseDocX2Html())
            {
                Control btnRun = form.Controls["btnRun"];
                form.Controls["txtFileXSLT"].Text = "a.xslt";
                Assert.False(btnRun.Enabled);
                form.Controls["txtFileDocx"].Text = "a.docx";
                Assert.True(btnRun.Enabled);
                form.Controls["txtFileXSLT"].Text = "  ";
                Assert.False(btnRun.Enabled);
            }
        }

        [Fact]
        public void CloseSavesChangedChoiceAndEscCloses()
        {
            bool saved = Properties.Settings.Default.extractImages;
            try
            {
                FrmUseDocX2Html form = new FrmUseDocX2Html();
                form.Show();
                ((CheckBox)form.Controls["chkImages"]).Checked = (saved == false);
                ((Button)form.Controls["btnClose"]).PerformClick();
                Assert.True(form.IsDisposed);

                Properties.Settings.Default.Reload();
                Assert.Equal(saved == false, Properties.Settings.Default.extractImages);

                KeyedForm keyed = new KeyedForm();
                keyed.Show();
                keyed.Press(Keys.Escape);
                Assert.True(keyed.IsDisposed);
            }
            finally
            {
                Properties.Settings.Default.extractImages = saved;
                Properties.Settings.Default.Save();
            }
        }
    }
}
