// Stand-in para um servidor de carimbo temporal RFC 3161 (apenas para testes/desenvolvimento).
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Threading;

using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Tsp;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Store;

namespace Tsa
{
    // Servidor TSA: HTTP em 127.0.0.1, responde a cada TimeStampReq (corpo do POST) com um token
    // verdadeiro, assinado por uma chave RSA e um certificado auto-assinado criados no arranque.
    public class ServidorTsa : IDisposable
    {
        // Política do carimbo (OID de teste, sem significado fora daqui)
        public const string POLITICA = "1.2.3.4.1";

        readonly HttpListener escuta = new HttpListener();
        readonly Thread ciclo;
        readonly TimeStampTokenGenerator gerToken;
        long numeroSerie = 0;

        public string Url { get; }
        public X509Certificate Certificado { get; }

        ServidorTsa(string url)
        {
            Url = url;

            // Chave RSA e certificado auto-assinado com ExtendedKeyUsage id-kp-timeStamping crítico
            RsaKeyPairGenerator gerChaves = new RsaKeyPairGenerator();
            // The key and the self-signed certificate are created again at each start, so tokens
            // from different runs are signed by different keys. No certificate issued by a CA is
            // involved.
            gerChaves.Init(new KeyGenerationParameters(new SecureRandom(), 2048));
            AsymmetricCipherKeyPair chaves = gerChaves.GenerateKeyPair();

            X509Name nome = new X509Name("CN=TSA de teste, O=GalriRix, C=PT");
            X509V3CertificateGenerator gerCert = new X509V3CertificateGenerator();
            gerCert.SetSerialNumber(BigInteger.One);
            gerCert.SetIssuerDN(nome);
            gerCert.SetSubjectDN(nome);
            gerCert.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            gerCert.SetNotAfter(DateTime.UtcNow.AddYears(1));
            gerCert.SetPublicKey(chaves.Public);
            gerCert.AddExtension(X509Extensions.ExtendedKeyUsage, true, new ExtendedKeyUsage(KeyPurposeID.IdKPTimeStamping));
            Certificado = gerCert.Generate(new Asn1SignatureFactory("SHA256WithRSA", chaves.Private));

            gerToken = new TimeStampTokenGenerator(chaves.Private, Certificado, TspAlgorithms.Sha256, POLITICA);
            gerToken.SetCertificates(X509StoreFactory.Create("Certificate/Collection",
                new X509CollectionStoreParameters(new ArrayList { Certificado })));

            escuta.Prefixes.Add(url);
            escuta.Start();
            ciclo = new Thread(Atende) { IsBackground = true, Name = "ServidorTsa" };
            ciclo.Start();
        }

        // Arranca o servidor no URL indicado (ex.: http://127.0.0.1:18318/)
        public static ServidorTsa Inicia(string url)
        {
            return new ServidorTsa(url);
        }

        public void Para()
        {
            if (escuta.IsListening)
                escuta.Close();
            ciclo.Join();
        }

        public void Dispose()
        {
            Para();
        }

        void Atende()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = escuta.GetContext();
                }
                catch (Exception)
                {
                    return; // parado
                }

                try
                {
                    MemoryStream corpo = new MemoryStream();
                    ctx.Request.InputStream.CopyTo(corpo);
                    TimeStampRequest pedido = new TimeStampRequest(corpo.ToArray());

                    // Serial numbers come from a counter held in this object, so they restart at 1
                    // with each new server. Interlocked keeps them distinct within one run.
                    BigInteger serie = BigInteger.ValueOf(Interlocked.Increment(ref numeroSerie));
                    // Um gerador de resposta por pedido: o do BouncyCastle 1.9.0 acumula os textos de estado
                    TimeStampResponseGenerator gerResposta = new TimeStampResponseGenerator(gerToken, TspAlgorithms.Allowed);
                    TimeStampResponse resposta = gerResposta.Generate(pedido, serie, DateTime.UtcNow);
                    byte[] dados = resposta.GetEncoded();

                    if (resposta.TimeStampToken != null)
                        Console.WriteLine("TSA: token n.º " + serie + " emitido");
                    else
                        Console.WriteLine("TSA: pedido recusado (" + resposta.GetStatusString() + ")");

                    ctx.Response.ContentType = "application/timestamp-reply";
                    ctx.Response.ContentLength64 = dados.Length;
                    ctx.Response.OutputStream.Write(dados, 0, dados.Length);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("TSA: pedido inválido: " + ex.Message);
                    ctx.Response.StatusCode = 400;
                }
                finally
                {
                    ctx.Response.Close();
                }
            }
        }
    }
}
