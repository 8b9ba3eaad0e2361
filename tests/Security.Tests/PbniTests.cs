/*
 * Drives the PowerBuilder extension through its exports the way the PBVM calls it.
 * PBX_CreateNonVisualObject builds an n_signpdf object. Invoca calls through the function pointer
 * at the object's start, with a method id and a PBCallInfo in unmanaged memory. Method 1 stores a
 * boolean flag in byte 12 of the object and returns the integer 1. Failures come back as -1, with
 * the exception's class and object recorded on the IPB_Session.
 */
using System;
using GalriRix;
using Xunit;

// A extensão PowerBuilder pelas suas exportações, chamada como a PBVM (stubs/pbvm) a chama.
public unsafe class PbniTests
{
    static void* Cria(IPB_Session* s)
    {
        void* obj;
        fixed (char* classe = "n_signpdf")
            Assert.Equal(0, Module1.PBX_CreateNonVisualObject(s, default, classe, &obj));
        return obj;
    }

    // o objecto começa pela entrada de Invoke, como a vtable de IPBX_NonVisualObject
    static int Invoca(void* obj, IPB_Session* s, int mid, PBCallInfo* ci)
    {
        // Reads the object's first pointer-sized field as the Invoke function and passes the
        // object itself as its first argument.
        return (*(delegate*<void*, IPB_Session*, int, PBCallInfo*, int>*)obj)(obj, s, mid, ci);
    }

    [Fact]
    public void Versao()
    {
        Assert.Equal(68096, Module1.PBX_GetVersion());
    }

    [Fact]
    public void SetFlagGuardaOByte12EDevolveInteiro1()
    {
        IPB_Session* s = IPB_Session.Nova();
        void* obj = Cria(s);
        foreach (bool valor in new[] { true, false })
        {
            PBCallInfo* ci = PBCallInfo.Nova(IPB_Value.Bool(valor));
            Assert.Equal(0, Invoca(obj, s, 1, ci));
            // Byte 12 holds 1 for true and 0 for false, and the call returns an int value of 1.
            Assert.Equal(valor ? 1 : 0, ((byte*)obj)[12]);
            Assert.Equal(IPB_Value.pbvalue_int, ci->returnValue->type);
            Assert.Equal(1, ci->returnValue->valor);
        }
    }

    [Fact]
    public void SetFlagComOutroNumeroDeArgumentosDevolveMenos1()
    {
        IPB_Session* s = IPB_Session.Nova();
        void* obj = Cria(s);
        // Zero or two arguments are rejected with -1, and the fresh object's flag stays 0.
        Assert.Equal(-1, Invoca(obj, s, 1, PBCallInfo.Nova()));
        Assert.Equal(-1, Invoca(obj, s, 1, PBCallInfo.Nova(IPB_Value.Bool(true), IPB_Value.Bool(true))));
        Assert.Equal(0, ((byte*)obj)[12]);
    }

    [Fact]
    public void ExcecaoNoInvokeChegaASessaoComoNDigSignException()
    {
        IPB_Session* s = IPB_Session.Nova();
        void* obj = Cria(s);
        // A null call info makes Invoke fail, and the session records the class name
        // "n_digsignexception".
        Assert.Equal(-1, Invoca(obj, s, 1, null));
        Assert.Equal("n_digsignexception", new string(s->classeExcecao));
        n_baseException* e = (n_baseException*)s->excecao;
        // a mesma excepção .NET, apanhada aqui
        Exception esperada = null;
        // Calling SetFlagFromParam directly with null raises the same .NET exception, whose
        // message, source and first stack frame the recorded fields must match.
        try { Module1.SetFlagFromParam((n_signPDF*)obj, null); }
        catch (Exception ex) { esperada = ex; }
        Assert.Equal("System.NullReferenceException", new string(e->text));
        Assert.Equal(esperada.Message, new string(e->message));
        Assert.Equal(esperada.Source, new string(e->source));
        Assert.StartsWith(esperada.StackTrace.Split('\n')[0], new string(e->stackTrace));
        Assert.Contains("Module1.Invoke", new string(e->stackTrace));
    }

    [Fact]
    public void PreencheExceptionSemSessaoOuSemObjectoDevolveMenos1()
    {
        var ex = new InvalidOperationException("erro");
        n_DigSignException pEx = default;
        fixed (char* texto = "System.InvalidOperationException")
        {
            // A null session or a null output pointer returns -1 before anything is written, so
            // pEx's text stays null.
            Assert.Equal(-1, DotNetFuncs.PreencheException(null, texto, ex, &pEx));
            Assert.Equal(-1, DotNetFuncs.PreencheException(IPB_Session.Nova(), texto, ex, null));
        }
        Assert.True(pEx.baseException.text == null);
    }
}
