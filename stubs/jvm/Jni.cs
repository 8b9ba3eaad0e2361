// Stand-in para a máquina virtual Java (JNI): os tipos e as chamadas do env que o Module1 usa.
// Os objetos Java são objetos .NET: String -> string, arrays de objetos -> object[], java.util.Date -> DateTime,
// classe -> ClasseJava, method id -> nome do método. Um handle é um GCHandle; o handle nulo é o ponteiro nulo.
using System;
using System.Runtime.InteropServices;
using System.Text;

public struct _jobject { }
public struct _jstring { }
public struct _jobjectArray { }
public struct _jarray { }
public struct _jclass { }
public struct _jmethodID { }

// classe Java, pelo seu nome JNI (ex.: "java/lang/String")
public sealed class ClasseJava {
    public readonly string Nome;
    public ClasseJava(string nome) { Nome = nome; }
    public override string ToString() => Nome;
}

// outro objeto Java: a instância de n_assinapdf ou uma exceção (classe + mensagem)
public sealed class ObjetoJava {
    public readonly string Classe, Mensagem;
    public ObjetoJava(string classe, string mensagem) { Classe = classe; Mensagem = mensagem; }
    public override string ToString() => Mensagem == null ? Classe : Classe + ": " + Mensagem;
}

public static unsafe class Jvm {
    public static readonly JNIEnv_* Env = (JNIEnv_*)Marshal.AllocHGlobal(8);
    internal static ObjetoJava pendente;

    public static _jobject* NovaRef(object o) => o == null ? null : (_jobject*)GCHandle.ToIntPtr(GCHandle.Alloc(o));
    public static object Objeto(_jobject* h) => h == null ? null : GCHandle.FromIntPtr((IntPtr)h).Target;
    // "java/lang/Exception: mensagem" ou null; limpa-se com Env->ExceptionClear()
    public static string ExcecaoPendente() => pendente?.ToString();

    internal static void Lanca(string classe, string msg) { pendente = new ObjetoJava(classe, msg); }

    // texto UTF-8 terminado em zero
    internal static string Texto(sbyte* s) {
        if (s == null) return null;
        int n = 0;
        while (s[n] != 0) n++;
        return new string(s, 0, n, Encoding.UTF8);
    }
}

public unsafe struct JNIEnv_ {
    static object O(void* h) => Jvm.Objeto((_jobject*)h);

    public _jstring* NewString(char* unicode, int len) => (_jstring*)Jvm.NovaRef(new string(unicode, 0, len));
    public int GetStringLength(_jstring* str) => ((string)O(str)).Length;
    public char* GetStringChars(_jstring* str, byte* isCopy) {
        if (isCopy != null) *isCopy = 1;
        return (char*)Marshal.StringToHGlobalUni((string)O(str));
    }
    public void ReleaseStringChars(_jstring* str, char* chars) => Marshal.FreeHGlobal((IntPtr)chars);

    public int GetArrayLength(_jarray* array) => ((Array)O(array)).Length;
    public _jobject* GetObjectArrayElement(_jobjectArray* array, int index) {
        var a = (object[])O(array);
        if (index < 0 || index >= a.Length) { Jvm.Lanca("java/lang/ArrayIndexOutOfBoundsException", index.ToString()); return null; }
        return Jvm.NovaRef(a[index]);
    }
    public void SetObjectArrayElement(_jobjectArray* array, int index, _jobject* val) {
        var a = (object[])O(array);
        if (index < 0 || index >= a.Length) Jvm.Lanca("java/lang/ArrayIndexOutOfBoundsException", index.ToString());
        else a[index] = O(val);
    }
    public _jobjectArray* NewObjectArray(int len, _jclass* clazz, _jobject* init) {
        var a = new object[len];
        for (int i = 0; i < len; i++) a[i] = O(init);
        return (_jobjectArray*)Jvm.NovaRef(a);
    }

    public _jclass* FindClass(sbyte* name) => (_jclass*)Jvm.NovaRef(new ClasseJava(Jvm.Texto(name)));
    public _jclass* GetObjectClass(_jobject* obj) {
        object o = O(obj);
        string n = o is string ? "java/lang/String" : o is DateTime ? "java/util/Date" : o is object[] ? "[Ljava/lang/Object;"
            : o is ObjetoJava j ? j.Classe : o is ClasseJava ? "java/lang/Class" : "java/lang/Object";
        return (_jclass*)Jvm.NovaRef(new ClasseJava(n));
    }
    public _jmethodID* GetMethodID(_jclass* clazz, sbyte* name, sbyte* sig) => (_jmethodID*)Jvm.NovaRef(Jvm.Texto(name));

    // só getTime de java.util.Date: milissegundos desde 1970-01-01 UTC (DateTime sem indicação = hora local)
    public long CallLongMethod(_jobject* obj, _jmethodID* methodID) {
        var nome = (string)O(methodID);
        if (nome == "getTime" && O(obj) is DateTime d) return new DateTimeOffset(d).ToUnixTimeMilliseconds();
        Jvm.Lanca("java/lang/NoSuchMethodError", nome);
        return 0;
    }

    public int ThrowNew(_jclass* clazz, sbyte* msg) { Jvm.Lanca(((ClasseJava)O(clazz)).Nome, Jvm.Texto(msg)); return 0; }
    public void ExceptionClear() { Jvm.pendente = null; }
}
