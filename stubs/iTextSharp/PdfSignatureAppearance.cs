// Substituto do iTextSharp 5 (aparência da assinatura): entrega o trabalho ao iTextSharp.LGPLv2.Core.
extern alias lgpl;
using System;
using System.Collections.Generic;
using System.IO;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.X509;
using L = lgpl::iTextSharp.text.pdf;
using LT = lgpl::iTextSharp.text;

namespace iTextSharp.text.pdf
{
    public class PdfSignatureAppearance
    {
        // Nothing: sem texto na caixa; Graphic: só a imagem da assinatura (o lgpl não os tem).
        public enum SignatureRender { Nothing, NameAndDescription, GraphicAndDescription, Graphic }

        public static readonly PdfName SELF_SIGNED = new PdfName(L.PdfSignatureAppearance.SelfSigned);

        readonly L.PdfSignatureAppearance A;
        SignatureRender render;
        internal PdfSignatureAppearance(L.PdfSignatureAppearance a) { A = a; }

        public DateTime SignDate { get => A.SignDate; set => A.SignDate = value; }
        public string Location { get => A.Location; set => A.Location = value; }
        public string Reason => A.Reason;
        public bool Acro6Layers { set => A.Acro6Layers = value; }
        public SignatureRender Render { set => render = value; }
        public Image SignatureGraphic { set => A.SignatureGraphic = value?.I; }
        public Image Image { set => A.Image = value?.I; }
        public float ImageScale { set => A.ImageScale = value; }
        public PdfDictionary CryptoDictionary { set => A.CryptoDictionary = (L.PdfDictionary)value?.O; }
        public Stream RangeStream => A.RangeStream;

        public void SetVisibleSignature(string fieldName) => A.SetVisibleSignature(fieldName);
        public void SetVisibleSignature(Rectangle pageRect, int page, string fieldName) => A.SetVisibleSignature(pageRect.R, page, fieldName);

        public void SetCrypto(ICipherParameters privKey, X509Certificate[] certChain, object[] crlList, PdfName filter)
        {
            // A non-null private key throws here, whereas iTextSharp 5 takes it for signing. Only
            // the certificate chain, CRLs and filter reach the lgpl appearance, and the key is
            // always passed on as null.
            if (privKey != null)
                throw new NotSupportedException("Chave privada BouncyCastle 1.9 não suportada pelo lgpl");
            A.SetCrypto(null, Array.ConvertAll(certChain, PdfPKCS7.Bc2), crlList, filter.N);
        }

        public void PreClose(Dictionary<PdfName, int> exclusionSizes)
        {
            A.Render = render == SignatureRender.NameAndDescription ? L.PdfSignatureAppearance.SignatureRender.NameAndDescription
                : render == SignatureRender.GraphicAndDescription ? L.PdfSignatureAppearance.SignatureRender.GraphicAndDescription
                : L.PdfSignatureAppearance.SignatureRender.Description;
            if (render == SignatureRender.Nothing)
                A.Layer2Text = "";
            else if (render == SignatureRender.Graphic && !A.IsInvisible())
            {
                // Camada 2 desenhada aqui: fundo (como o lgpl) e a imagem da assinatura, centrada, a caber na caixa.
                var t = A.GetLayer(2);
                if (A.Image != null)
                    Draw(t, A.Image, A.ImageScale);
                if (A.SignatureGraphic != null)
                    Draw(t, A.SignatureGraphic, -1);
            }
            var d = new lgpl::System.util.NullValueDictionary<L.PdfName, int>();
            foreach (var e in exclusionSizes)
                d[e.Key.N] = e.Value;
            A.PreClose(d);
        }

        void Draw(L.PdfTemplate t, LT.Image im, float scale)
        {
            var r = A.Rect;
            if (scale == 0)
            {
                t.AddImage(im, r.Width, 0, 0, r.Height, 0, 0);
                return;
            }
            if (scale < 0)
                scale = Math.Min(r.Width / im.Width, r.Height / im.Height);
            float w = im.Width * scale, h = im.Height * scale;
            t.AddImage(im, w, 0, 0, h, (r.Width - w) / 2, (r.Height - h) / 2);
        }

        public void Close(PdfDictionary update) => A.Close((L.PdfDictionary)update.O);
    }
}
