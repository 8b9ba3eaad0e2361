// Stand-in da máquina virtual do PowerBuilder (PBVM): carrega a extensão PBNI VELDANIA_DigitalSign.dll
// pelas suas exportações, cria n_signpdf, invoca um método e mostra o valor devolvido ou a excepção lançada.
// Uso: mono pbvm.exe <método> <argumentos…>   (argumentos: true/false como boolean, inteiros como integer)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

internal static unsafe class Pbvm
{
    const int VersaoPBVM = 68096;

    /// <summary>
    /// Exports are looked up as static methods of Module1 by reflection and called through the
    /// managed function pointer. The PowerBuilder VM instead loads a native DLL and looks its
    /// exports up by name.
    /// </summary>
    static IntPtr Exportacao(Type modulo, string nome) =>
        modulo.GetMethod(nome, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).MethodHandle.GetFunctionPointer();

    static IPB_Value Valor(string s)
    {
        if (s == "true" || s == "false")
            return IPB_Value.Bool(s == "true");
        return IPB_Value.Int(short.Parse(s));
    }

    static int Main(string[] args)
    {
        if (args.Length < 1)
        {
            Console.Error.WriteLine("uso: mono pbvm.exe <método> <argumentos…>");
            return 2;
        }

        #region carregar a extensão
        Assembly dll = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VELDANIA_DigitalSign.dll"));
        Type modulo = dll.GetType("Module1", true);
        var getVersion = (delegate*<int>)Exportacao(modulo, "PBX_GetVersion");
        var getDescription = (delegate*<char*>)Exportacao(modulo, "PBX_GetDescription");
        var createObject = (delegate*<IPB_Session*, pbobject, char*, void**, int>)Exportacao(modulo, "PBX_CreateNonVisualObject");

        int versao = getVersion();
        Console.WriteLine("version " + versao);
        if (versao != VersaoPBVM)
        {
            Console.Error.WriteLine("versão PBNI não suportada: " + versao);
            return 1;
        }
        string descricao = new string(getDescription());
        Console.Write(descricao);
        #endregion

        #region método pelo nome (ids pela ordem da descrição)
        var metodos = new List<string>();
        foreach (string linha in descricao.Split('\n').Select(l => l.Trim()))
            if (linha.StartsWith("subroutine ") || linha.StartsWith("function "))
                metodos.Add(linha.Substring(0, linha.IndexOf('(')).Split(' ').Last().ToLowerInvariant());
        int mid = metodos.IndexOf(args[0].ToLowerInvariant());
        if (mid < 0)
        {
            Console.Error.WriteLine("método desconhecido: " + args[0]);
            return 2;
        }
        #endregion

        #region criar n_signpdf e invocar
        IPB_Session* sessao = IPB_Session.Nova();
        void* obj = null;
        int ret;
        fixed (char* classe = "n_signpdf")
            ret = createObject(sessao, default, classe, &obj);
        if (ret != 0)
        {
            Console.Error.WriteLine("PBX_CreateNonVisualObject falhou: " + ret);
            return 1;
        }
        PBCallInfo* ci = PBCallInfo.Nova(args.Skip(1).Select(Valor).ToArray());
        // o objecto começa pela entrada de Invoke, como a vtable de IPBX_NonVisualObject
        var invoke = *(delegate*<void*, IPB_Session*, int, PBCallInfo*, int>*)obj;
        ret = invoke(obj, sessao, mid, ci);
        Console.WriteLine("pbxresult " + ret);
        #endregion

        #region resultado
        if (sessao->excecao != null)
        {
            Console.WriteLine("exception " + new string(sessao->classeExcecao));
            char** campos = (char**)sessao->excecao;
            string[] nomes = { "text", "message", "helplink", "source", "stacktrace" };
            for (int i = 0; i < nomes.Length; i++)
                Console.WriteLine(" " + nomes[i] + " " + (campos[i] == null ? "(null)" : new string(campos[i])));
        }
        else if (ci->returnValue->type == IPB_Value.pbvalue_int)
            Console.WriteLine("integer " + ci->returnValue->valor);
        #endregion
        return 0;
    }
}
