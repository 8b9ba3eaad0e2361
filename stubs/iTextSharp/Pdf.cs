// Substituto do iTextSharp 5 (leitor, stamper, campos, PKCS#7): entrega o trabalho ao iTextSharp.LGPLv2.Core.
extern alias lgpl;
extern alias bc2;
using System.Collections.Generic;
using System.IO;
using L = lgpl::iTextSharp.text.pdf;

namespace iTextSharp.text.pdf
{
    public class PdfReader
    {
        internal readonly L.PdfReader R;
        public PdfReader(byte[] pdfIn) { R = new L.PdfReader(pdfIn); }
        public PdfReader(string filename) { R = new L.PdfReader(filename); }
        public int NumberOfPages => R.NumberOfPages;
        public Rectangle GetPageSize(int index) => new Rectangle(R.GetPageSize(index));
        public Rectangle GetPageSizeWithRotation(int index) => new Rectangle(R.GetPageSizeWithRotation(index));
        public AcroFields AcroFields => new AcroFields(R.AcroFields);
        public void Close() => R.Close();
    }

    public class PdfWriter
    {
        internal readonly L.PdfWriter W;
        internal PdfWriter(L.PdfWriter w) { W = w; }
    }

    public class PdfStamper
    {
        readonly L.PdfStamper S;
        PdfSignatureAppearance sap;
        public PdfReader Reader { get; }
        PdfStamper(PdfReader reader, L.PdfStamper s) { Reader = reader; S = s; }
        public PdfStamper(PdfReader reader, Stream os) : this(reader, new L.PdfStamper(reader.R, os)) { }
        public PdfStamper(PdfReader reader, Stream os, char pdfVersion, bool append) : this(reader, new L.PdfStamper(reader.R, os, pdfVersion, append)) { }
        public static PdfStamper CreateSignature(PdfReader reader, Stream os, char pdfVersion, string tempFile, bool append)
            => new PdfStamper(reader, L.PdfStamper.CreateSignature(reader.R, os, pdfVersion, tempFile, append));
        public AcroFields AcroFields => new AcroFields(S.AcroFields);
        public PdfWriter Writer => new PdfWriter(S.Writer);
        public PdfSignatureAppearance SignatureAppearance => sap ??= new PdfSignatureAppearance(S.SignatureAppearance);
        public void AddAnnotation(PdfAnnotation annot, int page) => S.AddAnnotation((L.PdfAnnotation)annot.O, page);
        public void Close() => S.Close();
    }

    public class AcroFields
    {
        readonly L.AcroFields A;
        internal AcroFields(L.AcroFields a) { A = a; }

        public class FieldPosition
        {
            public int page;
            public Rectangle position;
        }

        // lgpl dá float[] com 5 valores por posição (página, llx, lly, urx, ury); null se o campo não existe.
        public IList<FieldPosition> GetFieldPositions(string name)
        {
            float[] f = A.GetFieldPositions(name);
            if (f == null)
                return null;
            var l = new List<FieldPosition>();
            for (int i = 0; i + 4 < f.Length; i += 5)
                l.Add(new FieldPosition { page = (int)f[i], position = new Rectangle(f[i + 1], f[i + 2], f[i + 3], f[i + 4]) });
            return l;
        }

        public List<string> GetSignatureNames() => new List<string>(A.GetSignatureNames());
        public List<string> GetBlankSignatureNames() => new List<string>(A.GetBlankSignatureNames());
        public bool RemoveField(string name) => A.RemoveField(name);
        public bool SignatureCoversWholeDocument(string name) => A.SignatureCoversWholeDocument(name);
        public int GetRevision(string field) => A.GetRevision(field);
        public int TotalRevisions => A.TotalRevisions;
        public PdfPKCS7 VerifySignature(string name) { var p = A.VerifySignature(name); return p == null ? null : new PdfPKCS7(p); }
    }

    public class PdfPKCS7
    {
        readonly L.PdfPkcs7 P;
        internal PdfPKCS7(L.PdfPkcs7 p) { P = p; }
        public bool Verify() => P.Verify();
        public static X509Name GetSubjectFields(Org.BouncyCastle.X509.X509Certificate cert) => new X509Name(L.PdfPkcs7.GetSubjectFields(Bc2(cert)));

        // O lgpl usa o BouncyCastle 2.x: o certificado passa pela sua codificação.
        internal static bc2::Org.BouncyCastle.X509.X509Certificate Bc2(Org.BouncyCastle.X509.X509Certificate cert)
            => new bc2::Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(cert.GetEncoded());

        public class X509Name
        {
            readonly L.PdfPkcs7.X509Name N;
            internal X509Name(L.PdfPkcs7.X509Name n) { N = n; }
            public string GetField(string name) => N.GetField(name);
        }
    }
}
