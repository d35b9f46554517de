<?xml version="1.0" encoding="utf-8"?>
<!-- Default stylesheet of the dialog: word/document.xml to an html page, a paragraph for each
     w:p with the text of its w:t, and an img for each picture whose src is the Target of its
     relationship in prmListImages. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
    xmlns:w="http://schemas.openxmlformats.org/wordprocessingml/2006/main"
    xmlns:a="http://schemas.openxmlformats.org/drawingml/2006/main"
    xmlns:r="http://schemas.openxmlformats.org/officeDocument/2006/relationships"
    exclude-result-prefixes="w a r">
  <xsl:output method="html" encoding="utf-8"/>

  <!-- The Relationships element of the images; an empty node-set when it is not passed. -->
  <xsl:param name="prmListImages" select="/.."/>

  <xsl:template match="/">
    <html>
      <body>
        <xsl:apply-templates select="//w:p"/>
      </body>
    </html>
  </xsl:template>

  <xsl:template match="w:p">
    <p>
      <xsl:for-each select=".//w:t | .//a:blip[@r:embed]">
        <xsl:choose>
          <xsl:when test="self::w:t">
            <xsl:value-of select="."/>
          </xsl:when>
          <xsl:otherwise>
            <img src="{$prmListImages/Relationship[@Id = current()/@r:embed]/@Target}"/>
          </xsl:otherwise>
        </xsl:choose>
      </xsl:for-each>
    </p>
  </xsl:template>
</xsl:stylesheet>
