/*
 * Signs PDF files with a certificate from the Windows certificate stores, and provides the helpers
 * that signing needs. A caller picks or lists certificates, then calls one of the SignHashed
 * overloads. Each overload settles the render mode and a default position string, then passes
 * control to the full SignHashed. That method opens the PDF as an incremental update and resolves
 * where the visible box goes through encontraPosicao, which handles explicit coordinates, a
 * free-space search, or a named field. It reserves room for the signature, signs the byte ranges
 * through SignMsg (a detached SHA-256 CMS plus a timestamp-token attribute) and writes the result
 * into the reserved space. Other routines delete, query or insert signature fields, check whether
 * a file carries a valid signature, and copy a .NET exception into a native exception object for
 * the calling host.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;
using System.Collections;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Pkcs;
using System.Security.Principal;
using System.Security;

using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;

using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Runtime;
using System.Globalization;

using GalriRix;

namespace GalriRix
{
	public partial class DotNetFuncs
	{
		static  bool m_bsIsInit = false;
        static bool m_bsInitExplic = false;
        static int m_nsNumInit = 0;
        bool m_bAutoInit = false;
        bool m_bAutoExit = false;
        unsafe static IntPtr m_hModPTEID = IntPtr.Zero;
        
        /// <summary>
        /// Supplies the owner window handle for the certificate picker in GetCertificate, so the
        /// dialog opens over whatever window is active in the calling process.
        /// </summary>
        [DllImport("user32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        private static extern IntPtr GetActiveWindow();
        #region function SignMsg
        /// <summary>
        /// Builds a CMS SignedData over msg with the signer's private key and a SHA-256 digest. It
        /// then tries to add an unsigned timestamp attribute to each signer. When detached is true
        /// the content is left out of the encoding, which is what SignHashed needs: the PDF byte
        /// ranges stay in the file, and only the signature goes into /Contents. The return value is
        /// always a DER-encoded SignedData, with the timestamp attribute only when that second
        /// stage succeeds.
        /// </summary>
        public static byte[] SignMsg(byte[] msg, X509Certificate2 signerCert, bool detached)
        {
            SignedCms s = new SignedCms(new System.Security.Cryptography.Pkcs.ContentInfo(msg), detached);
           
            CmsSigner cmsSigner = new CmsSigner(signerCert);
            // Only the signer's own certificate is embedded, which keeps the CMS small enough for
            // the fixed 10000-byte slot reserved in SignHashed. A verifier has to obtain any
            // intermediate certificates some other way.
            cmsSigner.IncludeOption = X509IncludeOption.EndCertOnly;
            // The digest OID comes from the BouncyCastle constant for SHA-256, so the .NET signer
            // and the BouncyCastle re-parse below agree on the algorithm.
            cmsSigner.DigestAlgorithm = new Oid(CmsSignedGenerator.DigestSha256);

            // Passing false for silent lets Windows show its own prompt, such as a smart-card PIN
            // dialog, while the private key is being used.
            s.ComputeSignature(cmsSigner, false);
            // This first encoding is the fallback result: if anything in the try block throws, the
            // method returns the signature without the timestamp attribute.
            byte[] retorno = s.Encode();

            try
            {
                // The .NET encoding is re-read with BouncyCastle, whose
                // SignerInformation.ReplaceUnsignedAttributes and CmsSignedData.ReplaceSigners do
                // the attribute swap done in the loop below.
                CmsSignedData signedData = new CmsSignedData(s.Encode());

                SignerInformationStore signers;
                AttributeTable signedAttribTable;

                ArrayList signersAux = new ArrayList();
                Org.BouncyCastle.Asn1.Cms.Attribute attribute = null;
                Hashtable hashT;


                signedAttribTable = null;
                signers = null;
                CmsSignedData newSignedData = null;

                // There is exactly one signer here, but the loop handles any number. It rebuilds
                // each signer with its own timestamp attribute and collects them in signersAux.
                foreach (SignerInformation signer in signedData.GetSignerInfos().GetSigners())
                {
                    // The bytes stamped are those of the signature value, not of the document, so
                    // the token ties a time to this particular signature.
                    byte[] assinatura = signer.GetSignature();

                    byte[] hash = new SHA256CryptoServiceProvider().ComputeHash(assinatura);
                    // X509Utils.GetTimestampToken receives the SHA-256 of the signature value. Its
                    // returned bytes must be a single ASN.1 object, because the next line parses
                    // exactly one object from them.
                    byte[] timestampToken = X509Utils.GetTimestampToken(null,null, hash);

                    // A new table is built for each signer. ReplaceUnsignedAttributes swaps the
                    // signer's whole unsigned attribute set, so after this the only unsigned
                    // attribute is the token.
                    hashT=new Hashtable();
                    // CMS attribute values are a SET OF, so the parsed token is wrapped in a
                    // one-element DER set before it becomes the attribute value.
                    DerSet derSet = new DerSet(new Asn1InputStream(timestampToken).ReadObject()); 
                    attribute = new Org.BouncyCastle.Asn1.Cms.Attribute(new DerObjectIdentifier(X509Utils.ID_TIME_STAMP_TOKEN), derSet);
                    // The Hashtable is keyed by the OID string, which is how BouncyCastle's
                    // AttributeTable looks attributes up.
                    hashT.Add(X509Utils.ID_TIME_STAMP_TOKEN, attribute);

                    signedAttribTable = new AttributeTable(hashT); 
                   
                    // The signed attributes and the signature value are left unchanged. The
                    // earlier signature therefore still verifies after the unsigned attribute is
                    // added.
                    signersAux.Add(SignerInformation.ReplaceUnsignedAttributes(signer, signedAttribTable));
                }

                signers = new SignerInformationStore(signersAux);
                // ReplaceSigners keeps the encapsulated content, certificates and digest
                // algorithms of the original, and swaps in only the rebuilt signer infos.
                newSignedData = CmsSignedData.ReplaceSigners(signedData, signers);

                // The timestamped encoding overwrites the fallback only after every signer has
                // been processed and the result has encoded without error.
                retorno = newSignedData.GetEncoded();
            }
            catch (Exception)
            {
            }
            return retorno;
        }
#endregion

        #region GetCertificate
        /// <summary>
        /// Opens the current user's personal store and shows the standard Windows single-selection
        /// dialog, parented to the active window. It returns the chosen certificate, or null when
        /// the user cancels or the store holds nothing to choose.
        /// </summary>
        unsafe static public X509Certificate2 GetCertificate()
        {
            String caption = "Certificados";
            String msg = "Escolha do certificado";
            // The literal captions above are shown to the user as the dialog title and prompt
            // text.
            IntPtr handle = GetActiveWindow();
            X509Certificate2 cert = null;
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.OpenExistingOnly);

            // SelectFromCollection blocks until the user closes the dialog. Its result is a new
            // collection, so closing the store afterwards does not empty it.
            X509Certificate2Collection storeCollection = X509Certificate2UI.SelectFromCollection(store.Certificates, 
                caption, 
                msg, 
                X509SelectionFlag.SingleSelection, handle);


            // An empty result means the user cancelled. In that case cert stays null and callers
            // must handle that.
            if (storeCollection.Count > 0)
            {
                System.Security.Cryptography.X509Certificates.X509Certificate2Enumerator x5Enum = storeCollection.GetEnumerator();
                x5Enum.MoveNext();
                cert = x5Enum.Current;
            }


            // The store is closed before returning. The certificate object taken from the
            // selection stays usable after the close.
            store.Close();
            return cert;

        }
#endregion GetCertificate

        #region GetInstallCertificates
        /// <summary>
        /// Collects candidate signing certificates from three sources: time-valid certificates in
        /// CurrentUser\My, every CurrentUser\My certificate whose issuer matches the fixed issuer
        /// name whatever its validity dates, and time-valid certificates in LocalMachine\My. With
        /// testValidToSign, only certificates that report a private key are kept. The order of the
        /// result is the order in which these sources are added.
        /// </summary>
        public static System.Security.Cryptography.X509Certificates.X509Certificate2Collection GetInstallCertificates(bool testValidToSign)
        {
            System.Security.Cryptography.X509Certificates.X509Certificate2Collection certs = new System.Security.Cryptography.X509Certificates.X509Certificate2Collection();
            // One timestamp is taken and reused so that both stores are judged against the same
            // instant.
            DateTime d = System.DateTime.Now;
            System.Security.Cryptography.X509Certificates.X509Store store = new System.Security.Cryptography.X509Certificates.X509Store(System.Security.Cryptography.X509Certificates.StoreName.My, System.Security.Cryptography.X509Certificates.StoreLocation.CurrentUser);
            store.Open(OpenFlags.OpenExistingOnly);
            // Passing false for validOnly means only the validity window is tested here. No chain
            // building or revocation check is made.
            certs.AddRange(store.Certificates.Find(X509FindType.FindByTimeValid, d, false));

            string CNChange = "(Teste) EC de Assinatura Digital Qualificada do Cartão de Cidadão 0008";
            // This search ignores the validity window, so certificates from this issuer are
            // offered even after they expire or before they start.
            System.Security.Cryptography.X509Certificates.X509Certificate2Collection certs2 = store.Certificates.Find(X509FindType.FindByIssuerName, CNChange, false);
            X509Certificate2Enumerator x509Enum = certs2.GetEnumerator();
            if (x509Enum.MoveNext())
            {
                do
                {
                    X509Certificate2 x509 = x509Enum.Current;
                    // The Contains check stops a certificate already added by the time-valid
                    // search from being listed twice.
                    if (!certs.Contains(x509))
                        certs.Add(x509);
                }
                while (x509Enum.MoveNext());
            }
            store.Close();

            // The machine store is opened on its own and merged after the user store, so user
            // certificates come first in the result.
            X509Store storeLoc = new X509Store(StoreName.My, StoreLocation.LocalMachine);
            storeLoc.Open(OpenFlags.OpenExistingOnly);
            certs.AddRange(storeLoc.Certificates.Find(X509FindType.FindByTimeValid, d, false));
            storeLoc.Close();

            System.Security.Cryptography.X509Certificates.X509Certificate2Collection Final;

            // The filter keeps the original order. For example, certificates A (no key), B (key),
            // C (key) give the list B, C.
            if (testValidToSign)
            {
                Final = new System.Security.Cryptography.X509Certificates.X509Certificate2Collection();
                int i = 0;
                // The do-while is guarded by a count check, so an empty collection never reads
                // index 0.
                if ((0 < certs.Count)) {
                    do
                    {
                        if (certs[i].HasPrivateKey) {
                            Final.Add(certs[i]);
                        }
                        i = (i + 1);
                    }
                    while ((i < certs.Count));    
                }
            }
            else
            {
                Final = certs;
            }
            return Final;
        }
        #endregion

        #region GetInstallCertificatesIDs
        /// <summary>
        /// Returns only the issuer name of each certificate, in the same order as
        /// GetInstallCertificates with the same flag. Two certificates from one issuer produce
        /// identical entries.
        /// </summary>
        public static ArrayList GetInstallCertificatesIDs(bool testValidToSign)
        {
            ArrayList arr = new ArrayList();
            foreach (X509Certificate2 cert in GetInstallCertificates(testValidToSign))
            {
                
                arr.Add(cert.Issuer);
            }
            return arr;
        }
        #endregion

        #region GetInstallCertificatesIDsIssuerSubject
        /// <summary>
        /// Each entry is issuer and subject joined by a pipe, such as "CN=Issuer A|CN=Holder B".
        /// The order matches GetInstallCertificates for the same flag.
        /// </summary>
        public static ArrayList GetInstallCertificatesIDsIssuerSubject(bool testValidToSign)
        {
            ArrayList arr = new ArrayList();
            foreach (X509Certificate2 cert in GetInstallCertificates(testValidToSign))
            {
                string str = cert.Issuer + "|" + cert.Subject;
                arr.Add(str);
            }
            return arr;
        }
        #endregion

        #region GetInstallCertificatesIDsIssuerSubjectSerial
        /// <summary>
        /// Adds the serial number as a third pipe-separated part, such as "CN=Issuer A|CN=Holder
        /// B|0A1B2C". The serial makes an entry specific to one certificate even when two share
        /// issuer and subject.
        /// </summary>
        public static ArrayList GetInstallCertificatesIDsIssuerSubjectSerial(bool testValidToSign)
        {
            ArrayList arr = new ArrayList();
            foreach (X509Certificate2 cert in GetInstallCertificates(testValidToSign))
            {
                string str = cert.Issuer + "|" + cert.Subject + "|" + cert.SerialNumber;
                arr.Add(str);
            }
            return arr;
        }
        #endregion

        #region GetInstallCertificatesSerials
        /// <summary>
        /// Appends the serial numbers to the list the caller supplies and never clears it first.
        /// Calling it twice on the same list therefore lists every serial twice.
        /// </summary>
        public static void GetInstallCertificatesSerials(bool testValidToSign, ref ArrayList serials)
        {
            foreach (X509Certificate2 cert in GetInstallCertificates(testValidToSign))
            {
                serials.Add(cert.SerialNumber);
            }
        }
        #endregion

        #region HELPER
        #region encontraPosicao
        /// <summary>
        /// The default strategy string asks for a search that starts on the last page, at the left
        /// edge, bottom first, moving horizontally.
        /// </summary>
        public static float[] encontraPosicao(PdfStamper stp, ref string nomeField)
        {
            return encontraPosicao(stp, "_Last_Left_Bottom_PesqHori", ref nomeField);
        }
        /// <summary>
        /// Resolves a signature box as [page, left, bottom, right, top]. If the field name is
        /// empty, a free name from GetSignFieldName is written back through the ref parameter, so
        /// the caller creates the field under that name. A strPos containing "page=" anywhere, in
        /// any case, is read as explicit coordinates. Otherwise a leading underscore starts the
        /// free-space search, and any other text is taken as the name of an existing field.
        /// </summary>
        public static float[] encontraPosicao(PdfStamper stp, String strPos, ref String nomeField)
        {
            if (nomeField == null || nomeField.Length == 0)
                nomeField = GetSignFieldName(stp);

            if (strPos.ToLower().IndexOf("page=") >= 0)
                return convertePosicao(stp, strPos);
            else
                if (strPos.StartsWith("_"))
                return pesquisaPosicao(stp, strPos);
            else
                return obtemPosicaoField(stp, strPos);
        }
        #endregion
        #region obtemPosicaoField
        /// <summary>
        /// Uses the first widget of the named field and returns its page and corners. When the
        /// field has no widget, it falls back to the default free-space search.
        /// </summary>
        public static float[] obtemPosicaoField(PdfStamper stp, String strNomeField)
        {
            float[] posicao;
            IList<AcroFields.FieldPosition> fieldPos = null;

            // Positions are read from the reader's form fields. A field added earlier through this
            // same stamper does not show up here.
            fieldPos = stp.Reader.AcroFields.GetFieldPositions(strNomeField);
            if ((fieldPos != null) && (fieldPos.Count > 0))
            {
                posicao = new float[5];
                posicao[0] = fieldPos[0].page;
                posicao[1] = fieldPos[0].position.Left;
                posicao[2] = fieldPos[0].position.Bottom;
                posicao[3] = fieldPos[0].position.Right;
                posicao[4] = fieldPos[0].position.Top;
            }
            else
                posicao = encontraPosicao(stp, "_Last_Left_Bottom_PesqHori", ref strNomeField);

            return posicao;
        }
        #endregion
        #region convertePosicao
        #region getStrValueFromStrPos
        /// <summary>
        /// Finds var in strPos ignoring the case of strPos only, so var must be given in lower
        /// case. It returns the text after the following '='. A quoted value runs to the closing
        /// quote; an unquoted value runs to the next underscore, or to the end of the string. For
        /// example, strPos "Page=2_Left=100_Bottom=50" with var "left=" gives "100". The result is
        /// null when var does not occur.
        /// </summary>
        public static String getStrValueFromStrPos(String strPos, String var)
        {
            int pos;
            int posFinal;
            String retorno = null;

            // The position found in the lowered copy is reused in the original string, which works
            // because ToLower keeps the string length for these ASCII keys.
            pos = (strPos.ToLower()).IndexOf(var);
            if (pos >= 0)
            {
                pos = strPos.IndexOf("=", pos);
                if (pos >= 0)
                {
                    pos++;
                    int postemp;

                    // The quote search covers the whole rest of the string, not just the value
                    // that follows.
                    postemp = strPos.IndexOf("\"", pos);
                    if (postemp >= 0)
                    {
                        pos = postemp + 1;
                        posFinal = strPos.IndexOf("\"", pos);
                        // If no closing quote follows, the value ends at the next underscore
                        // instead.
                        if (posFinal <= 0)
                            posFinal = strPos.IndexOf("_", pos);
                    }
                    else
                        posFinal = strPos.IndexOf("_", pos);

                    if (pos >= 0)
                    {
                        if (posFinal >= 0)
                            retorno = strPos.Substring(pos, posFinal - pos);
                        else
                            retorno = strPos.Substring(pos);
                    }
                }
            }
            return retorno;
        }
        #endregion
        #region getValueFromStrPos
        public static float getValueFromStrPos(String strPos, String var)
        {
            float retorno;
            String strTemp = getStrValueFromStrPos(strPos, var);

            if (var.ToLower().Equals("page="))
            {
                // The page branch calls ToLower on the value without a null check, so "page=" must
                // be present. encontraPosicao only sends strings that contain it.
                if (strTemp.ToLower().Equals("first"))
                    retorno = 0;
                else
                    if (strTemp.ToLower().Equals("last"))
                    retorno = 1e+18f;
                else
                    retorno = (float)Convert.ToDouble(strTemp);
            }
            else
                retorno = (float)Convert.ToDouble(strTemp);

            return retorno;
        }
        #endregion
        /// <summary>
        /// Turns a "page=..._left=..._bottom=..._right=..._top=..." string into [page, left,
        /// bottom, right, top] in page points. When maxhpos or maxvpos is given, the four edges are
        /// read as fractions of that scale. For example, on a 595x842 page with
        /// maxhpos=maxvpos=100, left=10, right=50, bottom=5 and top=15, the box becomes left 59.5,
        /// right 297.5, bottom 42.1 and top 126.3.
        /// </summary>
        public static float[] convertePosicao(PdfStamper stp, String strPos)
        {
            float left;
            float right;
            float top;
            float bottom;
            float page;
            float maxvpos;
            float maxhpos;

            #region determina valores - page, maxvpos, maxhpos, left, bottom, right, top
            // Page
            page = getValueFromStrPos(strPos, "page=");
            // Maxvpos
            maxvpos = getValueFromStrPos(strPos, "maxvpos=");
            // Maxhpos
            maxhpos = getValueFromStrPos(strPos, "maxhpos=");
            // If only one scale is given it is used for both axes. For example, maxvpos=100 alone
            // makes maxhpos 100 as well.
            if (maxhpos == 0)
            {
                if (maxvpos != 0)
                    maxhpos = maxvpos;
            }
            // If both scales are 0, no scaling happens below, and the coordinates are taken as raw
            // points.
            if (maxvpos == 0)
                maxvpos = maxhpos;    // Se não tem maxvpos igualsa ao maxhpos
            // Left
            left = getValueFromStrPos(strPos, "left=");
            // Bottom
            bottom = getValueFromStrPos(strPos, "bottom=");
            // Right
            right = getValueFromStrPos(strPos, "right=");
            // Top
            top = getValueFromStrPos(strPos, "top=");
            #endregion
            Rectangle pageNoTmp;
            // The page number is clamped to 1..NumberOfPages. "last" (1e18) becomes the final
            // page, and "first" (0) or a negative number becomes page 1.
            if (page > stp.Reader.NumberOfPages)
                page = stp.Reader.NumberOfPages;
            if (page < 1)
                page = 1;
            // The rotated page size is used, so on a landscape-rotated page the width and height
            // are already swapped.
            pageNoTmp = stp.Reader.GetPageSizeWithRotation((int)page);

            if (maxvpos != 0)
            {
                // Scaling multiplies by the page's Right and Top. These equal the width and height
                // when the page box starts at the origin.
                left =  pageNoTmp.Right  * (left / maxhpos);
                right = pageNoTmp.Right * (right / maxhpos);
                bottom = pageNoTmp.Top * (bottom / maxvpos);
                top = pageNoTmp.Top * (top / maxvpos);
            }

            // The clamps keep every edge on the page. A right or top that is missing or not
            // positive gets the default box corner of 270 or 50 points.
            if (left < 0)
                left = 0;
            if (left > pageNoTmp.Right)
                left = pageNoTmp.Right;
            if (right <= 0)
                right = 270;
            if (right > pageNoTmp.Right)
                right = pageNoTmp.Right;
            if (bottom < 0)
                bottom = 0;
            if (bottom > pageNoTmp.Top)
                bottom = pageNoTmp.Top;
            // For example, "page=1_left=20_bottom=30" with no top gives top 50, so the box spans y
            // from 30 to 50.
            if (top <= 0)
                top = 50;
            if (top > pageNoTmp.Top)
                top = pageNoTmp.Top;
            float valorTmp;
            // Reversed edges are swapped, so left is never greater than right and bottom never
            // greater than top. Rectangle in SignHashed and insertSignField receives them in that
            // order.
            if (left > right)
            {
                valorTmp = left;
                left = right;
                right = valorTmp;
            }
            if (bottom > top)
            {
                valorTmp = bottom;
                bottom = top;
                top = valorTmp;
            }
            // The array layout [page, left, bottom, right, top] is shared by every position finder
            // in this class.
            float[] retorno = new float[5];
            retorno[0] = page;
            retorno[1] = left;
            retorno[2] = bottom;
            retorno[3] = right;
            retorno[4] = top;
            return retorno;
        }
        #endregion
        #region pesquisaPosicao
        /// <summary>
        /// Looks for a 270x50-point box that keeps clear of every existing signature field, signed
        /// or blank, stepping across the page and then from page to page. The keywords in strPos
        /// are matched as substrings, ignoring case: "pesqvert" searches by column instead of by
        /// row, "first" starts on page 1 instead of the last page, "right" starts at the right
        /// edge, and "top" starts at the top. If no page has room, the starting box on the starting
        /// page is returned.
        /// </summary>
        public static float[] pesquisaPosicao(PdfStamper stp, String strPos)
        {
            Rectangle pageNo = null;

            float[] retorno;
            int i;
            IList<AcroFields.FieldPosition> fieldPos;
            float right;
            float top;
            int pageTemp;
            int startAt;
            int numFieldPos = 0;

            #region pesquisaPosicao
            //pesquisa na vertical (0) ou na horizontal (1)
            bool horizontal = (strPos.ToLower().IndexOf("pesqvert") < 0);

            //inicia pesquisa a partir da 1ª página (first) ou da última (last)
            startAt = 1;
            // startAt is both the start marker and the page step: +1 walks forward from page 1, -1
            // walks backward from the last page.
            if (strPos.ToLower().IndexOf("first") < 0)
                startAt = -startAt;

            //Pesquisa a partir da direita (-1) ou da esquerda (1)
            int left_right = -1;
            // With the default "_Last_Left_Bottom_PesqHori", neither "right" nor "top" occurs.
            // left_right and desc_asc therefore both become +1, and the search starts at the
            // bottom-left and moves right and then up.
            if (strPos.ToLower().IndexOf("right") < 0)
                left_right = -left_right;

            //Pesquisa descendente (-1) ou ascendente (1)
            int desc_asc = -1;
            // The same substring test applies to "top". A strPos that contains "top" for another
            // reason flips the vertical direction too.
            if (strPos.ToLower().IndexOf("top") < 0)
                desc_asc = -desc_asc;

            // Blank fields come from the reader and signed fields from the stamper, and together
            // they form the list of boxes to avoid.
            List<String> blank = stp.Reader.AcroFields.GetBlankSignatureNames();
            List<String> sigs = stp.AcroFields.GetSignatureNames();
            sigs.AddRange(blank);

            IList<AcroFields.FieldPosition>[] fieldPosTotal;
            fieldPosTotal = new IList<AcroFields.FieldPosition>[sigs.Count];

            // Each name gets one slot, in list order. A slot may hold null when a name has no
            // position, and the scan below skips such slots.
            foreach (String name in sigs)
            {
                fieldPos = stp.AcroFields.GetFieldPositions(name);
                fieldPosTotal[numFieldPos] = fieldPos;
                numFieldPos++;
            }
            #endregion
            #region pageTemp = getPageTemp
            // pageTemp starts at the first or last page, depending on the direction in startAt.
            if (startAt < 0)
                pageTemp = stp.Reader.NumberOfPages;
            else
                pageTemp = 1;
            #endregion
            #region pageNo = GetPageSizeWithRotation(pageTemp)
            if (pageTemp > 0)
            {
                if (pageTemp <= stp.Reader.NumberOfPages)
                    pageNo = stp.Reader.GetPageSizeWithRotation(pageTemp);
            }
            #endregion
            #region cPosInic
            // The starting corner keeps a 10-point margin. Searching from the right, x is
            // Right-270-10, so the box ends 10 points from the edge; the vertical start works the
            // same way with the 50-point height.
            if (left_right < 0)
                right = pageNo.Right - 270f - 10f;
            else
                right = pageNo.Left + 10f;
            if (desc_asc < 0)
                top = pageNo.Top - 50f - 10f;
            else
                top = pageNo.Bottom + 10f;
            #endregion
            #region ciclo pesquisaPosicao
            while (true)
            {
                // Once the page counter leaves 1..NumberOfPages, every page has been tried. The
                // start page and corner are restored and the loop ends, so the result may overlap
                // an existing field.
                if ((pageTemp < 1) || (pageTemp > stp.Reader.NumberOfPages))
                {
                    if (startAt < 0)
                        pageTemp = stp.Reader.NumberOfPages;
                    else
                        pageTemp = 1;
                    if ((pageTemp > 0) && (pageTemp <= stp.Reader.NumberOfPages))
                    {
                        pageNo = stp.Reader.GetPageSizeWithRotation(pageTemp);
                    }
                    if (left_right < 0)
                        right = pageNo.Right - 270f - 10f;
                    else
                        right = pageNo.Left + 10f;
                    if (desc_asc < 0)
                        top = pageNo.Top - 50f - 10f;
                    else
                        top = pageNo.Bottom + 10f;
                    // This break is the only exit that returns a position not tested for
                    // clearance.
                    break;
                }

                // right and top here are the candidate's left x and bottom y; the box spans
                // right..right+270 and top..top+50. A field on this page blocks the candidate only
                // if one of its vertical edges falls in the x span and one of its horizontal edges
                // falls in the y span. The scan stops at the first blocking field.
                bool posMinOk = true;
                for (i = 0; posMinOk && (i < numFieldPos); i++)
                {
                    fieldPos = fieldPosTotal[i];
                    if (fieldPos != null)
                    {
                        for (int j = 0; posMinOk && (j < fieldPos.Count); j++)
                        {
                            if (fieldPos[j].page == pageTemp)
                            {
                                // For example, with a candidate at x 315, y 10 and a field at Left
                                // 300, Right 400, Bottom 20, Top 60: the Right edge 400 lies in
                                // (315, 585] and the Bottom edge 20 lies in [10, 60), so posMinOk
                                // is false.
                                posMinOk = (
                                    (!((right <= fieldPos[j].position.Left) && (fieldPos[j].position.Left < (right + 270)))
                                    && !((right < fieldPos[j].position.Right) && (fieldPos[j].position.Right <= (right + 270))))
                                || (!((top <= fieldPos[j].position.Bottom) && (fieldPos[j].position.Bottom < (top + 50)))
                                    && !((top < fieldPos[j].position.Top) && (fieldPos[j].position.Top <= (top + 50)))));
                            }
                        }
                    }
                }
                // A candidate with no blocking field ends the search and is returned.
                if (posMinOk)
                    break;
                // Searching by row, x moves 280 points (box width plus 10) in the search
                // direction. When the box would leave the 10-point margins, x is reset and y moves
                // 60 points (height plus 10).
                if (horizontal)
                {
                    // For example, from x 10 on a 595-wide page, the next x is 290. It passes
                    // because 290+280 = 570 ≤ 595. The step after is 570, where 570+280 is over
                    // 595, so the row ends.
                    right = left_right * 280 + right;
                    if ((right + 270 + 10) <= pageNo.Right)
                    {
                        if ((right - 10) >= pageNo.Left)
                            continue;
                    }
                    if (left_right < 0)
                        right = pageNo.Right - 270f - 10f;
                    else
                        right = pageNo.Left + 10f;
                    // Only when the y step also leaves the page margins does control fall through
                    // to the page change below.
                    top = desc_asc * 60 + top;
                    if ((top + 50 + 10) <= pageNo.Top)
                    {
                        if ((top - 10) >= pageNo.Bottom)
                            continue;
                    }
                }
                else
                {
                    // Searching by column mirrors the row search: y steps by 60 first, and x steps
                    // by 280 only when a column is used up.
                    top = desc_asc * 60 + top;
                    if ((top + 50 + 10) <= pageNo.Top)
                    {
                        if ((top - 10) >= pageNo.Bottom)
                            continue;
                    }
                    if (desc_asc < 0)
                        top = pageNo.Top - 50f - 10f;
                    else
                        top = pageNo.Bottom + 10f;
                    right = left_right * 280 + right;
                    if ((right + 270 + 10) <= pageNo.Right)
                    {
                        if ((right - 10) >= pageNo.Left)
                            continue;
                    }
                }

                // The page moves by startAt, so the default search goes from the last page toward
                // the first. The corner is reset for the new page, and the top of the loop catches
                // running out of pages.
                pageTemp = startAt + pageTemp;
                if ((pageTemp > 0) && (pageTemp <= stp.Reader.NumberOfPages))
                {
                    pageNo = stp.Reader.GetPageSizeWithRotation(pageTemp);
                }
                if (left_right < 0)
                    right = pageNo.Right - 270f - 10f;
                else
                    right = pageNo.Left + 10f;
                if (desc_asc < 0)
                    top = pageNo.Top - 50f - 10f;
                else
                    top = pageNo.Bottom + 10f;
            }
            #endregion
            // The result is [page, x, y, x+270, y+50], the same layout convertePosicao returns.
            retorno = new float[5];
            retorno[0] = pageTemp;
            retorno[1] = right;
            retorno[2] = top;
            retorno[3] = right + 270f;
            retorno[4] = top + 50f;
            return retorno;
        }
        #endregion
        #region verificaPosicao
        /// <summary>
        /// Finds a clear spot for a 178-point-wide signature box on the first or last page and
        /// returns it as [x, y] fractions. x is measured from the left edge and y from the top
        /// edge, both taken from page 1's size. Without hasPosXY, the starting spot comes from the
        /// sector grid. If the spot touches an existing field, the search moves to the bottom-left
        /// corner and steps right, then upward. It returns null when the chosen page number is out
        /// of range.
        /// </summary>
        public static float[] verificaPosicao(String pathIn, float signPosX, float signPosY, bool hasPosXY, int sector, bool smallSign, bool firstPage, bool ignoreFields)
        {
            Rectangle pageNo = null;

            float[] retorno = null;

            int i;
            IList<AcroFields.FieldPosition> fieldPos;

            int numFieldPos = 0;

            // The reader is built from bytes read into memory, separately from the FileStream
            // opened on the same path just below.
            PdfReader r = new PdfReader(File.ReadAllBytes(pathIn));
            FileStream fos = new FileStream(pathIn, FileMode.OpenOrCreate);
            PdfStamper stp = PdfStamper.CreateSignature(r, fos, '\0', null, true);

            List<String> sigs = stp.AcroFields.GetSignatureNames();

            // Page 1's rotated size serves as the reference for every fraction, even when the last
            // page is the one being tested.
            pageNo = stp.Reader.GetPageSizeWithRotation(1);
            float widthA4 = pageNo.Right;
            float heightA4 = pageNo.Top;

            // Sector coordinates are PDF points from the bottom-left. They are turned into
            // fractions, with y flipped to count from the top.
            if (!hasPosXY)
            {
                float[] insertPos = computeSigLocationFromSector(smallSign, heightA4, widthA4, sector);
                signPosX = insertPos[0];
                signPosY = insertPos[1];

                // For example, with large sector 1 on a 595x842 page, computeSigLocationFromSector
                // gives x 30 and y 691. These become x ≈ 0.0504 and y = 1-691/842 ≈ 0.179.
                signPosX = (float)((signPosX * 100) / widthA4 / 100.0);
                signPosY = (float)((100.0 - ((signPosY * 100) / heightA4)) / 100.0);
            }

            // signH is the box height: 45 points for the small form and 90 for the large one. It
            // must match the height computeSigLocationFromSector uses.
            float signH;
            if (smallSign)
                signH = 45f;
            else
                signH = 90f;

            int page;
            // Only this one page is searched; page never changes in the loop below.
            if (firstPage)
                page = 1;
            else
                page = stp.Reader.NumberOfPages;
            String strPos;
            float offsetX;
            float offsetY;
            List<String> blank;
            // offsetX and offsetY give the box size as fractions. Because y counts from the top,
            // the box's upper edge is signPosY minus offsetY.
            offsetX = (float)(178f * 100 / widthA4 / 100.0);
            offsetY = (float)((signH) * 100 / heightA4 / 100.0);

            // With ignoreFields, only fields that already hold a signature are avoided, and blank
            // signature fields may be covered.
            if (!ignoreFields)
            {
                blank = stp.Reader.AcroFields.GetBlankSignatureNames();
                sigs.AddRange(blank);
            }

            IList<AcroFields.FieldPosition>[] fieldPosTotal;
            fieldPosTotal = new IList<AcroFields.FieldPosition>[sigs.Count];

            // Only names with at least one widget take a slot, so numFieldPos counts positioned
            // fields and the array may have empty slots at its end.
            foreach (String name in sigs)
            {
                fieldPos = stp.AcroFields.GetFieldPositions(name);
                if (fieldPos.Count > 0)
                {
                    fieldPosTotal[numFieldPos] = fieldPos;
                    numFieldPos++;
                }
            }

            // The strategy is fixed: start at the left edge and the bottom, and move horizontally.
            // The keyword tests below therefore always give left_right = +1, desc_asc = +1 and
            // horizontal = true.
            strPos = "_Last_Left_Bottom_PesqHori";
            bool horizontal;
            //pesquisa na vertical (0) ou na horizontal (1)
            if ((strPos.ToLower()).IndexOf("pesqvert") >= 0)
                horizontal = false;
            else
                horizontal = true;

            //Pesquisa a partir da direita (-1) ou da esquerda (1)
            int left_right = -1;
            if (strPos.ToLower().IndexOf("right") < 0)
                left_right = -left_right;

            //Pesquisa descendente (-1) ou ascendente (1)
            int desc_asc = -1;
            if ((strPos.ToLower()).IndexOf("top") < 0)
                desc_asc = -desc_asc;

            float left;
            float bottom;
            // left and bottom are in page points and follow the search. signPosX and signPosY hold
            // the same spot as fractions for the overlap test.
            if (left_right < 0)
                left = pageNo.Right - 178f - 10f;
            else
                left = pageNo.Left + 10f;

            if (desc_asc < 0)
                bottom = pageNo.Top - signH - 10f;
            else
                bottom = pageNo.Bottom + 10f;

            // auxFirst makes the first collision jump to the search's start corner instead of
            // stepping from the caller's or the sector's spot.
            bool auxFirst = true;
            // A document whose page count leaves the chosen page out of range skips the search,
            // and the method returns null.
            if ((1 <= page) && (page <= stp.Reader.NumberOfPages))
            {
                while (true)
                {
                    // Here the flag is true when a collision was found, the opposite of its
                    // meaning in pesquisaPosicao.
                    bool posMinOk = false;
                    float signPosX2 = signPosX + offsetX;
                    float signPosY2 = signPosY - offsetY;
                    for (i = 0; i < numFieldPos; i++)
                    {
                        fieldPos = fieldPosTotal[i];
                        if (fieldPos != null)
                        {
                            for (int j = 0; j < fieldPos.Count; j++)
                            {
                                if (fieldPos[j].page == page)
                                {
                                    float minX = (float)(fieldPos[j].position.Left * 100.0 / widthA4 / 100.0);
                                    float maxY = (float)((100.0 - ((fieldPos[j].position.Bottom * 100) / heightA4)) / 100.0);
                                    float maxX = (float)(fieldPos[j].position.Right * 100.0 / widthA4 / 100.0);
                                    float minY = (float)((100.0 - ((fieldPos[j].position.Top * 100) / heightA4)) / 100.0);
                                    // A field blocks the spot when any of the box's four corners
                                    // lies inside the field's rectangle, edges included. The
                                    // field's own corners are turned into the same top-based
                                    // fractions first.
                                    if (((signPosX >= minX) && (signPosX <= maxX) && (signPosY <= maxY) && (signPosY >= minY))
                                        || ((signPosX2 >= minX) && (signPosX2 <= maxX) && (signPosY2 <= maxY) && (signPosY2 >= minY))
                                        || ((signPosX2 >= minX) && (signPosX2 <= maxX) && (signPosY <= maxY) && (signPosY >= minY))
                                        || ((signPosX >= minX) && (signPosX <= maxX) && (signPosY2 <= maxY) && (signPosY2 >= minY)))
                                    {
                                        posMinOk = true;
                                    }
                                }
                            }
                        }
                    }
                    if (!posMinOk)
                        break;

                    // The start corner is turned into fractions with the same formula used
                    // everywhere else here: x/width and 1 - bottom/height.
                    if (auxFirst)
                    {
                        signPosX = (float)(left * 100.0 / widthA4 / 100.0);
                        signPosY = (float)(1.0 - ((bottom * 100) / heightA4) / 100.0);
                        auxFirst = false;
                    }
                    else
                    {
                        if (horizontal)
                        {
                            // Moving along the row, x steps 188 points (178 plus 10). When the box
                            // would cross a 10-point margin, x returns to the start edge and
                            // bottom moves by signH+10.
                            left = 188.0f * left_right + left;
                            if ((left + 178 + 10) > pageNo.Right
                                || (left - 10) < pageNo.Left)
                            {
                                if (left_right < 0)
                                    left = pageNo.Right - 178f - 10.0f;
                                else
                                    left = pageNo.Left + 10.0f;
                                // For example, with large boxes, bottom 10 becomes 110 after one
                                // row is used up.
                                bottom = (signH + 10.0f) * desc_asc + bottom;
                            }
                        }
                        else
                        {
                            // The column branch mirrors the row branch. It cannot run here,
                            // because horizontal is always true.
                            bottom = (signH + 10.0f) * desc_asc + bottom;
                            if ((bottom + signH + 10) > pageNo.Top
                                || (bottom - 10) < pageNo.Bottom)
                            {
                                if (desc_asc < 0)
                                    bottom = pageNo.Top - signH - 10.0f;
                                else
                                    bottom = pageNo.Bottom + 10.0f;
                                left = 188.0f * left_right + left;
                            }
                        }
                        // After each step the new point spot is turned back into fractions for the
                        // next overlap test.
                        signPosX = (float)(left * 100.0 / widthA4 / 100.0);
                        signPosY = (float)(1.0 - ((bottom * 100) / heightA4) / 100.0);
                    }
                }

                // The result is [x, y] as fractions of page 1's width and height, with y measured
                // from the top.
                retorno = new float[2];
                retorno[0] = signPosX;
                retorno[1] = signPosY;
            }

            r.Close();
            fos.Close();

            return retorno;
        }
        #endregion

        /// <summary>
        /// Maps a sector number to a rectangle [x1, y1, x2, y2] in points on a three-column grid
        /// with 30-point side margins. Sectors count from 1. Within a row, sectors with remainder
        /// 1, 2 and 0 when divided by 3 fall in the left, middle and right columns. Row 1 is at the
        /// top. For example, large sector 1 on a 595x842 page gives colWidth 178.33, row offset
        /// 5*(842-80)/6 = 635, and the result [30, 691, 208.33, 781].
        /// </summary>
        public static float[] computeSigLocationFromSector(bool smallSign, double page_height, double page_width, int sector)
        {
            float[] rectf = new float[4];
            int numSectors;
            double signHeight;
            if (smallSign)
            {
                // The small form has 36 sectors in 12 rows and the large form 18 sectors in 6
                // rows; both keep 3 columns.
                numSectors = 36;
                signHeight = 45;
            }
            else
            {
                numSectors = 18;
                signHeight = 90;
            }
            // numRows is 12 or 6 and is used as a double in the row offset below.
            double numRows = numSectors / 3.0;
            // The usable width is the page width minus two 30-point margins, split into three
            // equal columns.
            double colWidth = (page_width - 30.0 - 30.0) / 3.0;
            rectf[0] = 30f;
            rectf[2] = 30f;
            int rowIndex;
            // The last two sector numbers skip the row offset and stay at y 0. This gives the same
            // result as the formula, because the last row's offset is 0 anyway.
            if (sector < numSectors - 2)
            {
                rowIndex = sector / 3;
                int rowNumber = rowIndex + 1;
                // A multiple of 3 closes its row, so sector 3 stays in row 1 with sectors 1 and 2
                // rather than opening row 2.
                if (sector - rowIndex * 3 == 0)
                {
                    rowNumber = rowIndex;
                }
                // Each row is (page height - 80)/numRows tall. Row r sits at (numRows - r)
                // row-heights above the bottom, so row 1 is highest.
                double offsetY = (numRows - rowNumber) * (page_height - 80.0) / numRows;
                rectf[1] = (float)(rectf[1] + offsetY);
                rectf[3] = (float)(rectf[3] + offsetY);
            }
            // column is sector modulo 3. Remainder 1 adds no offset, remainder 2 moves one column
            // right, and remainder 0 moves two columns right.
            int column = sector - sector / 3 * 3;
            double offsetX;
            // For example, sector 2 on a 595-wide page moves x1 to 30+178.33 = 208.33.
            if (column == 2)
            {
                offsetX = colWidth;
                rectf[0] = (float)(rectf[0] + offsetX);
                rectf[2] = (float)(rectf[2] + offsetX);
            }
            // Remainder 0 is the rightmost column. For example, sector 3 gives x1 = 30+356.67 =
            // 386.67.
            if (column == 0)
            {
                offsetX = colWidth * 2.0;
                rectf[0] = (float)(rectf[0] + offsetX);
                rectf[2] = (float)(rectf[2] + offsetX);
            }
            // Every rectangle is lifted 56 points. Its height is signHeight+56, so the top ends up
            // signHeight+40+16 above the row's base.
            rectf[1] = (float)(rectf[1] + 56.0);
            rectf[2] = (float)(rectf[2] + colWidth);
            rectf[3] = (float)(rectf[3] + (signHeight + 40.0 + 16.0));
            return rectf;
        }
        #region pesquisaPosicaoV2
        /// <summary>
        /// Finds a clear box of 178 by signH points and returns it as [page, left, bottom, right,
        /// top], on the same plan as pesquisaPosicao with a fixed strategy. The search starts at
        /// the bottom-left and steps right, then up. It starts on page 1 or the last page as
        /// firstPage says, and steps backward through the pages. With firstPage only page 1 is
        /// tried, since stepping back from it runs out of pages at once. If no page has room, the
        /// start corner of the start page is returned.
        /// </summary>
        public static float[] pesquisaPosicaoV2(PdfStamper stp, bool firstPage, bool smallSign, bool ignoreFields)
        {
            Rectangle pageNo = null;

            float[] retorno;
            int i;
            IList<AcroFields.FieldPosition> fieldPos;
            float bottom;
            float left;
            int pageTemp;
            int startAt;
            int numFieldPos = 0;

            #region pesquisaPosicao
            // Because the strategy string is fixed, startAt is always -1, horizontal is always
            // true, and left_right and desc_asc are always +1.
            string strPos = "_Last_Left_Bottom_PesqHori";
            //pesquisa na vertical (0) ou na horizontal (1)
            bool horizontal = (strPos.ToLower().IndexOf("pesqvert") < 0);
            //inicia pesquisa a partir da 1ª página (first) ou da última (last)
            startAt = 1;
            if (strPos.ToLower().IndexOf("first") < 0)
                startAt = -startAt;

            //Pesquisa a partir da direita (-1) ou da esquerda (1)
            int left_right = -1;
            if (strPos.ToLower().IndexOf("right") < 0)
                left_right = -left_right;

            //Pesquisa descendente (-1) ou ascendente (1)
            int desc_asc = -1;
            if (strPos.ToLower().IndexOf("top") < 0)
                desc_asc = -desc_asc;
            // Signed fields are always avoided. Blank signature fields are avoided only when
            // ignoreFields is false.
            List<String> blank = stp.Reader.AcroFields.GetBlankSignatureNames();
            List<String> sigs = stp.AcroFields.GetSignatureNames();
            if (!ignoreFields)
            {
                sigs.AddRange(blank);
            }
            IList<AcroFields.FieldPosition>[] fieldPosTotal;
            fieldPosTotal = new IList<AcroFields.FieldPosition>[sigs.Count];

            foreach (String name in sigs)
            {
                fieldPos = stp.AcroFields.GetFieldPositions(name);
                fieldPosTotal[numFieldPos] = fieldPos;
                numFieldPos++;
            }
            #endregion
            #region pageTemp = getPageTemp
            // firstPage alone picks the starting page, while startAt still sets the direction in
            // which pages are changed.
            if (firstPage)
                pageTemp = 1;
            else
                pageTemp = stp.Reader.NumberOfPages;
            #endregion
            #region pageNo = GetPageSizeWithRotation(pageTemp)
            if (pageTemp > 0)
            {
                if (pageTemp <= stp.Reader.NumberOfPages)
                    pageNo = stp.Reader.GetPageSizeWithRotation(pageTemp);
            }
            #endregion
            // The box height follows smallSign: 45 points for the small form, 90 for the large
            // one.
            float signH;
            if (smallSign)
                signH = 45f;
            else
                signH = 90f;
            #region cPosInic
            // The start corner keeps a 10-point margin. From the left this is x = Left+10 and y =
            // Bottom+10.
            if (left_right < 0)
                left = pageNo.Right - 178 - 10;
            else
                left = pageNo.Left + 10;
            if (desc_asc < 0)
                bottom = pageNo.Top - signH - 10;
            else
                bottom = pageNo.Bottom + 10;
            #endregion
            // This branch runs only when the start page is outside 1..NumberOfPages. It returns a
            // 270x50 box without testing for clearance, unlike the main result's 178xsignH size.
            if ((pageTemp < 1) || (pageTemp > stp.Reader.NumberOfPages))
            {
                if (startAt < 0)
                    pageTemp = stp.Reader.NumberOfPages;
                else
                    pageTemp = 1;
                if ((pageTemp > 0) && (pageTemp <= stp.Reader.NumberOfPages))
                    pageNo = stp.Reader.GetPageSizeWithRotation(pageTemp);
                if (left_right < 0)
                    left = pageNo.Right - 270 - 10;
                else
                    left = pageNo.Left + 10;
                if (desc_asc < 0)
                    bottom = pageNo.Top - 50 - 10;
                else
                    bottom = pageNo.Bottom + 10;

                retorno = new float[5];
                retorno[0] = pageTemp;
                retorno[1] = left;
                retorno[2] = bottom;
                retorno[3] = left + 270f;
                retorno[4] = bottom + 50f;
                return retorno;
            }
            #region ciclo pesquisaPosicaoV2excl
            // Each pass tests the current candidate, and if it is blocked, moves it one step. The
            // loop ends when a clear spot is found or when the pages run out.
            while (true)
            {
                bool posMinOk = true;
                for (i = 0; posMinOk && (i < numFieldPos); i++) {
                    fieldPos = fieldPosTotal[i];
                    if (fieldPos != null) {
                        for (int j = 0; posMinOk && (j < fieldPos.Count); j++) {
                            if (fieldPos[j].page == pageTemp) {
                                // A field blocks the box only when one of its vertical edges lies
                                // in left..left+178 and one of its horizontal edges lies in
                                // bottom..bottom+signH. For example, with left 10, bottom 10 and
                                // signH 90, a field spanning x 50-150 and y 30-70 blocks, since 50
                                // is in [10, 188) and 30 is in [10, 100).
                                posMinOk = !(
                                    (((left <= fieldPos[j].position.Left) && (fieldPos[j].position.Left < (left + 178)))
                                    || ((left < fieldPos[j].position.Right) && (fieldPos[j].position.Right <= (left + 178))))
                                && (((bottom <= fieldPos[j].position.Bottom) && (fieldPos[j].position.Bottom < (signH + bottom)))
                                    || ((bottom < fieldPos[j].position.Top) && (fieldPos[j].position.Top <= (signH + bottom)))));
                            }
                        }
                    }
                }
                if (posMinOk)
                    break;
                // Moving along the row, x steps 188 points. If the box would leave the 10-point
                // margins, x returns to the start edge and bottom moves by signH+10.
                if (horizontal) {
                    left = left_right * 188 + left;
                    if ((left + 178 + 10) > pageNo.Right || (left - 10) < pageNo.Left)
                    {
                        if (left_right < 0)
                            left = pageNo.Right - 178f - 10f;
                        else
                            left = pageNo.Left + 10f;
                        // For example, with the small form, bottom goes from 10 to 65 when a row
                        // is used up.
                        bottom = (signH + 10f) * desc_asc + bottom;
                    }
                }
                else {
                    bottom = (signH + 10f) * desc_asc + bottom;
                    if ((bottom + signH + 10) > pageNo.Top || (bottom - 10) < pageNo.Bottom)
                    {
                        if (desc_asc < 0)
                            bottom = pageNo.Top - signH - 10f;
                        else
                            bottom = pageNo.Bottom + 10f;
                        left = left_right * 188 + left;
                    }
                }
                //página cheia: pesquisa na página seguinte; sem mais páginas, fica na posição inicial
                if ((bottom + signH + 10) > pageNo.Top || (bottom - 10) < pageNo.Bottom
                    || (left + 178 + 10) > pageNo.Right || (left - 10) < pageNo.Left)
                {
                    // The page is used up when even the new row leaves the margins. The search
                    // then moves one page in the startAt direction and resets the corner.
                    pageTemp = startAt + pageTemp;
                    // Leaving 1..NumberOfPages means every page has been tried. The start page is
                    // restored, and the reset corner below becomes the untested result.
                    bool semPaginas = (pageTemp < 1) || (pageTemp > stp.Reader.NumberOfPages);
                    if (semPaginas)
                        pageTemp = firstPage ? 1 : stp.Reader.NumberOfPages;
                    pageNo = stp.Reader.GetPageSizeWithRotation(pageTemp);
                    if (left_right < 0)
                        left = pageNo.Right - 178f - 10f;
                    else
                        left = pageNo.Left + 10f;
                    if (desc_asc < 0)
                        bottom = pageNo.Top - signH - 10f;
                    else
                        bottom = pageNo.Bottom + 10f;
                    // The break comes after the corner reset, so the last-resort result is the
                    // start corner of the start page.
                    if (semPaginas)
                        break;
                }
            }
            #endregion
            // The result is [page, left, bottom, left+178, bottom+signH], the layout SignHashed
            // and insertSignField turn into a Rectangle.
            retorno = new float[5];
            retorno[0] = pageTemp;
            retorno[1] = left;
            retorno[2] = bottom;
            retorno[3] = left + 178f;
            retorno[4] = bottom + signH;
            return retorno;
        }
        #endregion
        #region Operações sobre os Ficheiros
        #region method SignHashed
        
        #region implementacao
        /// <summary>
        /// Writes fileNameOut as fileNameIn plus an incremental signature revision. The signature
        /// is made outside iText: PreClose reserves /Contents, the covered byte ranges are read and
        /// passed to SignMsg, and the CMS is padded into the reserved slot. It returns 0 when
        /// cardSig is null and 1 on success. Any exception is rethrown once the stamper has been
        /// given a chance to close.
        /// </summary>
        public static int SignHashed(string fileNameIn, string fileNameOut, bool assVisivel, X509Certificate2 cardSig, System.ValueType dateSign, String pathImgAssin, String pathImgFundo, PdfSignatureAppearance.SignatureRender signRender, string posSign, string fieldName)
        {
            PdfSignatureAppearance appearance;
            float[] posi = null;
            PdfStamper stamper= null;
            PdfSignature dic= null;
            FileStream fileStream = null;
            byte[] buf= null;
            int rd;
            // size is only the read-buffer length. estimatedSize is the fixed number of bytes
            // reserved for the CMS.
            int size = 0x2000;
            int estimatedSize = 10000;
            int i;
            X509Certificate2 cert = null;
            byte[] msg;
            byte[] data = null;
            Rectangle rect = null;
            PdfReader pdfReader = null;
            int page;
            Org.BouncyCastle.X509.X509Certificate[] certificates;
            string field= fieldName;
            List<String> fieldsNames;
            PdfDictionary dic2=null;
            Dictionary<PdfName, int> exc=null;

            try
            {
                // A new X509Certificate2 is built from cardSig and used in its place from here on.
                if (cardSig != null)
                    cert = new X509Certificate2(cardSig);

                // A null certificate returns 0 before any file is opened, so no output file is
                // created.
                if (cert == null)
                    return 0;

                Org.BouncyCastle.X509.X509CertificateParser cp = new Org.BouncyCastle.X509.X509CertificateParser();
                // The certificate chain given to iText holds only the signer's certificate,
                // converted to BouncyCastle form.
                certificates = new Org.BouncyCastle.X509.X509Certificate[] { cp.ReadCertificate(cert.RawData) };
                pdfReader = new PdfReader(File.ReadAllBytes(fileNameIn));
                fileStream = new FileStream(fileNameOut, FileMode.Create);

                // The last argument true opens the stamper in append mode, so the result is an
                // incremental update and earlier signatures in the file keep covering their own
                // revisions.
                stamper = PdfStamper.CreateSignature(pdfReader, fileStream, '\0', null, true);
                appearance = stamper.SignatureAppearance;
                // dateSign is a boxed value. Any non-null value must be a DateTime, or this cast
                // throws and the signing fails.
                if (dateSign != null) {
                    appearance.SignDate = (DateTime)dateSign;
                }
                else 
                {
                    appearance.SignDate = DateTime.Now;
                }
                // The Location shown in the signature is the display name of the machine's current
                // region setting.
                appearance.Location = RegionInfo.CurrentRegion.DisplayName;
                appearance.Acro6Layers = true;
                appearance.Render = signRender;
                // The visible box is placed only when assVisivel is true. An invisible signature
                // keeps field as given, and a null field name is passed to iText unchanged.
                if (assVisivel)
                {
                    page = 0;
                    rect = null;
                    // A null posSign means the default free-space search. field may come back
                    // filled in with a generated name through the ref parameter.
                    if (posSign == null)
                        posi = encontraPosicao(stamper, ref field);
                    else
                        posi = encontraPosicao(stamper, posSign, ref field);

                    // The [page, left, bottom, right, top] array becomes the page number and
                    // widget rectangle. If no array comes back, a 250x50 box at the origin of the
                    // last page is used.
                    if (posi != null)
                    {
                        page = (int)posi[0];
                        rect = new Rectangle(posi[1], posi[2], posi[3], posi[4]);
                    }
                    else
                    {
                        page = pdfReader.NumberOfPages;
                        rect = new Rectangle(0, 0, 250f, 50f);
                    }

                    // Names of existing unsigned signature fields are listed, so the signature can
                    // go into one of them instead of into a new widget.
                    fieldsNames = stamper.AcroFields.GetBlankSignatureNames();
                    // If field names an existing blank signature field, that field's own widget is
                    // signed and the computed rectangle is ignored.
                    if (fieldsNames.IndexOf(field) >= 0)
                    {
                        appearance.SetVisibleSignature(field);
                    }
                    else
                    {
                        // Otherwise a new signature field named field is created with the computed
                        // rectangle on the computed page.
                        appearance.SetVisibleSignature(rect, page, field);
                    }

                    if (pathImgAssin != null && pathImgAssin.Length > 0)
                    {
                        appearance.SignatureGraphic = iTextSharp.text.Image.GetInstance(pathImgAssin);
                    }
                    if (pathImgFundo != null && pathImgFundo.Length > 0)
                    {
                        appearance.Image = iTextSharp.text.Image.GetInstance(pathImgFundo);
                        // ImageScale 0 leaves the background image's fit to iText's handling of a
                        // zero scale, not to a fixed factor.
                        appearance.ImageScale = 0;
                    }
                }
                // No private key is given to iText, so iText does not sign. SetCrypto only
                // supplies the certificate, and the dictionary built below sets the filter and
                // subfilter actually written.
                appearance.SetCrypto(null, certificates, null, PdfSignatureAppearance.SELF_SIGNED);
                // The adbe.pkcs7.detached subfilter matches SignMsg's detached CMS, whose content
                // is the byte ranges outside /Contents.
                dic = new PdfSignature(PdfName.ADOBE_PPKMS, PdfName.ADBE_PKCS7_DETACHED);
                if (appearance.SignDate == DateTime.MinValue) {
                    dic.Date = new PdfDate();
                }
                else 
                {
                    dic.Date = new PdfDate(appearance.SignDate);
                }
                // The Name entry is the CN of the signer certificate's subject.
                dic.Name = PdfPKCS7.GetSubjectFields(certificates[0]).GetField("CN");
                if (appearance.Reason != null)
                {
                    dic.Reason = appearance.Reason;
                }
                if (appearance.Location != null)
                {
                    dic.Location = appearance.Location;
                }
                appearance.CryptoDictionary = dic;
                // Only /Contents is reserved. It is written as hex, so 10000 bytes need 20000 hex
                // digits plus 2 for the angle brackets, which gives 20002 characters.
                exc = new Dictionary<PdfName, int>();
                exc.Add(PdfName.CONTENTS, estimatedSize * 2 + 2);
                // After PreClose the document layout is fixed, and RangeStream yields every byte
                // of the output except the reserved /Contents value.
                appearance.PreClose(exc);


                Stream s = appearance.RangeStream;
                i = 0;
                data = new byte[size];
                MemoryStream conteudo = new MemoryStream();
                // The whole range is copied into memory in 8192-byte reads before signing, so
                // memory use grows with the size of the PDF.
                while ((rd = s.Read(data, 0, size)) > 0)
                {
                    conteudo.Write(data, 0, rd);
                }
                // detached is true, so the CMS holds only the signature and certificate, not the
                // range bytes.
                msg = SignMsg(conteudo.ToArray(), cert, true);
                // The slot is exactly estimatedSize bytes and zero-filled, so a shorter CMS is
                // padded with zeros up to the reserved length.
                buf = new byte[estimatedSize];
                while (i < estimatedSize)
                {
                    buf[i] = 0;
                    i++;
                }
                dic2 = new PdfDictionary();
                // A CMS longer than 10000 bytes makes Array.Copy throw, and the catch below
                // handles it. The timestamp attribute SignMsg adds counts toward this limit.
                Array.Copy(msg, buf, msg.Length);
                // Hex writing is required so that the value fills exactly the 20002 characters
                // reserved by PreClose.
                dic2.Put(PdfName.CONTENTS, new PdfString(buf).SetHexWriting(true));
                // Close writes /Contents into the reserved gap and finishes the output stream.
                appearance.Close(dic2);
            }
            catch (Exception e)
            {
                // On failure, closing the stamper flushes whatever was written so far. Errors from
                // that cleanup are swallowed, so the caller sees the original exception.
                try
                {
                    if (stamper != null)
                        stamper.Close();
                    if (fileStream != null)
                        fileStream.Flush();
                }
                catch (Exception e_aux)
                {
                }
                // The caller receives the original exception after the cleanup attempt.
                throw e;
            }
            finally
            {
                // The reader and the output stream are closed on every path, success or failure.
                if (pdfReader != null)
                    pdfReader.Close();
                if (fileStream != null)
                    fileStream.Close();
                // A forced collection runs after each call, so its cost is paid on every signing.
                GC.Collect();
            }

            return 1;
        }
        #endregion implementacao

        #region schedule
        
        #region assinatura
        /// <summary>
        /// Uses the default free-space search and a generated field name.
        /// </summary>
        public static int SignHashed(string fileNameIn, string fileNameOut, bool assVisivel, X509Certificate2 cardSig, System.ValueType dateSign, String pathImgAssin, String pathImgFundo, PdfSignatureAppearance.SignatureRender signRender)
        {
            return SignHashed(fileNameIn, fileNameOut, assVisivel, cardSig, dateSign, pathImgAssin, pathImgFundo, signRender,"_Last_Left_Bottom_PesqHori",null);

        }
        /// <summary>
        /// descricao only switches between NameAndDescription and Nothing. No images are used, and
        /// the position comes from the default search.
        /// </summary>
        public static int SignHashed(string fileNameIn, string fileNameOut, bool assVisivel, bool descricao, X509Certificate2 cardSig, System.ValueType dateSign)
        {
            PdfSignatureAppearance.SignatureRender signRender = PdfSignatureAppearance.SignatureRender.Nothing;
            if (!descricao)
                signRender = PdfSignatureAppearance.SignatureRender.Nothing;
            else
                signRender = PdfSignatureAppearance.SignatureRender.NameAndDescription;

            return SignHashed(fileNameIn, fileNameOut, assVisivel, cardSig, dateSign, null, null, signRender, "_Last_Left_Bottom_PesqHori", null);
        }
        /// <summary>
        /// Picks the render mode from descricao and whether a signature image path is given. With
        /// both the mode is GraphicAndDescription, with descricao only NameAndDescription, with the
        /// image only Graphic, and with neither Nothing.
        /// </summary>
        public static int SignHashed(string fileNameIn, string fileNameOut, bool assVisivel, bool descricao, X509Certificate2 cardSig, System.ValueType dateSign, String pathImgAssin, String pathImgFundo, String posiSign, String fieldName)
        {
            PdfSignatureAppearance.SignatureRender signRender = PdfSignatureAppearance.SignatureRender.Nothing;
            if (descricao)
            {
                if (pathImgAssin != null && pathImgAssin.Length > 0)
                {
                    signRender = PdfSignatureAppearance.SignatureRender.GraphicAndDescription;
                }
                else
                {
                    signRender = PdfSignatureAppearance.SignatureRender.NameAndDescription;
                }
            }
            else
            {
                if (pathImgAssin != null && pathImgAssin.Length > 0)
                {
                    signRender = PdfSignatureAppearance.SignatureRender.Graphic;
                }
                else
                {
                    signRender = PdfSignatureAppearance.SignatureRender.Nothing;
                }
            }
            return SignHashed(fileNameIn, fileNameOut, assVisivel, cardSig, dateSign, pathImgAssin, pathImgFundo, signRender, posiSign, fieldName);
        }
        /// <summary>
        /// Same as the ten-argument overload, with no background image, the default search and a
        /// generated field name.
        /// </summary>
        public static int SignHashed(string fileNameIn, string fileNameOut, bool assVisivel, bool descricao, X509Certificate2 cardSig, System.ValueType dateSign, String pathImgAssin)
        {
            return SignHashed(fileNameIn, fileNameOut, assVisivel, descricao, cardSig, dateSign, pathImgAssin, null, "_Last_Left_Bottom_PesqHori", null);
        }
        #endregion

        #endregion schedule
        #endregion method SignHashed

        #region method deleteField
        /// <summary>
        /// Writes fileNameOut as a full rewrite of fileNameIn without the named field, or as a
        /// plain copy if the field is absent. It returns 1 on success and rethrows any exception.
        /// </summary>
        public static int deleteField(string fileNameIn, string fileNameOut, string fieldName)
        {
            PdfStamper stp = null;
            FileStream fos =null;
            PdfReader pdfReader = null;

            try
            {
                pdfReader = new PdfReader(File.ReadAllBytes(fileNameIn));
                fos = new FileStream(fileNameOut, FileMode.Create);
                // This stamper is not in append mode, so the output is a full rewrite, not an
                // incremental update.
                stp = new PdfStamper(pdfReader, fos);

                IList<AcroFields.FieldPosition> fieldPosition=null;

                // A null position list means the field does not exist, and nothing is removed in
                // that case.
                fieldPosition = stp.AcroFields.GetFieldPositions(fieldName);
                if (fieldPosition != null)
                {
                    stp.AcroFields.RemoveField(fieldName);
                }
                // Close writes the output. The finally block then closes the reader and the stream
                // again.
                stp.Close();
            }
            catch (Exception e)
            {
                try
                {
                    if (stp != null)
                        stp.Close();
                    pdfReader.Close();
                    if (fos != null)
                        fos.Flush();
                }
                catch (Exception e_aux)
                {
                }
                throw e;
            }
            finally
            {
                if (pdfReader != null)
                    pdfReader.Close();
                if (fos != null)
                    fos.Close();
                GC.Collect();
            }
            return 1;
        }
        #endregion method deleteField

        #region method hasField
        /// <summary>
        /// Reports whether fieldName exists in fileNameIn by asking a stamper's form fields for its
        /// positions. The stamper writes to a temporary file, so nothing beside fileNameIn is
        /// changed.
        /// </summary>
        public static bool hasField(string fileNameIn, string fieldName)
        {
            FileStream fos = null;

            PdfReader pdfReader = null;
            PdfStamper stp=null;
            IList<AcroFields.FieldPosition> fieldPosition = null;

            try
            {
                pdfReader = new PdfReader(File.ReadAllBytes(fileNameIn));
                // The temporary file is deleted when fos is closed in the finally block.
                fos = new FileStream(Path.GetTempFileName(), FileMode.Create, FileAccess.ReadWrite, FileShare.None, 4096, FileOptions.DeleteOnClose);
                stp = new PdfStamper(pdfReader, fos);
                fieldPosition = stp.AcroFields.GetFieldPositions(fieldName);
                stp.Close();
            }
            catch (Exception e)
            {
                try
                {
                    if (stp != null)
                        stp.Close();
                    pdfReader.Close();
                    if (fos != null)
                        fos.Flush();
                }
                catch (Exception e_aux)
                {
                }
                throw e;
            }
            finally
            {
                if (pdfReader != null)
                    pdfReader.Close();
                if (fos != null)
                    fos.Close();
                GC.Collect();
            }

            // The field counts as present whenever GetFieldPositions returned a list, which is a
            // non-null result.
            return (fieldPosition != null);
        }
        #endregion hasField

        #region method getPositionByFieldPosiName
        /// <summary>
        /// For the first widget of fieldName it returns [page, left, bottom, page width, page
        /// height, page count], or null when the field is missing. The page width and height are
        /// taken from page 1, not from the field's own page.
        /// </summary>
        public static float[] getPositionByFieldPosiName(string fileNameIn, string directoryOut, string fieldName, ref string newFileName)
        {
            PdfStamper stp = null;
            FileStream fos =null;
            float[] posicao = null;
            PdfReader pdfReader = null;

            try
            {
                pdfReader = new PdfReader(File.ReadAllBytes(fileNameIn));
                fos = new FileStream(Path.GetTempFileName(), FileMode.Create, FileAccess.ReadWrite, FileShare.None, 4096, FileOptions.DeleteOnClose);

                stp = new PdfStamper(pdfReader, fos, '\0', true);

                IList<AcroFields.FieldPosition> fieldPosition=null;

                fieldPosition = stp.AcroFields.GetFieldPositions(fieldName);
                if (fieldPosition != null && fieldPosition.Count > 0)
                {
                    // Only the widget's bottom-left corner is returned. Its right and top edges
                    // are not.
                    posicao = new float[6];
                    posicao[0] = fieldPosition[0].page;
                    posicao[1] = fieldPosition[0].position.Left;
                    posicao[2] = fieldPosition[0].position.Bottom;
                    // Right and Top of page 1's unrotated size stand in for its width and height.
                    posicao[3] = pdfReader.GetPageSize(1).Right;
                    posicao[4] = pdfReader.GetPageSize(1).Top;
                    posicao[5] = pdfReader.NumberOfPages;
                    stp.Close();
                }
            }
            catch (Exception e)
            {
                try
                {
                    if (stp != null)
                        stp.Close();
                    pdfReader.Close();
                    if (fos != null)
                        fos.Flush();
                }
                catch (Exception e_aux)
                {
                }
                throw e;
            }
            finally
            {
                if (pdfReader != null)
                    pdfReader.Close();
                if (fos != null)
                    fos.Close();
                GC.Collect();
            }
            return posicao;
        }
        #endregion method getPositionByFieldPosiName

        #endregion Operações sobre os Ficheiros

        #region method GetSignFieldName
        /// <summary>
        /// Returns "Assinatura" when no field of that name exists. Otherwise it returns "Nª
        /// Assinatura" with the smallest N from 2 upward that is not yet taken. For example, with
        /// "Assinatura" and "2ª Assinatura" present it returns "3ª Assinatura". A null stamper also
        /// gives "Assinatura".
        /// </summary>
        public static string GetSignFieldName(PdfStamper pdfStamper)
        {
            String signFieldName = "Assinatura";
            int num = 1;

            // The lookup uses the reader's fields. A name given to a field added earlier through
            // the same stamper is not seen as taken.
            if (pdfStamper != null && pdfStamper.Reader.AcroFields.GetFieldPositions(signFieldName) != null)
            {
                do
                {
                    num++;
                }
                while (pdfStamper.Reader.AcroFields.GetFieldPositions("" + num + "ª " + signFieldName) != null);
                // The ordinal prefix uses the character ª, so the generated name is "2ª
                // Assinatura", not "2 Assinatura".
                signFieldName = "" + num + "ª " + signFieldName;
            }
            return signFieldName;
        }
        #endregion method GetSignFieldName

        #region method insertSignField
        /// <summary>
        /// Writes fileNameOut with an empty, printable signature field added at the position
        /// posSign resolves to, under fieldName or a generated name. The field can be signed later
        /// through SignHashed's blank-field path. Positioning works as in SignHashed, including the
        /// 250x50 fallback on the last page.
        /// </summary>
        public static int insertSignField(string fileNameIn, string fileNameOut, String posSign, String fieldName)
        {
            float[] posi = null;
            PdfStamper stamper = null;
            PdfReader pdfReader = null;
            FileStream fileStream = null;

            int page;
            Rectangle rect = null;
            string field = fieldName;

            try
            {
                pdfReader = new PdfReader(File.ReadAllBytes(fileNameIn));
                fileStream = new FileStream(fileNameOut, FileMode.Create);

                // Append mode keeps the earlier revisions, so existing signatures are not
                // disturbed by the new field.
                stamper = new PdfStamper(pdfReader, fileStream, '\0', true);

                if (posSign == null)
                    posi = encontraPosicao(stamper, ref field);
                else
                    posi = encontraPosicao(stamper, posSign, ref field);

                if (posi != null)
                {
                    page = (int)posi[0];
                    rect = new Rectangle(posi[1], posi[2], posi[3], posi[4]);
                }
                else
                {
                    page = pdfReader.NumberOfPages;
                    rect = new Rectangle(0, 0, 250f, 50f);
                }


                // The widget rectangle uses the same [page, left, bottom, right, top] array as
                // SignHashed, so a field added here lands where a direct signature would.
                PdfFormField sig = PdfFormField.CreateSignature(stamper.Writer);
                sig.SetWidget(rect, null);
                sig.Flags = PdfAnnotation.FLAGS_PRINT;
                // The default appearance string is PDF operator syntax: Helvetica at auto size (0
                // Tf) with a black fill (0 g).
                sig.Put(PdfName.DA, new PdfString("/Helv 0 Tf 0 g"));
                sig.FieldName = field;
                sig.Page = page;


                // The annotation is attached to the resolved page. The output is written when the
                // stamper closes in the finally block.
                stamper.AddAnnotation(sig, page);

            }
            finally
            {
                if (pdfReader != null)
                    pdfReader.Close();
                if (stamper != null)
                    stamper.Close();
                if (fileStream != null)
                    fileStream.Close();
                GC.Collect();
            }
            return 1;
        }
        #endregion method insertSignField

        #region method getBlackSignNames
        /// <summary>
        /// Lists the signature fields in the file that do not yet hold a signature. It returns null
        /// only if iText gives no list, and an empty list when there are no such fields.
        /// </summary>
        public static System.Collections.ArrayList getBlackSignNames(string fileNameIn)
        {
            PdfReader pdfReader = null;
            ArrayList retorno = null;

            try
            {
                pdfReader = new PdfReader(File.ReadAllBytes(fileNameIn));


                List<String> blanks = pdfReader.AcroFields.GetBlankSignatureNames();
                // The generic list is copied into an ArrayList for callers that expect the
                // non-generic type.
                if (blanks != null)
                {
                    retorno = new ArrayList();
                    retorno.AddRange(blanks);
                }
            }
            finally
            {
                if (pdfReader != null)
                    pdfReader.Close();
                GC.Collect();
            }
            return retorno;
        }
        #endregion method getBlackSignNames

        #region method SignDetached
        public static void SignDetached()
        {
        }
        #endregion method SignDetached

        #endregion HELPER

        #region method isSigned
        /// <summary>
        /// Returns true when at least one signature covers the whole file, belongs to its latest
        /// revision and passes PdfPKCS7.Verify. Verify checks the digest and the signature value;
        /// certificate chains are not examined here. Signatures that fail a check are skipped, and
        /// errors opening or reading the file are rethrown.
        /// </summary>
        public static bool isSigned(string fileName)
        {
            PdfReader r = null;
            bool signedOk = false;
            try
            {
                r = new PdfReader(fileName);
                AcroFields af = r.AcroFields;
                List<String> names = af.GetSignatureNames();

                for (int k = 0; k < names.Count; ++k)
                {
                    String name = names[k];

                    // A signature that does not cover the whole file has content appended after
                    // it, so it cannot count for the file as it is now.
                    if (!af.SignatureCoversWholeDocument(name))
                        continue;

                    // Only a signature made in the final revision counts. A valid signature that
                    // is not the latest is skipped.
                    if (af.GetRevision(name) != af.TotalRevisions)
                        continue;

                    // A null result from VerifySignature skips this signature instead of failing.
                    PdfPKCS7 pk = af.VerifySignature(name);
                    if (pk == null)
                    {
                        continue;
                    }

                    // Verify recomputes the digest over the signed byte ranges and checks it
                    // against the signature value. One passing signature is enough to return true.
                    if (!pk.Verify())
                        continue;
                    signedOk = true;
                }
                GC.Collect();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if (r != null)
                    r.Close();
            }
            return signedOk;
        }
       #endregion

        #region method ExceptionHandling
        /// <summary>
        /// Copies an exception into the native exception object pEx for the host: first the
        /// caller's text in mensagem, then the message, help link, source and stack trace. It
        /// returns 0 on success and -1 when the session, pEx or ex is null, in that order of
        /// checking; in those cases nothing is written.
        /// </summary>
        unsafe public static int PreencheException(IPB_Session* pSession, Char* mensagem, System.Exception ex, n_DigSignException* pEx)
        {

            int codeRet = 0; // SUCESSO
            Char* message;
            Char* helpLink;
            Char* source;
            Char* stackTrace;

            // Verifica se Library Context (pSession) é válido 
            if (pSession != null)
            {
                if (pEx != null)
                {
                    if (ex != null)
                    {
                        // The caller's own message text is set before the .NET details, so the
                        // host gets both.
                        PTDto_DigitalSign.SetText((n_baseException*)pEx, mensagem);


                        // Each property is converted to a native string. Help link and source may
                        // be null on many exceptions, so ToNativeString receives null values too.
                        message = PTDto_DigitalSign.ToNativeString(ex.Message);
                        helpLink = PTDto_DigitalSign.ToNativeString(ex.HelpLink);
                        source = PTDto_DigitalSign.ToNativeString(ex.Source);
                        stackTrace = PTDto_DigitalSign.ToNativeString(ex.StackTrace);


                        PTDto_DigitalSign.SetMessage((n_baseException*)pEx, message);
                        // Each native string is freed right after its setter returns, so the
                        // setters must not keep the pointer past the call.
                        PTDto_DigitalSign.FreeNativeString(message);
                        PTDto_DigitalSign.SetHelpLink((n_baseException*)pEx, helpLink);
                        PTDto_DigitalSign.FreeNativeString(helpLink);
                        PTDto_DigitalSign.SetSource((n_baseException*)pEx, source);
                        PTDto_DigitalSign.FreeNativeString(source);
                        PTDto_DigitalSign.SetStackTrace((n_baseException*)pEx, stackTrace);
                        PTDto_DigitalSign.FreeNativeString(stackTrace);
                    }
                    else // Exception inválida 
                        codeRet = -1;
                }
                else  // Exception inválida 
                    codeRet = -1;
            }
            else // Library Context inválido 
                codeRet = -1;

            // The return value is only a status. The exception data travels through pEx.
            return codeRet;
        }
        #endregion

    }
}
