// Stand-in para a máquina virtual Java (JNI): o lançador que chama um native pelo nome da sua exportação.
// Uso: mono jvm.exe <exportação> <palavras…>
// As palavras dão os parâmetros Java, por ordem: String (null = referência nula), boolean true/false,
// java.util.Date 2026-12-11T10:30:00 (hora local; ou null), String[] separado por vírgulas ("" = vazio; null).
// Um String[][] é parâmetro de saída: não gasta palavra, recebe um String[1][] que se mostra depois da chamada.
// Mostra o que o native devolve, cada String[][] de saída e a exceção Java pendente ("exception classe: mensagem").
// Várias chamadas na mesma JVM separam-se por "--" (ex.: of_carregaCertificado e depois of_assina).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

public static unsafe class Programa {
    public static int Main(string[] a) {
        var dll = Path.Combine(Path.GetDirectoryName(typeof(Jvm).Assembly.Location), "VELDANIA_DigitalSign.dll");
        var modulo = Assembly.LoadFrom(dll).GetType("Module1");
        for (int i = 0, j; i < a.Length; i = j + 1) {
            j = Array.IndexOf(a, "--", i);
            if (j < 0) j = a.Length;
            Chama(modulo, a.Skip(i).Take(j - i).ToArray());
        }
        return 0;
    }

    static void Chama(Type modulo, string[] a) {
        string nome = a[0];
        var m = modulo.GetMethod(nome, BindingFlags.NonPublic | BindingFlags.Static);
        if (m == null) { Console.WriteLine("exception java/lang/UnsatisfiedLinkError: " + nome); return; }
        var ps = m.GetParameters();
        var tipos = Tipos(nome, ps);
        var args = new object[ps.Length];
        // o Mono não aceita Pointer.Box como argumento de um ponteiro: aceita IntPtr
        args[0] = (IntPtr)Jvm.Env;
        args[1] = (IntPtr)Jvm.NovaRef(new ObjetoJava("lorriria_digsign/n_assinapdf", null));
        var saidas = new List<object[]>();
        int w = 1;
        for (int i = 2; i < ps.Length; i++) {
            string t = tipos[i - 2], p = t == "[[Ljava/lang/String;" ? null : a[w++];
            object v;
            if (t == "Z") { args[i] = (byte)(p == "true" ? 1 : 0); continue; }
            if (p == null) saidas.Add((object[])(v = new object[1]));
            else if (p == "null") v = null;
            else if (t == "Ljava/lang/String;") v = p;
            else if (t == "Ljava/util/Date;") v = DateTime.Parse(p, CultureInfo.InvariantCulture);
            else if (t == "[Ljava/lang/String;") v = p == "" ? new object[0] : p.Split(',').ToArray<object>();
            else throw new NotSupportedException("tipo Java " + t);
            args[i] = (IntPtr)Jvm.NovaRef(v);
        }
        object r = m.Invoke(null, args);
        Console.WriteLine(r is byte b ? (b != 0 ? "true" : "false")
            : r is Pointer h ? Mostra(Jvm.Objeto((_jobject*)Pointer.Unbox(h))) : Mostra(r));
        foreach (var s in saidas) Console.WriteLine(Mostra(s));
        if (Jvm.ExcecaoPendente() != null) Console.WriteLine("exception " + Jvm.ExcecaoPendente());
        Jvm.Env->ExceptionClear();
    }

    // como Arrays.deepToString
    static string Mostra(object o) => o == null ? "null" : o is object[] v ? "[" + string.Join(", ", v.Select(Mostra)) + "]" : o.ToString();

    // tipos Java dos parâmetros (depois de env e obj): da assinatura no nome longo, senão dos tipos C#
    static List<string> Tipos(string nome, ParameterInfo[] ps) {
        int k = nome.IndexOf("__");
        if (k < 0)
            return ps.Skip(2).Select(p => p.ParameterType == typeof(byte) ? "Z" : p.ParameterType == typeof(_jstring*) ? "Ljava/lang/String;"
                : p.ParameterType == typeof(_jobjectArray*) ? "[Ljava/lang/String;" : "Ljava/util/Date;").ToList();
        string s = Regex.Replace(nome.Substring(k + 2), "_(0[0-9a-fA-F]{4}|[123]|)", x => {
            var g = x.Groups[1].Value;
            return g == "" ? "/" : g == "1" ? "_" : g == "2" ? ";" : g == "3" ? "[" : ((char)Convert.ToInt32(g.Substring(1), 16)).ToString();
        });
        var r = new List<string>();
        for (int i = 0; i < s.Length;) {
            int j = i;
            while (s[j] == '[') j++;
            if (s[j] == 'L') j = s.IndexOf(';', j);
            r.Add(s.Substring(i, ++j - i));
            i = j;
        }
        return r;
    }
}
