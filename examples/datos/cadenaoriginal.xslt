<?xml version="1.0" encoding="UTF-8"?>
<!-- Original string for the tests: ||value|value|...|| of every attribute in document order,
     but the seal, the certificate and the schema location. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="text" encoding="UTF-8" />
  <xsl:template match="/">
    <xsl:text>||</xsl:text>
    <xsl:for-each select="//@*[name() != 'Sello' and name() != 'Certificado' and local-name() != 'schemaLocation']">
      <xsl:value-of select="normalize-space(.)" />
      <xsl:if test="position() != last()">|</xsl:if>
    </xsl:for-each>
    <xsl:text>||</xsl:text>
  </xsl:template>
</xsl:stylesheet>
