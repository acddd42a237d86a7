// Stand-in for Unity's UnityEngine (Android Java bridge): only what the project's scripts use; no engine behind it.
using System;

namespace UnityEngine;

public class AndroidJavaObject : IDisposable
{
    /// <summary>
    /// Always throws here, where Unity on Android creates the Java object; all other public members
    /// here throw too, except Dispose.
    /// </summary>
    public AndroidJavaObject(string className, params object[] args)
    {
        throw Unavailable();
    }

    private protected AndroidJavaObject()
    {
    }

    private protected static Exception Unavailable() => new Exception("AndroidJavaObject: Java is only available on Android");

    public void Call(string methodName, params object[] args) => throw Unavailable();
    public T Call<T>(string methodName, params object[] args) => throw Unavailable();
    public void CallStatic(string methodName, params object[] args) => throw Unavailable();
    public T CallStatic<T>(string methodName, params object[] args) => throw Unavailable();
    public T Get<T>(string fieldName) => throw Unavailable();
    public void Set<T>(string fieldName, T value) => throw Unavailable();
    public T GetStatic<T>(string fieldName) => throw Unavailable();
    public void SetStatic<T>(string fieldName, T value) => throw Unavailable();

    public void Dispose()
    {
    }
}

public class AndroidJavaClass : AndroidJavaObject
{
    public AndroidJavaClass(string className)
    {
        throw Unavailable();
    }
}
