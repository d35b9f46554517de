/*
 * Dialog form where the user picks a .docx file and an XSLT stylesheet, runs
 * ConvertDocX2Html.GetHtmlData and saves the result as an .htm file in the returned output folder,
 * then opens that file. The Run button is enabled only while both path boxes hold non-blank text,
 * and it is rechecked on every text change and dialog pick. The image checkbox is bound to the
 * extractImages setting, which is saved on closing only if its value changed.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace testDocX2Html
{
    public partial class FrmUseDocX2Html : Form
    {
        /// <summary>
        /// The default stylesheet is looked for in the application's base directory and is filled
        /// in at startup only if it exists there.
        /// </summary>
        private const string XSLT_FILE_DEFAULT = "DocX2HtmlWithImg.xslt";

        private string appPath
        {
            get
            {
                // This path is joined to file names by plain concatenation, so it has to end with
                // a separator.
                return AppDomain.CurrentDomain.BaseDirectory;
            }
        }

        private string getResourceStringByName(string resName)
        {
            // The lookup uses the thread culture that Program sets before the form is created.
            return Properties.Resources.ResourceManager.GetString(resName, Thread.CurrentThread.CurrentCulture);
        }

        /// <summary>
        /// Captured when the form is constructed, so OnClosing can tell whether the bound checkbox
        /// changed the setting.
        /// </summary>
        private bool bInitExtractImages = Properties.Settings.Default.extractImages;

        public FrmUseDocX2Html()
        {
            InitializeComponent();
            string XsltFile = appPath + XSLT_FILE_DEFAULT;
            if (File.Exists(XsltFile))
            {
                txtFileXSLT.Text = XsltFile;
            }
            CheckEnabledRun();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);

            // The checkbox binding updates the setting as soon as the box is toggled, so only a
            // save is needed here, and it is skipped when nothing changed.
            if (bInitExtractImages != Properties.Settings.Default.extractImages)
            {
                Properties.Settings.Default.Save();
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void btnRun_Click(object sender, EventArgs e)
        {
            // The conversion runs synchronously on the UI thread. DoEvents lets the disabled
            // button and the wait cursor repaint before the form stops responding.
            btnRun.Enabled = false;
            this.Cursor = Cursors.WaitCursor;
            Application.DoEvents();

            try
            {
                if (String.IsNullOrEmpty(txtFileXSLT.Text) == true)
                {
                    throw new ArgumentNullException("txtFileXSLT.Text");
                }
                if (String.IsNullOrEmpty(txtFileDocx.Text) == true)
                {
                    throw new ArgumentNullException("txtFileDocx.Text");
                }

                string outputFolder, htmlContents, strError;
                // Conversion errors are shown, but the result is still saved if any HTML came
                // back.
                ConvertDocX2Html.GetHtmlData(txtFileDocx.Text, txtFileXSLT.Text, chkImages.Checked, out outputFolder, out htmlContents, out strError);
                if (String.IsNullOrEmpty(strError) == false)
                {
                    MessageBox.Show(this, strError, getResourceStringByName("errorCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                if (String.IsNullOrEmpty(htmlContents) == false)
                {
                    string fileName = txtFileDocx.Text;
                    // The .htm name comes from the .docx path and is moved into outputFolder.
                    // "C:\docs\a.docx" becomes "C:\docs\a.htm", then outputFolder plus "\a.htm".
                    int idxDotExtention = fileName.LastIndexOf('.');
                    if (idxDotExtention != -1)
                    {
                        fileName = fileName.Substring(0, idxDotExtention) + ".htm";
                        // The index now points at the last path separator, so the substring keeps the
                        // leading separator needed after outputFolder.
                        if ((idxDotExtention = fileName.LastIndexOf(Path.DirectorySeparatorChar)) != -1)
                        {
                            fileName = outputFolder + fileName.Substring(idxDotExtention);
                        }
                        else
                        {
                            fileName = outputFolder + fileName;
                        }
                        if (File.Exists(fileName) == true)
                        {
                            File.Delete(fileName);
                        }
                        using (StreamWriter sw = new StreamWriter(fileName, false, System.Text.Encoding.UTF8))
                        {
                            sw.Write(htmlContents);
                            sw.Flush();
                            sw.Close();
                        }
                        if (File.Exists(fileName) == true)
                        {
                            // The page is opened only if the write produced the file. The path is
                            // quoted so spaces survive as one argument.
                            Process.Start("IExplore.exe", "\"" + fileName + "\"");
                        }
                    }
                    else
                    {
                        throw new ArgumentException(fileName);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.ToString(), getResourceStringByName("errorCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // Reached after the catch as well, so the button and cursor are restored after a
            // failure.
            btnRun.Enabled = true;
            this.Cursor = Cursors.Default;
        }

        private void btnSelectXslt_Click(object sender, EventArgs e)
        {
            openFileDlg.InitialDirectory = appPath;
            string filter = getResourceStringByName("filterXSLT");
            if (String.IsNullOrEmpty(filter) == false)
            {
                openFileDlg.Filter = filter;
            }
            openFileDlg.FileName = XSLT_FILE_DEFAULT;
            if (openFileDlg.ShowDialog(this) == DialogResult.OK)
            {
                txtFileXSLT.Text = openFileDlg.FileName;
                CheckEnabledRun();
            }
        }

        private void btnSelectDocx_Click(object sender, EventArgs e)
        {
            // Document selection starts in the user's Personal (Documents) folder.
            openFileDlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            string filter = getResourceStringByName("filterDOCX");
            if (String.IsNullOrEmpty(filter) == false)
            {
                openFileDlg.Filter = filter;
            }

            openFileDlg.FileName = "*.docx";
            if (openFileDlg.ShowDialog(this) == DialogResult.OK)
            {
                txtFileDocx.Text = openFileDlg.FileName;
                CheckEnabledRun();
            }
        }

        private void txtFileXSLT_TextChanged(object sender, EventArgs e)
        {
            CheckEnabledRun();
        }

        private void txtFileDocx_TextChanged(object sender, EventArgs e)
        {
            CheckEnabledRun();
        }

        private void CheckEnabledRun()
        {
            // Trim keeps the button disabled when a box holds only whitespace.
            btnRun.Enabled = (txtFileDocx.Text.Trim().Length > 0) && (txtFileXSLT.Text.Trim().Length > 0);
        }
    }
}
