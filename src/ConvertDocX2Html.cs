/*
 * Converts a .docx package to HTML by running an XSLT stylesheet over its main document XML, and
 * can also copy the package's embedded images to disk. GetHtmlData calls GetDocxData, which opens
 * the package read-only, loads /word/document.xml and, when images are wanted, collects the image
 * relationships and writes each image part under an output folder made by CreateOutputFolder. The
 * collected relationships go to the stylesheet as the parameter prmListImages, and the transform
 * output is returned as a string. Failures never leave these methods as exceptions: each catches,
 * puts the exception text in its out parameter "error" and returns.
 */
using System;
using System.IO.Packaging;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Xml.Schema;

namespace testDocX2Html
{
    public static class ConvertDocX2Html
    {
        /// <summary>
        /// Month, day, year, a literal T, then hours, minutes and seconds, all split by hyphens, so
        /// the stamp has no ':' and can be part of a folder name. The stamp only goes down to
        /// seconds, so two runs on the same file within one second get the same folder.
        /// </summary>
        private const string DATE_TIME_FORMAT = "MM-dd-yyyyTHH-mm-ss";

        private const string URI_PATH_WORD = "/word";
        private const string URI_DOCUMENT_XML = "/word/document.xml";
        private const string URI_DOCUMENT_XML_RELS = "/word/_rels/document.xml.rels";
        
        private const string URI_SCHEMA_OPENXMLFORMATS_ORG = "http://schemas.openxmlformats.org";
        private const string URI_SCHEMA_OFFICEDOCUMENT_RELATIONSHIP_IMAGE = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/image";

        /// <summary>
        /// Matching by local-name() finds Relationship elements whatever namespace the .rels root
        /// declares, since an unprefixed XPath 1.0 name only matches elements with no namespace.
        /// </summary>
        private const string XPATH_SELECT_RELATIONSHIP_IMAGES = "child::node()[local-name()='Relationship' and @Type='" + URI_SCHEMA_OFFICEDOCUMENT_RELATIONSHIP_IMAGE + "']";

        /// <summary>
        /// The Relationships root has no namespace, so the copied image entries built under it have
        /// none either.
        /// </summary>
        private const string XML_DOCIMAGE_INIT_DATA = "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\" ?>\r\n<Relationships/>";


        /// <summary>
        /// Returns true only when the transform gave non-empty text; on failure "error" holds the
        /// exception text and htmlContents stays empty. outputFolder is whatever GetDocxData made:
        /// a new timestamped folder when images were extracted, else the .docx file's own folder.
        /// </summary>
        public static bool GetHtmlData(string fileDocx, string fileXslt, bool extractImages, out string outputFolder, out string htmlContents, out string error)
        {
            bool result = false;
            error = htmlContents = String.Empty;

            XmlDocument xmlDocx = null;
            XmlDocument xmlDocImages = null;

            GetDocxData(fileDocx, extractImages, out outputFolder, out xmlDocx, out xmlDocImages, out error);

            // GetDocxData reports failure only through "error", so an error at this point means no
            // document XML can be trusted.
            if (String.IsNullOrEmpty(error) == false)
            {
                return result;
            }

            try
            {
                if ((xmlDocx == null) || (xmlDocx.DocumentElement == null))
                {
                    throw new NullReferenceException("xmlDocx.DocumentElement");
                }

                XsltArgumentList argsXslt = null;
                // The stylesheet parameter is passed only when at least one image entry was
                // collected. Otherwise argsXslt stays null and the stylesheet uses its own default
                // for prmListImages.
                if ((xmlDocImages != null) && (xmlDocImages.DocumentElement != null) && (xmlDocImages.DocumentElement.ChildNodes.Count > 0))
                {
                    argsXslt = new XsltArgumentList();
                    // The parameter name is paired with the root's namespace URI, which is empty
                    // because of XML_DOCIMAGE_INIT_DATA, so it binds to a stylesheet parameter
                    // declared without a prefix. The value is a navigator over the Relationships
                    // root.
                    argsXslt.AddParam("prmListImages", xmlDocImages.DocumentElement.NamespaceURI, xmlDocImages.DocumentElement.CreateNavigator());
                }

                XslCompiledTransform trans = new XslCompiledTransform();
                trans.Load(fileXslt);

                Encoding encoding = Encoding.UTF8;
                using (MemoryStream ms = new MemoryStream())            
                {
                    using (XmlTextWriter tW = new XmlTextWriter(ms, encoding))
                    {
                        trans.Transform(xmlDocx.CreateNavigator(), argsXslt, tW);
                        // GetBuffer returns the stream's whole internal array, which can be longer
                        // than the data, so only the first ms.Length bytes are decoded.
                        htmlContents = encoding.GetString(ms.GetBuffer(), 0, (int)ms.Length);
                        tW.Close();
                    }
                    ms.Close();

                    result = !String.IsNullOrEmpty(htmlContents);
                }

            }

            catch (Exception ex)
            {
                // ToString keeps the exception type and stack trace in the message the caller
                // shows.
                error = ex.ToString();
            }

            return result;
        }

        /// <summary>
        /// Fills xmlDocx from /word/document.xml, and xmlDocImages only when extractImages is true
        /// and the relationships list at least one image. outputFolder is always set through
        /// CreateOutputFolder: with a timestamp when there are images to write, without one
        /// otherwise. The first exception stops the work and its text lands in "error".
        /// </summary>
        public static void GetDocxData(string fileDocx, bool extractImages, out string outputFolder, out XmlDocument xmlDocx, out XmlDocument xmlDocImages, out string error)
        {
            xmlDocx = null;
            xmlDocImages = null;
            error = outputFolder = String.Empty;

            try
            {
                if (File.Exists(fileDocx) == false)
                {
                    throw new FileNotFoundException(fileDocx);
                }

                // The package is opened read-only, and the using block closes it on every path,
                // including exceptions.
                using (Package package = Package.Open(fileDocx, FileMode.Open, FileAccess.Read))
                {
                    if (package == null)
                    {
                        throw new NullReferenceException("Package for " + fileDocx);
                    }

                    var documentPart = package.GetPart(new Uri(URI_DOCUMENT_XML, UriKind.Relative));
                    if (documentPart == null)
                    {
                        throw new NullReferenceException("PackagePart for /word/document.xml");
                    }

                    using (Stream docStream = documentPart.GetStream(FileMode.Open, FileAccess.Read))
                    {
                        if (docStream == null)
                        {
                            throw new NullReferenceException("PackagePart.GetStream() for /word/document.xml");
                        }

                        // The buffer is sized from the part stream's Length, and ReadStreamContent
                        // fills it with repeated reads, because one Read can return less.
                        var docStreamContent = new byte[docStream.Length];
                        docStream.Seek(0, SeekOrigin.Begin);

                        ReadStreamContent(docStream, docStreamContent);
                        xmlDocx = new XmlDocument();
                        // With no resolver, loading the XML never fetches external DTDs or
                        // entities.
                        xmlDocx.XmlResolver = null;
                        xmlDocx.LoadXml(Encoding.UTF8.GetString(docStreamContent, 0, docStreamContent.Length));

                        docStream.Close();
                    }

                    // Without images nothing more is read from the package, and the output folder
                    // falls back to the .docx folder (see the else branch below).
                    if (extractImages == true)
                    {
                        string strTestUriRels = String.Empty;

                        documentPart = package.GetPart(new Uri(URI_DOCUMENT_XML_RELS, UriKind.Relative));
                        if (documentPart != null)
                        {
                            using (Stream relsStream = documentPart.GetStream(FileMode.Open, FileAccess.Read))
                            {
                                if (relsStream == null)
                                {
                                    throw new NullReferenceException("PackagePart.GetStream() for /word/_rels/document.xml.rels");
                                }

                                var relsStreamContent = new byte[relsStream.Length];
                                relsStream.Seek(0, SeekOrigin.Begin);

                                ReadStreamContent(relsStream, relsStreamContent);
                                XmlDocument xmlDocRels = new XmlDocument();
                                xmlDocRels.XmlResolver = null;
                                // Loaded from the bytes, so that the byte order mark that
                                // System.IO.Packaging writes before a .rels part is read as one.
                                xmlDocRels.Load(new MemoryStream(relsStreamContent));

                                if ((xmlDocRels.DocumentElement != null) && (xmlDocRels.DocumentElement.ChildNodes.Count > 0))
                                {
                                    XmlNamespaceManager nsMgr = new XmlNamespaceManager(xmlDocRels.NameTable);

                                    if (String.IsNullOrEmpty(xmlDocRels.DocumentElement.NamespaceURI) == false)
                                    {
                                        strTestUriRels = xmlDocRels.DocumentElement.NamespaceURI;
                                        // Only root namespaces that are not empty are registered.
                                        // The XPath below matches by local-name(), so the
                                        // selection does not rely on this mapping.
                                        nsMgr.AddNamespace(String.Empty, strTestUriRels);
                                    }

                                    var lstImages = xmlDocRels.DocumentElement.SelectNodes(XPATH_SELECT_RELATIONSHIP_IMAGES, nsMgr);
                                    if ((lstImages != null) && (lstImages.Count > 0))
                                    {
                                        xmlDocImages = new XmlDocument();
                                        xmlDocImages.LoadXml(XML_DOCIMAGE_INIT_DATA);

                                        XmlNode newXmlNode = null;
                                        XmlAttribute newXmlAttribute = null;

                                        // Each image relationship is copied as a new element with
                                        // the same local name and no namespace, and every
                                        // attribute is copied by local name and value. For
                                        // example, Relationship with Id "rId5", the image Type and
                                        // Target "media/image1.png" keeps those three attributes
                                        // under the new root.
                                        foreach (XmlNode xmlNode in lstImages)
                                        {
                                            newXmlNode = xmlDocImages.CreateNode(XmlNodeType.Element, xmlNode.LocalName, String.Empty);
                                            foreach (XmlAttribute xmlAttribute in xmlNode.Attributes)
                                            {
                                                newXmlAttribute = xmlDocImages.CreateAttribute(xmlAttribute.LocalName);
                                                newXmlAttribute.Value = xmlAttribute.Value;
                                                newXmlNode.Attributes.Append(newXmlAttribute);
                                            }
                                            xmlDocImages.DocumentElement.AppendChild(newXmlNode);
                                        }
                                    }
                                }
                                relsStream.Close();
                            }
                        }

                        // A timestamped folder is made only when there is at least one image to
                        // write. Otherwise the .docx folder is used, as in the else branch.
                        if ((xmlDocImages != null) && (xmlDocImages.DocumentElement != null) && (xmlDocImages.DocumentElement.ChildNodes.Count > 0))
                        {
                            CreateOutputFolder(extractImages, fileDocx, out outputFolder, out error);

                            // If the folder cannot be made, no image is written and "error" is
                            // left set, which makes GetHtmlData return before the transform.
                            if ((String.IsNullOrEmpty(error) == true) && (String.IsNullOrEmpty(outputFolder) == false))
                            {
                                XmlAttribute xmlAttribute = null;
                                string Target = String.Empty, folder = String.Empty, fileImg = String.Empty;
                                int idxSeparator;

                                foreach (XmlNode xmlNode in xmlDocImages.DocumentElement.ChildNodes)
                                {
                                    xmlAttribute = xmlNode.Attributes["Target"];
                                    if (xmlAttribute != null)
                                    {
                                        Target = xmlAttribute.InnerText;
                                        if (String.IsNullOrEmpty(Target) == false)
                                        {
                                            xmlAttribute = xmlNode.Attributes["TargetMode"];
                                            // Entries that carry any TargetMode attribute are
                                            // skipped. In Open XML, TargetMode="External" marks
                                            // targets outside the package, which have no part to
                                            // read.
                                            if (xmlAttribute == null)
                                            {
                                                // The leading '/' lets one string act as both a path
                                                // tail and a part name. "media/image1.png" becomes
                                                // "/media/image1.png", written under outputFolder
                                                // and read as part "/word/media/image1.png".
                                                if (Target[0] != '/')
                                                {
                                                    Target = '/' + Target;
                                                }
                                                // e.g. Target "media/image1.png" becomes
                                                // "<outputFolder>\media\image1.png" on Windows, each
                                                // '/' turned into the platform's path separator.
                                                fileImg = outputFolder + Target.Replace('/', Path.DirectorySeparatorChar);
                                                // Targets whose full path would resolve outside
                                                // outputFolder, for example through "..", are
                                                // skipped without writing anything.
                                                if (IsInsideFolder(outputFolder, fileImg) == false)
                                                {
                                                    continue;
                                                }
                                                Target = URI_PATH_WORD + Target;
                                                documentPart = package.GetPart(new Uri(Target, UriKind.Relative));
                                                if (documentPart != null)
                                                {
                                                    // The folder is everything before the last separator
                                                    // of the image path, for example outputFolder plus
                                                    // "\media". It is created when missing, and its
                                                    // existence is checked again afterwards.
                                                    idxSeparator = fileImg.LastIndexOf(Path.DirectorySeparatorChar);
                                                    if (idxSeparator != -1)
                                                    {
                                                        folder = fileImg.Substring(0, idxSeparator);
                                                    }
                                                    else
                                                    {
                                                        throw new ArgumentException(folder + " for " + Target);
                                                    }
                                                    if (Directory.Exists(folder) == false)
                                                    {
                                                        Directory.CreateDirectory(folder);
                                                        if (Directory.Exists(folder) == false)
                                                        {
                                                            throw new DirectoryNotFoundException(folder + " for " + Target);
                                                        }
                                                    }

                                                    using (Stream imgStream = documentPart.GetStream(FileMode.Open, FileAccess.Read))
                                                    {
                                                        if (imgStream == null)
                                                        {
                                                            throw new NullReferenceException("PackagePart.GetStream() for " + Target);
                                                        }

                                                        var imgStreamContent = new byte[imgStream.Length];
                                                        imgStream.Seek(0, SeekOrigin.Begin);

                                                        ReadStreamContent(imgStream, imgStreamContent);

                                                        // The existing file is removed first because
                                                        // FileMode.CreateNew throws when the file already
                                                        // exists.
                                                        if (File.Exists(fileImg) == true)
                                                        {
                                                            File.Delete(fileImg);
                                                        }
                                                        using (FileStream fs = new FileStream(fileImg, FileMode.CreateNew))
                                                        {
                                                            if (fs == null)
                                                            {
                                                                throw new NullReferenceException("FileStream for " + fileImg);
                                                            }
                                                            // imgStream.Length equals the buffer's length, so
                                                            // the whole buffer is written.
                                                            fs.Write(imgStreamContent, 0, (int)imgStream.Length);
                                                            fs.Flush();
                                                            fs.Close();
                                                        }

                                                        imgStream.Close();
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            CreateOutputFolder(false, fileDocx, out outputFolder, out error);
                        }
                    }
                    else
                    {
                        CreateOutputFolder(false, fileDocx, out outputFolder, out error);
                    }

                    package.Close();
                }
            }

            catch (Exception ex)
            {
                error = ex.ToString();
            }
        }

        /// <summary>
        /// Stream.Read may return fewer bytes than asked for, as a compressed part's stream can, so
        /// it is called until the buffer is full or the stream ends.
        /// </summary>
        private static void ReadStreamContent(Stream stream, byte[] content)
        {
            int offset = 0, count;
            // If the stream ends early, the loop stops and the unread tail of the buffer stays
            // zero-filled.
            while ((offset < content.Length) && ((count = stream.Read(content, offset, content.Length - offset)) > 0))
            {
                offset += count;
            }
        }

        /// <summary>
        /// Both paths are made absolute with GetFullPath, which also resolves "..", and the base
        /// gets exactly one trailing separator. That way a sibling folder sharing the prefix does
        /// not count as inside: with folder "C:\out", the path "C:\out2\img.png" fails because it
        /// does not start with "C:\out\". The comparison ignores case.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            string baseFull = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Without images, the folder is the part of fileDocx before its last separator, and it
        /// stays empty (nothing is created) when there is no separator. With images, it is the full
        /// file path plus "_" and the DATE_TIME_FORMAT stamp, such as "C:\docs\a.docx_" followed by
        /// the stamp. The folder is created if missing and checked again afterwards. Errors go to
        /// "error" and leave outputFolder as last assigned.
        /// </summary>
        public static void CreateOutputFolder(bool extractImages, string fileDocx, out string outputFolder, out string error)
        {
            outputFolder = error = String.Empty;
            int idxSeparator;

            try
            {
                if (String.IsNullOrEmpty(fileDocx) == true)
                {
                    throw new ArgumentNullException("fileDocx");
                }

                idxSeparator = -1;
                if (extractImages == false)
                {
                    if ((idxSeparator = fileDocx.LastIndexOf(Path.DirectorySeparatorChar)) != -1)
                    {
                        outputFolder = fileDocx.Substring(0, idxSeparator);
                    }
                }
                else
                {
                    outputFolder = fileDocx;
                    outputFolder = outputFolder + "_" + DateTime.Now.ToString(DATE_TIME_FORMAT);
                }

                if ((String.IsNullOrEmpty(outputFolder) == false) && (Directory.Exists(outputFolder) == false))
                {
                    Directory.CreateDirectory(outputFolder);
                    if (Directory.Exists(outputFolder) == false)
                    {
                        throw new DirectoryNotFoundException(outputFolder);
                    }
                }
            }
            catch (Exception ex)
            {
                error = ex.ToString();
            }
        }
    }
}
