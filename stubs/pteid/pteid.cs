// Stand-in do Cartão de Cidadão e do middleware pteid (um dispositivo que aqui não existe):
// só as chamadas de assinatura de PDF que o Module1 faz. Não assina: regista cada pedido,
// escreve-o numa linha e copia o ficheiro de entrada para o de saída.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace pt.portugal.eid
{
    public class PTEID_ReaderSet
    {
        static bool m_iniciado = false;

        public static void initSDK() { m_iniciado = true; }
        public static void releaseSDK() { m_iniciado = false; }

        public static PTEID_ReaderSet instance()
        {
            if (!m_iniciado)
                throw new InvalidOperationException("pteid: SDK não iniciado");
            return new PTEID_ReaderSet();
        }

        public PTEID_ReaderContext getReader() { return new PTEID_ReaderContext(); }
    }

    public class PTEID_ReaderContext
    {
        public PTEID_EIDCard getEIDCard() { return new PTEID_EIDCard(); }
    }

    public class PTEID_PDFSignature
    {
        public string Ficheiro;
        public bool Timestamp;
        public bool AssinaturaPequena;
        public byte[] Imagem;

        public PTEID_PDFSignature(string input_path) { Ficheiro = input_path; }
        public void enableTimestamp() { Timestamp = true; }
        public void enableSmallSignatureFormat() { AssinaturaPequena = true; }
        public void setCustomImage(byte[] image_data) { Imagem = image_data; }
    }

    // Um pedido de assinatura recebido pelo cartão
    public class PedidoAssinatura
    {
        public PTEID_PDFSignature Assinatura;
        public int Pagina;
        public double X, Y;
        public string Local, Motivo, Saida;
    }

    public class PTEID_EIDCard
    {
        public static List<PedidoAssinatura> Pedidos = new List<PedidoAssinatura>();

        public int SignPDF(PTEID_PDFSignature sig_handler, int page, double coord_x, double coord_y, string location, string reason, string outfile_path)
        {
            File.WriteAllBytes(outfile_path, File.ReadAllBytes(sig_handler.Ficheiro));
            Pedidos.Add(new PedidoAssinatura { Assinatura = sig_handler, Pagina = page, X = coord_x, Y = coord_y, Local = location, Motivo = reason, Saida = outfile_path });
            Console.WriteLine(String.Format(CultureInfo.InvariantCulture, "pteid SignPDF {0} -> {1} page={2} x={3} y={4} timestamp={5} small={6} image={7} location={8} reason={9}",
                sig_handler.Ficheiro, outfile_path, page, coord_x, coord_y, sig_handler.Timestamp, sig_handler.AssinaturaPequena, sig_handler.Imagem != null, location, reason));
            return 0;
        }
    }
}
