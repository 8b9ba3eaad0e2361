// Substituto do iTextSharp 5 (objetos PDF): entrega o trabalho ao iTextSharp.LGPLv2.Core.
extern alias lgpl;
using System;
using L = lgpl::iTextSharp.text.pdf;

namespace iTextSharp.text.pdf
{
    public class PdfObject
    {
        internal readonly L.PdfObject O;
        internal PdfObject(L.PdfObject o) { O = o; }
    }

    public class PdfName : PdfObject
    {
        internal PdfName(L.PdfName n) : base(n) { }
        internal L.PdfName N => (L.PdfName)O;
        public static readonly PdfName CONTENTS = new PdfName(L.PdfName.Contents), DA = new PdfName(L.PdfName.Da),
            ADOBE_PPKMS = new PdfName(L.PdfName.AdobePpkms), ADBE_PKCS7_DETACHED = new PdfName(L.PdfName.AdbePkcs7Detached);
    }

    public class PdfString : PdfObject
    {
        internal PdfString(L.PdfString s) : base(s) { }
        public PdfString(string value) : base(new L.PdfString(value)) { }
        public PdfString(byte[] bytes) : base(new L.PdfString(bytes)) { }
        public PdfString SetHexWriting(bool hexWriting) { ((L.PdfString)O).SetHexWriting(hexWriting); return this; }
    }

    public class PdfDate : PdfString
    {
        public PdfDate() : base(new L.PdfDate()) { }
        public PdfDate(DateTime d) : base(new L.PdfDate(d)) { }
    }

    public class PdfDictionary : PdfObject
    {
        internal PdfDictionary(L.PdfDictionary d) : base(d) { }
        public PdfDictionary() : base(new L.PdfDictionary()) { }
        public void Put(PdfName key, PdfObject value) => ((L.PdfDictionary)O).Put(key.N, value.O);
    }

    public class PdfSignature : PdfDictionary
    {
        public PdfSignature(PdfName filter, PdfName subFilter) : base(new L.PdfSignature(filter.N, subFilter.N)) { }
        L.PdfSignature S => (L.PdfSignature)O;
        public PdfDate Date { set => S.Date = (L.PdfDate)value.O; }
        public string Name { set => S.Name = value; }
        public string Reason { set => S.Reason = value; }
        public string Location { set => S.Location = value; }
    }

    public class PdfAnnotation : PdfDictionary
    {
        public const int FLAGS_PRINT = L.PdfAnnotation.FLAGS_PRINT;
        internal PdfAnnotation(L.PdfAnnotation a) : base(a) { }
        public int Flags { set => ((L.PdfAnnotation)O).Flags = value; }
        public int Page { set => ((L.PdfAnnotation)O).Page = value; }
    }

    public class PdfFormField : PdfAnnotation
    {
        PdfFormField(L.PdfFormField f) : base(f) { }
        L.PdfFormField F => (L.PdfFormField)O;
        public static PdfFormField CreateSignature(PdfWriter writer) => new PdfFormField(L.PdfFormField.CreateSignature(writer.W));
        public void SetWidget(Rectangle rect, PdfName highlight) => F.SetWidget(rect.R, highlight?.N);
        public string FieldName { set => F.FieldName = value; }
    }
}
