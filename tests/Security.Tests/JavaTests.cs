/*
 * Calls Module1's JNI exports the way a Java program would, through Jvm's environment. Strings,
 * arrays and objects are wrapped with Jvm.NovaRef, results are read back with Jvm.Objeto, and
 * pending Java exceptions are read and cleared through the env. JavaTests covers certificate
 * listing and loading, signing, field insertion and error reporting; tests that sign call
 * CarregaCertificado first. CartaoTests covers batch signing with the card, whose SignPDF only
 * copies the input to the output and records each request in the static PTEID_EIDCard.Pedidos, so
 * tests check the recorded page and relative coordinates.
 */
using System;
using System.IO;
using GalriRix;
using pt.portugal.eid;
using Xunit;

// Os natives de lorriria_digsign.n_assinapdf, chamados pelos seus exports com o env do stand-in
public unsafe class JavaTests
{
    /// <summary>
    /// Each access makes a new reference, so every call gets fresh argument objects.
    /// </summary>
    static JNIEnv_* Env => Jvm.Env;
    static _jobject* Obj => Jvm.NovaRef(new object());
    static _jstring* S(string s) => (_jstring*)Jvm.NovaRef(s);
    static _jobjectArray* Lista(params string[] s) => (_jobjectArray*)Jvm.NovaRef(s);

    /// <summary>
    /// Returns the pending exception text, or null, and clears it so later calls on the shared env
    /// start clean.
    /// </summary>
    static string Pendente()
    {
        string e = Jvm.ExcecaoPendente();
        Env->ExceptionClear();
        return e;
    }

    // escolhe o certificado do ambiente pelo seu id, como um programa Java faz
    static string CarregaCertificado()
    {
        // Touching Certificado runs Ambiente's static constructor, which installs the certificate
        // before the listing is made.
        Ambiente.Certificado.GetHashCode(); // instala o certificado do ambiente
        // A one-element array used as an out parameter: listaCertificados stores an array of id
        // strings in ids[0] and is expected to return 1.
        var ids = new object[1];
        Assert.Equal(1, Module1.Java_lorriria_1digsign_n_1assinapdf_of_1listaCertificados___3_3Ljava_lang_String_2Z(Env, Obj, (_jobjectArray*)Jvm.NovaRef(ids), 1));
        string id = (string)((object[])ids[0])[0];
        return (string)Jvm.Objeto((_jobject*)Module1.Java_lorriria_1digsign_n_1assinapdf_of_1carregaCertificado__Ljava_lang_String_2(Env, Obj, S(id)));
    }

    [Fact]
    public void ListaECarregaCertificado()
    {
        // The id has the form Issuer|Subject|SerialNumber, and loading it returns the same string.
        Assert.Equal(Ambiente.Certificado.Issuer + "|" + Ambiente.Certificado.Subject + "|" + Ambiente.Certificado.SerialNumber, CarregaCertificado());
        // An unknown id yields null without leaving a pending exception.
        Assert.True(Module1.Java_lorriria_1digsign_n_1assinapdf_of_1carregaCertificado__Ljava_lang_String_2(Env, Obj, S("CN=outro|CN=outro|01")) == null);
        Assert.Null(Pendente());
    }

    [Fact]
    public void AssinaEVerifica()
    {
        CarregaCertificado();
        string pdf = Ambiente.Pdf("java.pdf");
        // 0 before signing and 1 after, with both flags set to 1 and a Date object for the signing
        // call.
        Assert.Equal(0, Module1.Java_lorriria_1digsign_n_1assinapdf_of_1isAssinadoex(Env, Obj, S(pdf)));
        Assert.Equal(1, Module1.Java_lorriria_1digsign_n_1assinapdf_of_1assina__Ljava_lang_String_2ZZLjava_util_Date_2(Env, Obj, S(pdf), 1, 1, Jvm.NovaRef(new DateTime(2026, 12, 11, 10, 30, 0))));
        Assert.Equal(1, Module1.Java_lorriria_1digsign_n_1assinapdf_of_1isAssinado(Env, Obj, S(pdf)));
    }

    [Fact]
    public void InsereCampoEAssinaNele()
    {
        CarregaCertificado();
        string pdf = Ambiente.Pdf("java-campo.pdf"), saida = Path.Combine(Ambiente.Pasta, "java-campo-assinado.pdf");
        // Inserts the blank field "Cliente" into the input in place, at an explicit rectangle on
        // page 1.
        Assert.Equal(1, Module1.Java_lorriria_1digsign_n_1assinapdf_of_1assinainserecampoex__Ljava_lang_String_2Ljava_lang_String_2Ljava_lang_String_2(Env, Obj, S(pdf), S("page=1_left=50_bottom=50_right=300_top=100"), S("Cliente")));
        Assert.Equal(new[] { "Cliente" }, DotNetFuncs.getBlackSignNames(pdf).ToArray());
        // Signs pdf into saida inside field "Cliente". The Date and the other optional strings are
        // null.
        Assert.Equal(1, Module1.Java_lorriria_1digsign_n_1assinapdf_of_1assinaioex__Ljava_lang_String_2Ljava_lang_String_2ZZLjava_util_Date_2Ljava_lang_String_2Ljava_lang_String_2Ljava_lang_String_2Ljava_lang_String_2(
            Env, Obj, S(pdf), S(saida), 1, 0, null, null, null, null, S("Cliente")));
        Assert.Empty(DotNetFuncs.getBlackSignNames(saida));
        Assert.True(DotNetFuncs.isSigned(saida));
    }

    [Fact]
    public void FicheiroInexistenteSoLancaNoEx()
    {
        CarregaCertificado();
        _jstring* falta = S(Path.Combine(Ambiente.Pasta, "nao-existe.pdf"));
        // The plain variant only returns -1. The "ex" variant also leaves a java.lang.Exception
        // pending, whose text starts with "java/lang/Exception: ".
        Assert.Equal(-1, Module1.Java_lorriria_1digsign_n_1assinapdf_of_1assina__Ljava_lang_String_2Z(Env, Obj, falta, 1));
        Assert.Null(Pendente());
        Assert.Equal(-1, Module1.Java_lorriria_1digsign_n_1assinapdf_of_1assinaex__Ljava_lang_String_2Z(Env, Obj, falta, 1));
        Assert.StartsWith("java/lang/Exception: ", Pendente());
    }
}

// Assinatura em lote com o Cartão de Cidadão (stand-in pteid)
public unsafe class CartaoTests
{
    static JNIEnv_* Env => Jvm.Env;
    static _jobject* Obj => Jvm.NovaRef(new object());
    static _jstring* S(string s) => (_jstring*)Jvm.NovaRef(s);

    /// <summary>
    /// FindLast is needed because Pedidos is static and accumulates across tests; the latest
    /// request for that output path comes from the current test.
    /// </summary>
    static PedidoAssinatura Pedido(string nome)
    {
        PedidoAssinatura p = PTEID_EIDCard.Pedidos.FindLast(x => x.Saida == Path.Combine(Ambiente.Pasta, "lote", nome));
        Assert.NotNull(p);
        return p;
    }

    /// <summary>
    /// Creates the batch folder if it is missing and returns its full path; each output is that
    /// folder plus the input's file name.
    /// </summary>
    static _jstring* Lote => S(Directory.CreateDirectory(Path.Combine(Ambiente.Pasta, "lote")).FullName);

    [Fact]
    public void PorSector()
    {
        string livre = Ambiente.Pdf("sector-livre.pdf"), ocupado = Ambiente.Pdf("sector-ocupado.pdf");
        // Sector 4 on a 595 by 842 page; r[0] and r[2] are used as left and right, and r[1] as a
        // height.
        float[] r = DotNetFuncs.computeSigLocationFromSector(false, 842, 595, 4);
        // A visible signature 40 points high is centred on r[1], so sector 4 of this file is
        // already taken.
        DotNetFuncs.SignHashed(ocupado, ocupado, true, false, Ambiente.Certificado, null, null, null, "page=1_left=" + r[0] + "_bottom=" + (r[1] - 20) + "_right=" + r[2] + "_top=" + (r[1] + 20), null);
        var ficheiros = (_jobjectArray*)Jvm.NovaRef(new object[] { livre, ocupado });
        Assert.Equal(1, Module1.Java_lorriria_1digsign_n_1assinapdf_of_1assinaMultiplosPdfs___3Ljava_lang_String_2Ljava_lang_String_2ZZLjava_lang_String_2(Env, Obj, ficheiros, Lote, 1, 0, S("4")));
        var p = Pedido("sector-livre.pdf");
        Assert.Equal(1, p.Pagina);
        // Card coordinates are fractions of the page, with Y measured from the top. For example,
        // r[1] = 631.5 would give Y = 1 - 631.5/842 = 0.25.
        Assert.Equal(r[0] / 595, p.X, 4);
        Assert.Equal(1 - r[1] / 842, p.Y, 4);
        p = Pedido("sector-ocupado.pdf");
        // For the occupied file, the request must not use the sector's default point.
        Assert.False(Math.Abs(p.X - r[0] / 595) < 1e-4 && Math.Abs(p.Y - (1 - r[1] / 842)) < 1e-4);
    }

    [Fact]
    public void PorPosicaoNaUltimaPagina()
    {
        string pdf = Ambiente.Pdf("posicao.pdf", 3);
        var ficheiros = (_jobjectArray*)Jvm.NovaRef(new object[] { pdf });
        Assert.Equal(1, Module1.Java_lorriria_1digsign_n_1assinapdf_of_1assinaMultiplosPdfsPos___3Ljava_lang_String_2Ljava_lang_String_2ZZLjava_lang_String_2Ljava_lang_String_2ZZLjava_lang_String_2Ljava_lang_String_2(
            Env, Obj, ficheiros, Lote, 1, 1, S("0.25"), S("0.5"), 1, 1, S("Aprovado"), S("Lisboa")));
        var p = Pedido("posicao.pdf");
        Assert.Equal(new object[] { 3, 0.25, 0.5, "Lisboa", "Aprovado", true, true }, new object[] { p.Pagina, Math.Round(p.X, 4), Math.Round(p.Y, 4), p.Local, p.Motivo, p.Assinatura.Timestamp, p.Assinatura.AssinaturaPequena });
    }

    [Fact]
    public void NoCampo()
    {
        string pdf = Ambiente.Pdf("campo-cartao.pdf", 2);
        DotNetFuncs.insertSignField(pdf, pdf, "page=2_left=119_bottom=84.2_right=300_top=150", "CC");
        byte[] entrada = File.ReadAllBytes(pdf);
        var ficheiros = (_jobjectArray*)Jvm.NovaRef(new object[] { pdf });
        // The position comes from field "CC", and the other options are zero or null.
        Assert.Equal(1, Module1.Java_lorriria_1digsign_n_1assinapdf_of_1assinaMultiplosPdfsPosField(Env, Obj, ficheiros, Lote, 0, 0, 0, null, null, null, S("CC")));
        // The input file stays byte-for-byte unchanged; only the batch output is written.
        Assert.Equal(entrada, File.ReadAllBytes(pdf));
        string nome = null;
        // An unknown field name yields null.
        Assert.Null(DotNetFuncs.getPositionByFieldPosiName(pdf, Ambiente.Pasta, "Outro", ref nome));
        var p = Pedido("campo-cartao.pdf");
        // X = 119/595 = 0.2 and Y = 1 - 84.2/842 = 0.9, so the field's left and bottom edges set
        // the point.
        Assert.Equal(new object[] { 2, 0.2, 0.9 }, new object[] { p.Pagina, Math.Round(p.X, 4), Math.Round(p.Y, 4) });
        // The output no longer has field "CC".
        Assert.False(DotNetFuncs.hasField(p.Saida, "CC"));
    }

    [Fact]
    public void FicheiroInexistenteLanca()
    {
        var ficheiros = (_jobjectArray*)Jvm.NovaRef(new object[] { Path.Combine(Ambiente.Pasta, "nao-existe.pdf") });
        // Overload without a sector; a missing file gives -1 and leaves an exception pending.
        Assert.Equal(-1, Module1.Java_lorriria_1digsign_n_1assinapdf_of_1assinaMultiplosPdfs___3Ljava_lang_String_2Ljava_lang_String_2Z(Env, Obj, ficheiros, Lote, 1));
        Assert.StartsWith("java/lang/Exception: ", Jvm.ExcecaoPendente());
        Env->ExceptionClear();
    }
}
