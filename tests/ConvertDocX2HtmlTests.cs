/*
 * Builds small .docx packages with System.IO.Packaging in a temp folder of their own, runs the
 * converter on them with the stylesheet from the test binaries' folder, and checks the returned
 * flag, error text, output folder, HTML and any copied image files. xUnit makes a new instance for
 * each test, so the constructor gives every test an empty folder and Dispose removes it. MakeDocx
 * writes the main part and its package relationship first. AddImage then pairs each image part
 * with a relationship on the document part, whose id must match an r:embed in the XML.
 * TimestampedFolders shows whether the converter made an image folder beside the .docx.
 */
using System;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Text;
using Xunit;

namespace testDocX2Html.Tests
{
    /// <summary>
    /// The conversions, through ConvertDocX2Html.GetHtmlData with the shipped stylesheet, as
    /// the dialog's Run calls it, on small .docx packages made here.
    /// </summary>
    public class ConvertDocX2HtmlTests : IDisposable
    {
        /// <summary>
        /// AddImage gives every image relationship this type.
        /// </summary>
        private const string URI_IMAGE = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/image";
        /// <summary>
        /// Tests compare each copied image byte for byte with this array.
        /// </summary>
        private static readonly byte[] IMAGE_DATA = { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 };

        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so each test instance gets its own
        /// folder.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "docx2html_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The path is resolved against the test binaries' folder, so the stylesheet has to be
        /// copied to the build output.
        /// </summary>
        private readonly string fileXslt = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DocX2HtmlWithImg.xslt");

        public ConvertDocX2HtmlTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            // The recursive delete also removes sample.docx and any timestamped image folder the
            // converter wrote inside it.
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Two paragraphs, each with a picture when images is true; unsafeImages adds an external
        /// image and one whose target leaves the folder, both with a part behind them (Mono's
        /// packaging keeps the part name /word/../escaped.png, so only the folder check stops it).
        /// </summary>
        private string MakeDocx(bool images, bool unsafeImages)
        {
            string fileDocx = Path.Combine(folder, "sample.docx");
            // FileMode.Create overwrites sample.docx. The package is written out when this using
            // block disposes it, which happens before GetHtmlData opens the file.
            using (Package package = Package.Open(fileDocx, FileMode.Create))
            {
                PackagePart document = package.CreatePart(new Uri("/word/document.xml", UriKind.Relative), "application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml");
                package.CreateRelationship(document.Uri, TargetMode.Internal, "http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument");
                // {0} takes the relationship id, so rId5 and rId6 here must match the ids that
                // AddImage gives image1 and image2 below.
                string picture = "<w:r><w:drawing><a:graphic><a:graphicData><a:blip r:embed=\"{0}\"/></a:graphicData></a:graphic></w:drawing></w:r>";
                string xml = "<w:document xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\" xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"><w:body>"
                    + "<w:p><w:r><w:t>First paragraph</w:t></w:r>" + (images ? String.Format(picture, "rId5") : String.Empty) + "</w:p>"
                    + "<w:p><w:r><w:t>Second paragraph</w:t></w:r>" + (images ? String.Format(picture, "rId6") : String.Empty) + "</w:p>"
                    + "</w:body></w:document>";
                WritePart(document, Encoding.UTF8.GetBytes(xml));
                if (images)
                {
                    AddImage(package, document, "/word/media/image1.png", "media/image1.png", TargetMode.Internal, "rId5");
                    AddImage(package, document, "/word/media/image2.png", "media/image2.png", TargetMode.Internal, "rId6");
                }
                if (unsafeImages)
                {
                    AddImage(package, document, "/word/outside.png", "outside.png", TargetMode.External, "rId7");
                    AddImage(package, document, "/word/../escaped.png", "../escaped.png", TargetMode.Internal, "rId8");
                }
            }
            return fileDocx;
        }

        private static void AddImage(Package package, PackagePart document, string partUri, string target, TargetMode mode, string id)
        {
            WritePart(package.CreatePart(new Uri(partUri, UriKind.Relative), "image/png"), IMAGE_DATA);
            // The relationship is created on the document part rather than on the package, which
            // is where an r:embed id is looked up.
            document.CreateRelationship(new Uri(target, UriKind.Relative), mode, URI_IMAGE, id);
        }

        private static void WritePart(PackagePart part, byte[] data)
        {
            // FileMode.Create truncates any existing part contents before the write.
            using (Stream stream = part.GetStream(FileMode.Create, FileAccess.Write))
            {
                stream.Write(data, 0, data.Length);
            }
        }

        private string[] TimestampedFolders()
        {
            // The pattern matches only folders named after sample.docx followed by an underscore,
            // which is how the converter names its image folder.
            return Directory.GetDirectories(folder, "sample.docx_*");
        }

        [Fact]
        public void ConvertWithoutImagesWritesParagraphsForTheDocumentFolder()
        {
            string outputFolder, htmlContents, error;
            // The document has pictures, but image extraction is turned off.
            bool result = ConvertDocX2Html.GetHtmlData(MakeDocx(true, false), fileXslt, false, out outputFolder, out htmlContents, out error);

            Assert.Equal(String.Empty, error);
            Assert.True(result);
            Assert.Equal(folder, outputFolder);
            // With extraction off, the img element is still written, but with an empty src.
            Assert.Contains("<p>First paragraph<img src=\"\" /></p>", htmlContents);
            Assert.Contains("<p>Second paragraph", htmlContents);
            Assert.Empty(TimestampedFolders());
        }

        [Fact]
        public void ConvertWithImagesCopiesThemIntoTimestampedFolder()
        {
            string fileDocx = MakeDocx(true, false);
            string outputFolder, htmlContents, error;
            bool result = ConvertDocX2Html.GetHtmlData(fileDocx, fileXslt, true, out outputFolder, out htmlContents, out error);

            Assert.Equal(String.Empty, error);
            Assert.True(result);
            // Single fails unless exactly one timestamped folder was made.
            Assert.Equal(TimestampedFolders().Single(), outputFolder);
            // The name must end in two digits, two digits and four digits joined by hyphens, then
            // T, then three hyphen-joined pairs of digits.
            Assert.Matches(@"sample\.docx_\d\d-\d\d-\d{4}T\d\d-\d\d-\d\d$", outputFolder);
            Assert.Equal(IMAGE_DATA, File.ReadAllBytes(Path.Combine(outputFolder, "media", "image1.png")));
            Assert.Equal(IMAGE_DATA, File.ReadAllBytes(Path.Combine(outputFolder, "media", "image2.png")));
            Assert.Contains("<p>First paragraph<img src=\"media/image1.png\" /></p>", htmlContents);
            Assert.Contains("<p>Second paragraph<img src=\"media/image2.png\" /></p>", htmlContents);
        }

        [Fact]
        public void ExternalAndEscapingImageTargetsAreNotWritten()
        {
            string outputFolder, htmlContents, error;
            // The return value is not checked here; only the error text and the files on disk are.
            ConvertDocX2Html.GetHtmlData(MakeDocx(true, true), fileXslt, true, out outputFolder, out htmlContents, out error);

            Assert.Equal(String.Empty, error);
            Assert.True(File.Exists(Path.Combine(outputFolder, "media", "image1.png")));
            Assert.False(File.Exists(Path.Combine(outputFolder, "outside.png")));
            // The check looks in the temp folder itself, outside the timestamped output folder.
            Assert.False(File.Exists(Path.Combine(folder, "escaped.png")));
        }

        [Fact]
        public void DocumentWithoutImagesKeepsTheDocumentFolder()
        {
            string outputFolder, htmlContents, error;
            ConvertDocX2Html.GetHtmlData(MakeDocx(false, false), fileXslt, true, out outputFolder, out htmlContents, out error);

            Assert.Equal(String.Empty, error);
            // With no pictures there is nothing to copy, so the output folder stays the document's
            // folder even though extraction is on.
            Assert.Equal(folder, outputFolder);
            Assert.Contains("<p>Second paragraph</p>", htmlContents);
            Assert.Empty(TimestampedFolders());
        }

        [Fact]
        public void MissingDocxAndBrokenXsltComeBackAsError()
        {
            string outputFolder, htmlContents, error;
            // A missing .docx makes the call return false, and the error text carries the
            // exception's type name.
            Assert.False(ConvertDocX2Html.GetHtmlData(Path.Combine(folder, "missing.docx"), fileXslt, false, out outputFolder, out htmlContents, out error));
            Assert.Contains("FileNotFoundException", error);
            Assert.Equal(String.Empty, htmlContents);

            string brokenXslt = Path.Combine(folder, "broken.xslt");
            // The start tag is never closed, so the stylesheet cannot be parsed and loading it
            // fails.
            File.WriteAllText(brokenXslt, "<xsl:stylesheet");
            Assert.False(ConvertDocX2Html.GetHtmlData(MakeDocx(false, false), brokenXslt, false, out outputFolder, out htmlContents, out error));
            Assert.NotEqual(String.Empty, error);
            Assert.Equal(String.Empty, htmlContents);
        }
    }
}
