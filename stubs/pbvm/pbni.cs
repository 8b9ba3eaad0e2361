// Stand-in da máquina virtual do PowerBuilder (PBVM): os tipos PBNI que o produto nomeia, como
// structs nativas em memória não gerida, só com as chamadas que o produto faz (e as do lançador).
using System;
using System.Runtime.InteropServices;

#region pbobject
public struct pbobject
{
    public IntPtr ptr;
}
#endregion

#region IPB_Value
public unsafe struct IPB_Value
{
    public const short pbvalue_int = 1, pbvalue_boolean = 7;

    public short type;
    public long valor;

    // Ler um valor de outro tipo lança InvalidCastException (a excepção .NET que o lançador pode provocar)
    public byte GetBool()
    {
        if (type != pbvalue_boolean)
            throw new InvalidCastException("IPB_Value: o argumento não é boolean");
        return (byte)valor;
    }

    public int SetInt(short v)
    {
        type = pbvalue_int;
        valor = v;
        return 0;
    }

    public static IPB_Value Bool(bool b) => new IPB_Value { type = pbvalue_boolean, valor = b ? 1 : 0 };
    public static IPB_Value Int(short i) => new IPB_Value { type = pbvalue_int, valor = i };
}
#endregion

#region IPB_Arguments
public unsafe struct IPB_Arguments
{
    public int count;
    public IPB_Value* valores;

    public int GetCount() => count;

    // índice a partir de 0, como no PBNI; fora dos limites devolve null
    public IPB_Value* GetAt(int i) => i >= 0 && i < count ? valores + i : null;
}
#endregion

#region PBCallInfo
public unsafe struct PBCallInfo
{
    public IPB_Arguments* pArgs;
    public IPB_Value* returnValue;

    // Aloca a chamada em memória não gerida, como a PBVM faz antes de Invoke
    public static PBCallInfo* Nova(params IPB_Value[] args)
    {
        PBCallInfo* ci = (PBCallInfo*)Marshal.AllocHGlobal(sizeof(PBCallInfo));
        ci->pArgs = (IPB_Arguments*)Marshal.AllocHGlobal(sizeof(IPB_Arguments));
        ci->pArgs->count = args.Length;
        ci->pArgs->valores = (IPB_Value*)Marshal.AllocHGlobal(sizeof(IPB_Value) * Math.Max(args.Length, 1));
        for (int i = 0; i < args.Length; i++)
            ci->pArgs->valores[i] = args[i];
        ci->returnValue = (IPB_Value*)Marshal.AllocHGlobal(sizeof(IPB_Value));
        *ci->returnValue = default;
        return ci;
    }
}
#endregion

#region IPB_Session
public unsafe struct IPB_Session
{
    // a excepção lançada na sessão: nome da classe (cópia) e o objecto
    public char* classeExcecao;
    public void* excecao;

    public void ThrowException(char* className, void* obj)
    {
        classeExcecao = (char*)Marshal.StringToHGlobalUni(new string(className));
        excecao = obj;
    }

    public static IPB_Session* Nova()
    {
        IPB_Session* s = (IPB_Session*)Marshal.AllocHGlobal(sizeof(IPB_Session));
        *s = default;
        return s;
    }
}
#endregion
